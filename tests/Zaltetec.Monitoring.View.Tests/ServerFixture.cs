/*
 * Runs a FarmServer for farm 1 on the loopback ports for the whole "Server" test collection.
 * ServerCollection binds the fixture to that collection, so xUnit creates one shared instance and
 * disposes it after the collection finishes. The constructor copies AdapterConfig.xml and creates
 * the hopeInsight folder tree under the WinForms startup path before it starts the server. Dispose
 * stops the server and then removes those files. The static Login repeats the login window's setup
 * of both provider singletons, and Wait gives callers a bounded poll.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Server;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 在本机回环的60502/60503上运行替身监控服务器(设备状态每秒变化)；端口被另一个测试进程占用时等它结束
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly FarmServer server = new FarmServer(new Farm(1), AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>
        /// 程序按Windows路径打开随程序发布的文件(StartupPath + "\\AdapterConfig.xml")，测试在MONO_IOMAP=all下运行，
        /// 故这些文件也放在测试宿主的程序目录下
        /// </summary>
        private static readonly string adapterConfig = Path.Combine(System.Windows.Forms.Application.StartupPath, "AdapterConfig.xml");
        private static readonly string hopeInsightFolder = Path.Combine(System.Windows.Forms.Application.StartupPath, "hopeInsight");

        public ServerFixture()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdapterConfig.xml"), adapterConfig, true);
            Directory.CreateDirectory(Path.Combine(hopeInsightFolder, "Cfg/WindPower/DFIG/Protocol/001.000.000"));
            // The loop catches a SocketException only while i < 600. At 500 ms per retry it waits
            // about five minutes before the exception propagates. Other exceptions propagate at
            // once.
            for (int i = 0; ; i++)
            {
                try
                {
                    server.Start(IPAddress.Loopback, 60502, 60503);
                    return;
                }
                catch (SocketException) when (i < 600)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            // The server is stopped before its configuration files are deleted.
            server.Stop();
            File.Delete(adapterConfig);
            Directory.Delete(hopeInsightFolder, true);
        }

        /// <summary>
        /// 等待应答处理完成，至多10秒
        /// </summary>
        public static void Wait(Func<bool> done)
        {
            // Waits at most 100 × 100 ms = 10 seconds. It returns silently on timeout, so the
            // caller must check the condition itself.
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 登录窗口的登录步骤(LoginWindow.hopeCloud_Login)
        /// </summary>
        public static bool Login(string account, string password, out ConnectError error)
        {
            // Both configuration files are loaded before the server type and the IP are set. Both
            // providers are given SingleDFIG.
            TcpProvider.Instance.LoadCfg();
            TcpProvider.Instance.LoadWindFieldParamCfg();
            CldTcpProvider.Instance.PresentSoftwareType = SoftwareType.hopeView;
            CldTcpProvider.Instance.PresentServerType = ServerType.SingleDFIG;
            TcpProvider.Instance.PresentServerType = ServerType.SingleDFIG;
            TcpProvider.Instance.ServerIp = Util.ConfigMgr.GetAppSetting("ServerIP");
            TcpProvider.Instance.Password = password;
            // Because && short-circuits, Login_hopeView runs only when the cloud provider's Open
            // succeeds.
            return CldTcpProvider.Instance.Open(account, password, TcpProvider.Instance.ServerIp, account, out error) && TcpProvider.Instance.Login_hopeView(0);
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
