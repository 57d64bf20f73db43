/*
 * Checks the start-up licence rule, with StartAllowed repeating App.OnStartup's decision. The test
 * deletes the stored code, starts twice and then stores a different code. That walks through a
 * first run, a matching machine and a mismatch.
 */
using System.IO;
using Xunit;
using Zaltetec.Monitoring.Utility;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 启动时的本机授权检查(App.OnStartup)：首次运行保存本机码，之后本机码不符则拒绝启动
    /// </summary>
    public class LicenceTests
    {
        /// <summary>
        /// 与App.OnStartup相同的判断，返回是否允许启动
        /// </summary>
        private static bool StartAllowed()
        {
            // The current machine's code is its encrypted disk id; it is stored on first run and
            // compared as a string on later starts.
            string diskCode = EncryptUtil.Encrypt(EncryptUtil.GetDiskID());
            if (!EncryptUtil.EncrypeFileExsist())
            {
                EncryptUtil.SaveLocalcode(diskCode);
                return true;
            }
            return diskCode == EncryptUtil.GetLocalcode();
        }

        [Fact]
        public void FirstRunStoresCodeAndOtherMachinesCodeRefuses()
        {
            File.Delete(EncryptUtil.LocalcodeFile);

            Assert.True(StartAllowed());
            Assert.True(EncryptUtil.EncrypeFileExsist());
            Assert.True(StartAllowed());

            // Storing a code made from any other string makes the comparison fail.
            EncryptUtil.SaveLocalcode(EncryptUtil.Encrypt("another machine's disk"));
            Assert.False(StartAllowed());
            File.Delete(EncryptUtil.LocalcodeFile);
        }
    }
}
