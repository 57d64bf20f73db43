/*
 * Drives the client's login and live-data path against the test server shared by the "Server"
 * collection. It checks that a wrong password is refused, that a phone number registers only once,
 * and that pushed data changes fan statuses and point values. The tests share the process-wide
 * CldTcpProvider and TcpProvider singletons. So any test that could leave the connection logged
 * out, or logged in as another account, logs in as admin before it finishes.
 */
using System.Linq;
using System.Threading;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 登录替身服务器并接收实时数据(经登录窗口所用的 CldTcpProvider/TcpProvider 步骤)
    /// </summary>
    [Collection("Server")]
    public class ClientLoginTests
    {
        [Fact]
        public void WrongPasswordIsRefusedWithTheServersError()
        {
            ConnectError error;
            // A failed login returns false and reports LoginFailed through the out parameter; the
            // server's own reason is then looked up in ErrorDic by the stored login error code.
            Assert.False(ServerFixture.Login("admin", "wrong", out error));
            Assert.Equal(ConnectError.LoginFailed, error);
            Assert.Equal("快速验证码失效", CldTcpProvider.Instance.ErrorDic[CldTcpProvider.Instance.LoginErrorCode]);

            // 其他测试需要已登录的连接
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
        }

        [Fact]
        public void NewPhoneNumberRegistersAndLogsInOnlyOnce()
        {
            string ip = Util.ConfigMgr.GetAppSetting("ServerIP");
            Assert.Equal("注册成功,审核通过", CldTcpProvider.Instance.Register("张三", "zs123", ip, "13800000001"));
            // The second registration reuses the same phone number with a different name and
            // password, so the server answers with its already-registered message instead of
            // success.
            Assert.Equal("手机号已经注册", CldTcpProvider.Instance.Register("李四", "ls123", ip, "13800000001"));

            ConnectError error;
            // Logging in with the new phone number and password shows the registration took
            // effect; switching back to admin keeps the other tests on the account they expect.
            Assert.True(ServerFixture.Login("13800000001", "zs123", out error));
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
        }

        [Fact]
        public void LiveDataChangesStatusAndValuesOfFans()
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            Assert.True(TcpProvider.Instance.IsOpen);
            Assert.False(string.IsNullOrEmpty(TcpProvider.Instance.ServerVersion));

            string statuses = null, values = null;
            bool statusChanged = false, valueChanged = false;
            // Polls every 200 ms for up to 150 rounds (about 30 seconds), stopping early once both
            // a status change and a value change have been seen.
            for (int i = 0; i < 150 && !(statusChanged && valueChanged); i++)
            {
                Thread.Sleep(200);
                var fans = TcpProvider.Instance.Fans.ToList();
                // Skips snapshots while any fan still has no data, so the baseline is a real
                // reading.
                if (fans.Any(f => f.Status == FanSts.Nodata))
                {
                    continue;
                }
                string s = string.Join(",", fans.Select(f => f.Status));
                string v = string.Join(",", fans.SelectMany(f => f.Points.Select(p => p.UIntValue)));
                // The first complete snapshot only becomes the baseline (statuses is still null
                // then); later snapshots are compared with that first baseline, not the previous
                // one, and each flag stays true once set.
                statusChanged |= statuses != null && s != statuses;
                valueChanged |= values != null && v != values;
                statuses = statuses ?? s;
                values = values ?? v;
            }
            Assert.Equal(4, TcpProvider.Instance.Fans.Count);
            Assert.True(statusChanged);
            Assert.True(valueChanged);
            // 每台设备有自己的点(程序按本地配置建设备，按协议文件夹建点)
            Assert.NotEqual(TcpProvider.Instance.Fans[0].Points[0].UIntValue, TcpProvider.Instance.Fans[1].Points[0].UIntValue);
        }
    }
}
