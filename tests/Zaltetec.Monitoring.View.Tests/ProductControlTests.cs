/*
 * Tests the production-control and pitch-page view models against the loopback server that
 * ServerFixture runs. The chart controls can't run under Mono, so private refresh steps are called
 * by reflection. The first test logs in and switches the shared TcpProvider singleton to the solar
 * server type. It then checks the derived statistics, the per-inverter power curves, the handling
 * of an unknown device, and how stopping the page interacts with the alarm timer. Its finally
 * block puts back the DFIG type that Login sets, so later tests in the "Server" collection start
 * from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 生产控制(光伏电站)和机组页面的视图模型；图表控件在Mono下不可用，只走不碰图表的步骤
    /// </summary>
    [Collection("Server")]
    public class ProductControlTests
    {
        [Fact]
        public void SolarStatisticsAndActiveInverterCurveComeFromServer()
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            TcpProvider.Instance.PresentServerType = ServerType.SingleSolar;
            try
            {
                ProductControlViewModel vm = ProductControlViewModel.Instance;
                // Polls at most 50 times, 200 ms apart, so about 10 seconds, until the server has
                // reported a positive cumulative generation. A timeout is not reported here; the
                // assertion on ConvEnergyPrd below fails instead.
                for (int i = 0; i < 50 && TcpProvider.Instance.Statistic.CumulativeGeneratCapacity <= 0; i++)
                {
                    Thread.Sleep(200);
                }
                // 3秒刷新中的统计步骤
                typeof(ProductControlViewModel).GetMethod("UpdataConvStatistic", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
                Assert.True(vm.ConvEnergyPrd > 0);
                Assert.Equal(TcpProvider.Instance.Statistic.CumulativeGeneratCapacity, vm.ConvEnergyPrd);
                Assert.Equal(TcpProvider.Instance.Statistic.DayCumulativeGeneratCapacity, vm.DayConvEnergyPrd);
                // The derived figures are rounded to two decimals. For example, a ConvEnergyPrd of
                // 1000 gives a ConvCo2 of 997 and a ConvCoal of 400.
                Assert.Equal(Math.Round(vm.ConvEnergyPrd * 0.997, 2), vm.ConvCo2);
                Assert.Equal(Math.Round(vm.ConvEnergyPrd * 0.4, 2), vm.ConvCoal);

                // 点击坐标轴标签选中的逆变器的当日功率曲线，每10分钟一个值
                vm.SetActiveAdapter(TcpProvider.Instance.Fans[1]);
                List<int> plant = vm.GetActivePowerCurve(0);
                List<int> inverter = vm.GetActivePowerCurve(vm.ActiveAdapter.Fanid);
                // The curve has one value for each 10 minutes since midnight, plus the midnight
                // value, using integer division. At 00:25 this is 25 / 10 + 1 = 3 values.
                Assert.Equal((int)(DateTime.Now - DateTime.Today).TotalMinutes / 10 + 1, inverter.Count);
                // Zip pairs the two curves by position, and no inverter value may exceed the plant
                // total that id 0 returns.
                Assert.True(inverter.Zip(plant, (a, p) => a <= p).All(b => b));
                Assert.NotEqual(plant, inverter);

                // 服务器不认识的设备：通知类型1，图表保留原曲线
                Assert.Null(vm.GetActivePowerCurve(200));

                // 页面停止时正等锁的一次告警刷新不再启动计时器
                vm.OnStop(null);
                BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
                // The elapsed handler is called directly, with null sender and arguments, after
                // OnStop. The timer must stay disabled afterwards.
                typeof(ProductControlViewModel).GetMethod("TimerAlarms_Elapsed", f).Invoke(vm, new object[] { null, null });
                Assert.False(((System.Timers.Timer)typeof(ProductControlViewModel).GetField("timerAlarms", f).GetValue(vm)).Enabled);
            }
            finally
            {
                // Login also sets SingleDFIG, so this restores the type the other tests expect,
                // even when an assertion has failed.
                TcpProvider.Instance.PresentServerType = ServerType.SingleDFIG;
            }
        }

        [Fact]
        public void PitchPageListsModeAndTwentyPointsPerBlade()
        {
            BladeControllerViewModel vm = new BladeControllerViewModel();
            Assert.Equal("正常", vm.BladeBasePoints[0].PointValueWithUnit);
            var blades = new[] { vm.Blade1Points, vm.Blade2Points, vm.Blade3Points };
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(20, blades[i].Count);
                // The first point of each blade list is that blade's angle, named with the blade's
                // 1-based number.
                Assert.Equal((i + 1) + "号桨叶角度", blades[i][0].PointName);
                Assert.Equal("°", blades[i][0].PointUnit);
            }
        }
    }
}
