using System;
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

        public ServerFixture()
        {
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
            server.Stop();
        }

        /// <summary>
        /// 等待应答处理完成，至多10秒
        /// </summary>
        public static void Wait(Func<bool> done)
        {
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
            TcpProvider.Instance.LoadCfg();
            TcpProvider.Instance.LoadWindFieldParamCfg();
            CldTcpProvider.Instance.PresentSoftwareType = SoftwareType.hopeView;
            CldTcpProvider.Instance.PresentServerType = ServerType.SingleDFIG;
            TcpProvider.Instance.PresentServerType = ServerType.SingleDFIG;
            TcpProvider.Instance.ServerIp = Util.ConfigMgr.GetAppSetting("ServerIP");
            TcpProvider.Instance.Password = password;
            if (!CldTcpProvider.Instance.Open(account, password, TcpProvider.Instance.ServerIp, account, out error) || !TcpProvider.Instance.Login_hopeView(0))
            {
                return false;
            }
            // 测试宿主下 Application.StartupPath 是SDK的测试宿主目录，找不到测试旁的 AdapterConfig.xml，
            // 设备改用服务器上的适配器配置
            if (TcpProvider.Instance.Allfans.Count == 0)
            {
                string plant;
                TcpProvider.Instance.BuildFanModelList(TcpProvider.Instance.GetAdapterCfg(0, out plant));
            }
            return true;
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
