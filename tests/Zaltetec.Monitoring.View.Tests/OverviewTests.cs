/*
 * Tests the overview pages against the test server: status counts, the parameter table and its
 * filter, saved device positions, stopped refresh timers, point value formatting and real-time
 * alarms. LoginAndWait logs in as admin and polls a condition. OverviewModel builds a FanViewModel
 * without running its constructor and sets only the private fields the tests use. Refresh runs an
 * AlarmViewModel's start and stop commands once. Several tests reach private fields and
 * Timer_Elapsed by reflection to check that a tick after stop leaves the timer disabled.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Controls;
using Zaltetec.Monitoring.View.HWChannel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 总览页(风场总览、参数列表、分布图位置、实时报警)的视图模型，数据来自替身服务器
    /// </summary>
    [Collection("Server")]
    public class OverviewTests
    {
        private static void LoginAndWait(Func<bool> until)
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            bool done = false;
            // Polls every 200 ms for up to 150 rounds (about 30 seconds); done keeps the last
            // result so the assert reports whether the condition was ever met.
            for (int i = 0; i < 150 && !(done = until()); i++)
            {
                Thread.Sleep(200);
            }
            Assert.True(done);
        }

        /// <summary>
        /// FanViewModel的构造函数建WPF路由命令(Mono没有PresentationCore)：绕过构造函数，只设所用的字段
        /// </summary>
        private static FanViewModel OverviewModel()
        {
            // GetUninitializedObject leaves every field at its default, so each field later code
            // needs must be set by hand.
            var vm = (FanViewModel)FormatterServices.GetUninitializedObject(typeof(FanViewModel));
            BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(FanViewModel).GetField("timer", f).SetValue(vm, new System.Timers.Timer(1000));
            typeof(FanViewModel).GetField("dispAlarms", f).SetValue(vm, new ObservableCollection<AlarmModel>());
            typeof(FanViewModel).GetField("dispIntlDgns", f).SetValue(vm, new ObservableCollection<IntllgntDgnssListModel>());
            // provider is declared on the base class HWViewModelBase, so the field is looked up
            // there.
            typeof(HWViewModelBase).GetField("provider", f).SetValue(vm, TcpProvider.Instance);
            return vm;
        }

        /// <summary>
        /// 刷新一次报警：Alarms先填好，之后转到界面线程的Dispatcher.BeginInvoke在Mono的WindowsBase中未实现
        /// </summary>
        private static void Refresh(AlarmViewModel vm)
        {
            try
            {
                // StartCmd fills Alarms before reaching the dispatcher call that throws
                // NotImplementedException under Mono; swallowing it and then stopping leaves one
                // completed refresh.
                vm.StartCmd.Execute(null);
            }
            catch (NotImplementedException)
            {
            }
            vm.StopCmd.Execute(null);
        }

        [Fact]
        public void OverviewCountsMatchTheDevicesEachFilterShows()
        {
            FanViewModel vm = null;
            LoginAndWait(() =>
            {
                // The model is built on the first poll and reused; each poll reads a fresh
                // Statistic and Fans.
                vm = vm ?? OverviewModel();
                StatisticModel s = vm.Statistic;
                var fans = vm.Fans.ToList();
                // Counts the devices the given display mode shows; e.g. if one of four devices is
                // in alarm, the Alarm mode gives 1, which must equal AlarmCount.
                Func<DisplayMode, uint> n = m => (uint)fans.Count(fan => fan.IsVisible(m));
                return s.TotalCount == fans.Count && s.NormalCount == n(DisplayMode.Normal) && s.WarnRunnigCount == n(DisplayMode.Warn)
                    && s.WarnStopCount == n(DisplayMode.WarnStop) && s.AlarmCount == n(DisplayMode.Alarm)
                    && s.StopCount == n(DisplayMode.Stop) && s.FailCount == n(DisplayMode.CommFail);
            });
            Assert.Equal(4u, vm.Statistic.TotalCount);
            // The overview's point names must follow the provider's unitless name list in order.
            Assert.Equal(TcpProvider.Instance.PointNameNoUnits, vm.Points.Select(p => p.PointName));
        }

        [Fact]
        public void ParameterTableListsMatchTheGridHeadersAndFilterKeepsOneCollection()
        {
            // Waits until every device has data, so filtering by status is meaningful.
            LoginAndWait(() => TcpProvider.Instance.Fans.All(f => f.Status != FanSts.Nodata));
            var vm = new ParaListViewModel(TcpProvider.Instance);

            // 列表的点位名(配置中的序号)与表格列头的名称一致，列才能按列表显示
            for (int i = 0; i < TcpProvider.Instance.PointNameNoUnits.Count; i++)
            {
                // Each header built from a name and unit must render the same text as
                // pointNames[i].
                var th = new TwoLinesHeader { ParaName = TcpProvider.Instance.PointNameNoUnits[i], ParaUnit = TcpProvider.Instance.PointUnits[i] };
                Assert.Equal(vm.pointNames[i], th.ToString());
            }

            ObservableCollection<FanModel> all = vm.Fans;
            Assert.Equal(4, all.Count);
            // Filtering keeps the same collection instance instead of assigning a new one.
            vm.SelectedDisplayMode = DisplayMode.Normal;
            Assert.Same(all, vm.Fans);
            Assert.All(vm.Fans, f => Assert.True(f.IsVisible(DisplayMode.Normal)));

            // 设备状态变化时表格重新过滤(替身服务器每秒变化状态)
            bool refiltered = false;
            // Any later change notification for Fans shows the table refilters when device states
            // change.
            vm.PropertyChanged += (s, e) => refiltered |= e.PropertyName == "Fans";
            ServerFixture.Wait(() => refiltered);
            Assert.True(refiltered);
        }

        [Fact]
        public void SavedPositionsAreReadBackByTheProvider()
        {
            LoginAndWait(() => TcpProvider.Instance.Fans.Count == 4);
            FanViewModel vm = OverviewModel();
            foreach (FanModel fan in vm.Fans)
            {
                // Gives each device a distinct position, e.g. device 2 at (22, 14), so the
                // read-back can be matched in order.
                fan.X = fan.Fanid * 11;
                fan.Y = fan.Fanid * 7;
            }

            vm.OnSaveLocal(null);

            // A new provider reads the file written by OnSaveLocal; the file is deleted before the
            // asserts so a failed assert still leaves no file behind.
            var read = new TcpProvider().FanXYConfigs;
            File.Delete("fanslist");
            Assert.Equal(vm.Fans.Select(f => f.Fanid * 11.0), read.Select(c => c.X));
            Assert.Equal(vm.Fans.Select(f => f.Fanid * 7.0), read.Select(c => c.Y));

            // 位置文件损坏时设备仍全部显示，在默认位置
            File.WriteAllText("fanslist", "?");
            var fans = new TcpProvider().GetFans();
            File.Delete("fanslist");
            Assert.Equal(4, fans.Count);
            Assert.All(fans, f => Assert.Equal(f.Fanid % 10 * 100.0, f.X));
        }

        /// <summary>
        /// 总览停止后：停止时正等锁的一次刷新不再启动计时器，换当前设备也不出错
        /// </summary>
        [Fact]
        public void CurrentDeviceRefreshStaysStoppedAfterTheOverviewStops()
        {
            FanViewModel vm = OverviewModel();
            // Stops first, then invokes Timer_Elapsed directly with null arguments, as a tick that
            // was waiting for the lock would run.
            vm.OnStop(null);
            BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(FanViewModel).GetMethod("Timer_Elapsed", f).Invoke(vm, new object[] { null, null });
            Assert.False(((System.Timers.Timer)typeof(FanViewModel).GetField("timer", f).GetValue(vm)).Enabled);
            // That late tick must neither re-enable the timer nor build the diagnosis list.
            Assert.Null(vm.DispIntlDgns);

            // Setting a new active device after stop must still work and mark it active.
            vm.ActiveFan = new FanModel { Fanid = 9 };
            Assert.True(vm.ActiveFan.IsActive);
        }

        /// <summary>
        /// 协议文件中各种格式的点：32位的状态字，量程粗于1的比例，低版本协议的16位有符号值
        /// </summary>
        [Fact]
        public void ProtocolPointsOfEachFormatShowTheirValues()
        {
            // A bin32 param with bit descriptions is created as a BinPoint.
            Assert.IsType<BinPoint>(ParaList.CreateParaPoint(XElement.Parse("<param format=\"bin32\" scale=\"1\" elemnum=\"1\"><bit-description><bit index=\"0\" text=\"急停\"/></bit-description></param>")));

            var fan = new FanModel { FanType = 1 << 26, ProtocolVer = 1 << 20, Inialized = true };
            ParaPointBase coarse = ParaList.CreateParaPoint(XElement.Parse("<param format=\"uint16\" scale=\"0.1\" elemnum=\"1\"/>"));
            coarse.Fan = fan;
            // With scale 0.1 the raw value is divided by the scale: 12 / 0.1 shows as 120.
            coarse.UIntValue = 12;
            Assert.Equal("120", coarse.PointValue);

            // 历史趋势的数值与表格显示的一样是有符号的
            ParaPointBase signed = ParaList.CreateParaPoint(XElement.Parse("<param format=\"uint16\" scale=\"10\" elemnum=\"1\"/>"));
            signed.Fan = fan;
            // With scale 10, raw 0xFFFF read as a signed 16-bit value is -1, and -1 / 10 gives
            // -0.1 in both the display text and GetDoubleVlaue.
            signed.UIntValue = 0xFFFF;
            Assert.Equal("-0.1", signed.PointValue);
            Assert.Equal(-0.1, signed.GetDoubleVlaue(0xFFFF));
        }

        [Fact]
        public void RealtimeAlarmsListTheFaultsOfADeviceInFaultAndNoneAfterItsCommunicationFails()
        {
            // Waits for a device whose protocol version has arrived, then builds a separate device
            // 9 with that protocol and type so it has the same alarm points.
            LoginAndWait(() => TcpProvider.Instance.Fans.Any(f => f.ProtocolVer > 0));
            FanModel live = TcpProvider.Instance.Fans.First(f => f.ProtocolVer > 0);
            var fan = new FanModel { Fanid = 9, Name = "F9" };
            fan.SetPoints(live.ProtocolVer, live.FanType);
            fan.Status = FanSts.Alarm;
            // Setting bit 0 of the first bit-mapped alarm point raises one fault: the "告警" filter
            // then lists nothing and the "故障" filter lists exactly that fault.
            fan.AlarmPoints.OfType<BinPoint>().First().UIntValue = 1;

            var vm = new AlarmViewModel(TcpProvider.Instance);
            vm.SelectedDevice = fan;
            vm.SelectedType = "告警";
            Refresh(vm);
            Assert.Empty(vm.Alarms);
            vm.SelectedType = "故障";
            Refresh(vm);
            AlarmModel alarm = vm.Alarms.Single();
            Assert.Equal("F9", alarm.FanName);
            Assert.Equal("网侧过流", alarm.Detail);

            // 点表没有描述的位不列出，已描述的照常列出
            fan.AlarmPoints.OfType<BinPoint>().First().UIntValue = 1 | 1 << 15;
            Refresh(vm);
            Assert.Equal("网侧过流", vm.Alarms.Single().Detail);

            // 通讯中断的设备：旧的故障位不再列出，且属于“通讯故障”过滤
            fan.Status = FanSts.Fail;
            Refresh(vm);
            Assert.Empty(vm.Alarms);
            Assert.True(fan.IsVisible(DisplayMode.CommFail));

            // 停止时正等锁的一次刷新不再启动计时器
            BindingFlags nonPublic = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(AlarmViewModel).GetMethod("Timer_Elapsed", nonPublic).Invoke(vm, new object[] { null, null });
            Assert.False(((System.Timers.Timer)typeof(AlarmViewModel).GetField("timer", nonPublic).GetValue(vm)).Enabled);
        }
    }
}
