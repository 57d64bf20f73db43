/*
 * Tests the maintenance settings: device configuration through the FansDetailCfgViewModel
 * singleton, and parameter lists through ParamCfgViewModel and ParaListModifyViewModel. Reset logs
 * in and reloads the configuration and device types from the server, discarding unsaved edits.
 * Tests call it again after sending changes to see what the server kept. The rename and the
 * disabling are both undone before the test ends, so later tests see the original device
 * configuration.
 */
using System.Configuration;
using System.Linq;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 维护设置：设备配置(FansDetailCfg的视图模型)和参数配置(ParamCfgView、ParaListModifyView的视图模型)
    /// </summary>
    [Collection("Server")]
    public class MaintenanceTests
    {
        /// <summary>
        /// 与重置按钮相同：放弃修改，再从服务器读取
        /// </summary>
        private static FansDetailCfgViewModel Reset()
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            FansDetailCfgViewModel vm = FansDetailCfgViewModel.Instance;
            vm.LoadCfg();
            vm.LoadProverFantype();
            return vm;
        }

        [Fact]
        public void ChangedDeviceNameReachesServerAndReadsBack()
        {
            FansDetailCfgViewModel vm = Reset();
            string old = vm.FansDetailData[1].Name;
            vm.FansDetailData[1].Name = "2#改名";
            // For this single rename the test expects 2 from IsCfgChanged and -2 from
            // HasRepeatCfg; compare 1002 when an address repeats.
            Assert.Equal(2, vm.IsCfgChanged());
            Assert.Equal(-2, vm.HasRepeatCfg());
            // Sending must succeed before SaveCfg writes the local configuration; the later Reset
            // reads the name back from the server with no pending changes.
            Assert.True(vm.SendChangedToServer());
            vm.SaveCfg();

            vm = Reset();
            Assert.Equal("2#改名", vm.FansDetailData[1].Name);
            Assert.Equal(0, vm.IsCfgChanged());

            // 程序下次启动时从本地配置读取设备名称和配置版本
            var restarted = new TcpProvider();
            Assert.Equal("2#改名", restarted.AdapterConfigs.Single(a => a.nConvID == 2).cConvName);
            Assert.Equal(TcpProvider.Instance.LoaclAdapterCfgVersion, restarted.LoaclAdapterCfgVersion);
            Assert.Equal(vm.WFName, restarted.PlantName);

            vm.FansDetailData[1].Name = old;
            Assert.True(vm.SendChangedToServer());
            vm.SaveCfg();

            // 停用的设备在设置成功后不再显示，启用后又显示
            vm.FansDetailData[1].IsEnable = false;
            Assert.True(vm.SendChangedToServer());
            vm.ShowFans();
            Assert.DoesNotContain(TcpProvider.Instance.Fans, f => f.Fanid == 2);
            vm.FansDetailData[1].IsEnable = true;
            Assert.True(vm.SendChangedToServer());
            vm.ShowFans();
            Assert.Contains(TcpProvider.Instance.Fans, f => f.Fanid == 2);
        }

        [Fact]
        public void RepeatedIpIsRefused()
        {
            FansDetailCfgViewModel vm = Reset();
            vm.FansDetailData[2].IpAddr = vm.FansDetailData[0].IpAddr;
            Assert.Equal(1002, vm.HasRepeatCfg());
            // 服务器也拒绝，配置不变
            Assert.False(vm.SendChangedToServer());
            vm = Reset();
            Assert.NotEqual(vm.FansDetailData[0].IpAddr, vm.FansDetailData[2].IpAddr);
        }

        /// <summary>
        /// 配置文件中保存的值(参数列表下次加载时读取；Mono的ConfigurationManager.AppSettings不随RefreshSection更新)
        /// </summary>
        private static string Saved(string key)
        {
            // Opens the exe configuration file on each call so the value comes from the file on
            // disk.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
        }

        [Fact]
        public void FinishWritesTheListsTheParameterTableShows()
        {
            TcpProvider.Instance.LoadCfg();
            // Fixes the server type before building the option list, so the option indexes used
            // below refer to a known list.
            TcpProvider.Instance.PresentServerType = ServerType.SingleDFIG;
            ParamCfgViewModel vm = new ParamCfgViewModel(TcpProvider.Instance);
            vm.ParamCfgOption[1].InCommonList = true;
            vm.ParamCfgOption[3].InCommonList = true;
            vm.ParamCfgOption[0].InDefineList1 = true;
            vm.ParamCfgOption[2].InDefineList2 = true;
            // Options 1 and 3 go to the common list, and 0 and 2 to the two custom lists; SaveCfg
            // writes their indexes and the common header name to the configuration file.
            vm.SaveCfg("常用", "列表1", "列表2");

            // 参数列表(ParaListView)按这些序号取ParaListViewModel.pointNames
            ParaListViewModel table = new ParaListViewModel(TcpProvider.Instance);
            // Each saved index of the common list must name the same point in pointNames as the
            // option's ParamName; e.g. "1,3" maps back to options 1 and 3.
            Assert.Equal(new[] { vm.ParamCfgOption[1].ParamName, vm.ParamCfgOption[3].ParamName },
                Saved("DefaultParamList").Split(',').Select(i => table.pointNames[int.Parse(i)]));
            Assert.Equal("0", Saved("DefineParamList1"));
            Assert.Equal("2", Saved("DefineParamList2"));
            Assert.Equal("常用", Saved("DefaultHeaderName"));
        }

        [Fact]
        public void EmptyListNameIsRefused()
        {
            ParaListModifyViewModel vm = new ParaListModifyViewModel(TcpProvider.Instance);
            Assert.False(vm.IsInputILegal());
            vm.ParaModifyData[1].ParagroupName = " ";
            Assert.True(vm.IsInputILegal());
            Assert.Equal(1, vm.ILegalLine);
            Assert.Equal("参数组名不能为空！", vm.ILegalMsg);
        }
    }
}
