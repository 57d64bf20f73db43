using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
namespace Zaltetec.Monitoring.View.Tests
{
    [Collection("Server")]
    public class DbgTests
    {
        ITestOutputHelper o; public DbgTests(ITestOutputHelper o){this.o=o;}
        [Fact]
        public void Dbg()
        {
            Zaltetec.Monitoring.Client.ConnectError e;
            ServerFixture.Login("admin","admin123",out e);
            for (int i=0;i<50 && !TcpProvider.Instance.Fans.All(f=>f.Inialized);i++) System.Threading.Thread.Sleep(200);
            var live = TcpProvider.Instance.Fans[0];
            o.WriteLine("live {0} {1} {2} fi={3} wi={4} n={5}", live.ProtocolVer, live.FanType, live.Inialized, TcpProvider.Instance.Faultidx, TcpProvider.Instance.Warnidx, live.Points.Count);
            o.WriteLine(string.Join(",", live.Points.Select(p=>p.GetType().Name)));
            var fan = new FanModel { Fanid = 9, Name = "F9" };
            fan.SetPoints(live.ProtocolVer, live.FanType);
            o.WriteLine("new {0} {1}", fan.Inialized, string.Join(",", fan.Points.Select(p=>p.GetType().Name)));
            o.WriteLine("dic {0}", FanModel.ParaListDic.Count);
            o.WriteLine("sp {0} type {1}", System.Windows.Forms.Application.StartupPath, Zaltetec.Monitoring.Utility.HopeTools.ParseFanType(live.FanType));
            string path = string.Format("{0}\\hopeInsight\\Cfg\\WindPower\\DFIG\\Protocol\\001.000.000\\", System.Windows.Forms.Application.StartupPath);
            o.WriteLine("exists {0} {1}", path, System.IO.Directory.Exists(path));
            try { new Zaltetec.Monitoring.View.HWChannel.ParaList(new stFanType{ProtocolVer=live.ProtocolVer, FanType=live.FanType}); o.WriteLine("paralist ok"); } catch (System.Exception ex) { o.WriteLine("paralist " + ex); }
        }
    }
}
