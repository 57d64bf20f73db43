/*
 * Tests the main window model's lock-screen password check, password change and licence banner
 * against the test server. All three tests share the static MainWindowViewModel singleton. Login
 * mirrors the login window: it logs in, then stores the password's bytes in CurrentPassword, which
 * IsCurrentPassword checks against.
 */
using System.Text;
using System.Threading;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 主窗口框架：锁屏密码、修改密码、授权横幅（登录替身服务器之后）
    /// </summary>
    [Collection("Server")]
    public class FrameTests
    {
        private static MainWindowViewModel vm = MainWindowViewModel.Instance;

        /// <summary>
        /// 登录步骤，及登录窗口随后按账户保存锁屏所用的密码(LoginWindow.hopeCloud_Login)
        /// </summary>
        private static void Login(string account, string password)
        {
            ConnectError error;
            Assert.True(ServerFixture.Login(account, password, out error));
            // Stores the password as Encoding.Default bytes, the form the lock check compares
            // typed text against.
            vm.CurrentPassword = Encoding.Default.GetBytes(password);
        }

        [Fact]
        public void LockUnlocksOnlyWithTheLoginPassword()
        {
            vm.CurrentPassword = null;
            // With no stored password, even an empty entry is refused.
            Assert.False(vm.IsCurrentPassword(""));

            Login("operator", "operator123");
            Assert.True(vm.IsCurrentPassword("operator123"));
            // The check is case-sensitive: only the capital letter differs here.
            Assert.False(vm.IsCurrentPassword("Operator123"));
        }

        [Fact]
        public void ChangedPasswordLogsInAndTheOldIsRefused()
        {
            Login("guest", "guest123");
            // A wrong old password and mismatched new entries each return their own message; a
            // valid change returns null and also updates the lock password.
            Assert.Equal("原密码输入错误！", vm.ChangePassword("guest12", "guest456", "guest456"));
            Assert.Equal("两次输入的新密码不一致！", vm.ChangePassword("guest123", "guest456", "guest465"));
            Assert.Null(vm.ChangePassword("guest123", "guest456", "guest456"));
            Assert.True(vm.IsCurrentPassword("guest456"));

            ConnectError error;
            // The server now refuses the old password and accepts the new one.
            Assert.False(ServerFixture.Login("guest", "guest123", out error));
            Assert.Equal(ConnectError.LoginFailed, error);
            Assert.True(ServerFixture.Login("guest", "guest456", out error));
            // Switches back to admin, the account the other tests expect.
            Login("admin", "admin123");
        }

        [Fact]
        public void BannerShowsTheLicenceStatusTheServerReports()
        {
            // 服务器在实时通道登录时推送授权状态（每个进程第一次登录时）
            Login("admin", "admin123");
            // Polls every 100 ms for up to 50 rounds (about 5 seconds) until the pushed banner
            // content arrives.
            for (int i = 0; i < 50 && vm.CopyRightInfo.Content == null; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(vm.CopyRightInfo.DoShow);
            Assert.Equal("没有授权", vm.CopyRightInfo.Content);
        }
    }
}
