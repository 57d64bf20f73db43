/*
 * Tests the trend point picker, the recording of the realtime trend into the SQLite file test.db3,
 * and the history trend query. Pick logs in and builds a two-point selection, one point on each of
 * the first two devices, which the other tests reuse. Scalar opens a fresh connection for each
 * query, so it reads whatever the view model has committed. The realtime test drives the
 * TrendView2Model singleton and reaches its private trendmode field by reflection. The history
 * test checks the server's response against a new Farm(1), which computes the same values the
 * fixture's server does.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Server;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 趋势图：AddTrendPoints的模型选通道，实时趋势(TrendView2Model/TrendModel2)存入SQLite并读回，历史趋势查询(请求207)
    /// </summary>
    [Collection("Server")]
    public class TrendTests
    {
        /// <summary>
        /// 登录后在选点对话框的模型中选第1台设备的点idx1、第2台设备的点idx2
        /// </summary>
        private static List<TrendPoint> Pick(int idx1, int idx2)
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            AddTrendPointViewModel vm = new AddTrendPointViewModel(TcpProvider.Instance);
            // For each device, SelectedFan is set before SlectedIndexes and AddPoint.
            vm.SelectedFan = vm.Fans[0];
            vm.SlectedIndexes = new List<int> { idx1 };
            vm.AddPoint();
            vm.SelectedFan = vm.Fans[1];
            vm.SlectedIndexes = new List<int> { idx2 };
            vm.AddPoint();
            return vm.SelectPoints.ToList();
        }

        [Fact]
        public void PickerAddsEachPointOnceAndTwelveAtMost()
        {
            AddTrendPointViewModel vm = new AddTrendPointViewModel(TcpProvider.Instance);
            vm.SelectPoints = new System.Collections.ObjectModel.ObservableCollection<TrendPoint>(Pick(0, 1));
            vm.SelectedFan = vm.Fans[0];
            // The fixture farm's devices have equal point counts, and device 0 already has one
            // point selected, so n is device 0's point count. That is one more index than there
            // are unselected points, and the extra index must be ignored: 2 + (n − 1) = n + 1
            // points end up selected.
            int n = vm.UnSelectedPoints.Count + 1;
            vm.SlectedIndexes = Enumerable.Range(0, n).ToList();
            vm.AddPoint();
            Assert.Empty(vm.UnSelectedPoints);
            Assert.Equal(n + 1, vm.SelectPoints.Count);

            vm.SelectedFan = vm.Fans[2];
            vm.SlectedIndexes = Enumerable.Range(0, n).ToList();
            vm.AddPoint();
            // Only 12 − (n + 1) = 11 − n points fit on device 2. For example, n = 8 adds 3 and
            // leaves 5 unselected.
            Assert.Equal(12, vm.SelectPoints.Count);
            Assert.Equal(n - (11 - n), vm.UnSelectedPoints.Count);
        }

        /// <summary>
        /// 对test.db3的一个查询的结果
        /// </summary>
        private static object Scalar(string sql)
        {
            // The relative data source resolves against the working directory.
            using (SQLiteConnection cn = new SQLiteConnection("Data Source=test.db3"))
            using (SQLiteCommand cd = new SQLiteCommand(sql, cn))
            {
                cn.Open();
                return cd.ExecuteScalar();
            }
        }

        /// <summary>
        /// 实时趋势两个通道：播放每3秒存一行(未开趋势图2时不建TempTable2)；暂停后停止、向左翻页都从库中读回这些行。
        /// Mono下没有调度循环，图表序列只由读库填入
        /// </summary>
        [Fact]
        public void RealtimeTrendRecordsSamplesAndStopAndPagingReadThemBack()
        {
            TrendView2Model vm = TrendView2Model.Instance;
            vm.Pointlist1 = Pick(0, 4);
            vm.OnPlay(null);
            // The first count is taken after 500 ms. The later count, 6.5 seconds after it, must
            // show at least two more 3-second saves.
            Thread.Sleep(500);
            long rows = (long)Scalar("SELECT count(*) FROM TempTable1");
            Thread.Sleep(6500);
            Assert.True((long)Scalar("SELECT count(*) FROM TempTable1") >= rows + 2);
            // Trend view 2 was never opened, so TempTable2 must not exist.
            Assert.Null(Scalar("SELECT name FROM sqlite_master WHERE name='TempTable2'"));

            vm.PauseCmd.Execute(null);
            vm.OnStop(null);
            var series = (List<Visifire.Charts.DataSeries>)typeof(TrendModel2).GetProperty("DataSeriesReal1").GetValue(typeof(TrendView2Model).GetField("trendmode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm));
            rows = (long)Scalar("SELECT count(*) FROM TempTable1");
            Assert.Equal(2, series.Count);
            // After the stop, each series holds one data point per stored row, and the last X
            // value of the first series equals Endtime.
            Assert.All(series, ds => Assert.Equal(rows, ds.DataPoints.Count));
            Assert.Equal(vm.Endtime, series[0].DataPoints.Last().XValue);

            vm.LeftCmd.Execute(null);
            Assert.All(series, ds => Assert.Equal(rows, ds.DataPoints.Count));
            // Paging left reloads the same rows. The Point1 value of the earliest row, converted
            // with GetDouble, must be the first Y value of the second series.
            Assert.Equal(TrendModel2.GetDouble(Scalar("SELECT Point1 FROM TempTable1 ORDER BY time LIMIT 1")), series[1].DataPoints[0].YValue);
        }

        /// <summary>
        /// 历史趋势没有选通道时不查询(实时趋势的同一检查只在视图的playbutton_Click里，Mono下不能运行)
        /// </summary>
        [Fact]
        public void HistoryQueryWithoutChannelsIsRefused()
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            TrendView2Model vm = TrendView2Model.Instance;
            vm.HistoryPointlist = new List<TrendPoint>();
            vm.AfreshQuery(DateTime.Now.AddHours(-6), DateTime.Now);
            // IsBusy staying false shows that no query was started.
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public void HistoryQueryReturnsTheServersValuesOfTheChannels()
        {
            List<TrendPoint> points = Pick(0, 4);
            // 查询6小时：OnQuery选“日”档，最多144点，10分钟一点
            DateTime end = DateTime.Now;
            // A 6-hour span in the day gear, allowing up to 144 points, at one point per 10
            // minutes.
            uint msgIndex = (uint)CldTcpProvider.Instance.SendGetChartHistory(end.AddHours(-6), end, HistoryQueryGear.DayGear, points, TcpProvider.Instance.WindFieldID, 144);
            Assert.True(CldTcpProvider.Instance.SearchRespInList(msgIndex));
            var resp = CldTcpProvider.Instance.ResponseList[msgIndex].ResponseList.OfType<HISTORYSERVER_GET_HIST_TENDENCY_CHART_RESPONSE>().Single();
            // Channel 0 carries the timestamps and channels 1 and 2 the two picked points. Six
            // hours at 10 minutes gives 36 intervals, hence 37 points.
            Assert.Equal(3, resp.nChannelNum);
            Assert.Equal(37, resp.nChannelPointNum);
            Farm farm = new Farm(1);
            for (int j = 0; j < resp.nChannelPointNum; j++)
            {
                // The timestamps are local, so Farm.LocalOffset is subtracted to get the time that
                // Farm.Value takes.
                int time = (int)resp.stParamChannelPointInfo[0].alData[j] - Farm.LocalOffset;
                for (int i = 1; i < 3; i++)
                {
                    Assert.Equal(farm.Value(farm.Find(points[i - 1].Fan.Fanid), points[i - 1].PointIdx, time), resp.stParamChannelPointInfo[i].alData[j]);
                }
            }
        }
    }
}
