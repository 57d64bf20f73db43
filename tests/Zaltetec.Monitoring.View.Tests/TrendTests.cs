using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Server;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 趋势图：AddTrendPoints的模型选通道，实时趋势(TrendModel2)建SQLite表，历史趋势查询(请求207)。
    /// TrendView2Model有WPF类型的字段、图表序列有WPF画刷，Mono下都加载不了(采样入库也要加载TrendView2Model)，只走其下的步骤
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
            int n = vm.UnSelectedPoints.Count + 1;
            vm.SlectedIndexes = Enumerable.Range(0, n).ToList();
            vm.AddPoint();
            Assert.Empty(vm.UnSelectedPoints);
            Assert.Equal(n + 1, vm.SelectPoints.Count);

            vm.SelectedFan = vm.Fans[2];
            vm.SlectedIndexes = Enumerable.Range(0, n).ToList();
            vm.AddPoint();
            Assert.Equal(12, vm.SelectPoints.Count);
            Assert.Equal(n - (11 - n), vm.UnSelectedPoints.Count);
        }

        /// <summary>
        /// 表的列名，表不存在时为空
        /// </summary>
        private static List<string> Columns(string table)
        {
            List<string> cols = new List<string>();
            using (SQLiteConnection cn = new SQLiteConnection("Data Source=test.db3"))
            using (SQLiteCommand cd = new SQLiteCommand("PRAGMA table_info([" + table + "])", cn))
            {
                cn.Open();
                using (SQLiteDataReader dr = cd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        cols.Add((string)dr["name"]);
                    }
                }
            }
            return cols;
        }

        [Fact]
        public void PlayMakesAColumnPerChannelAndTable2OnlyWithChart2()
        {
            TrendModel2 model = new TrendModel2(null);
            // Points1/Points2的设置器另在WPF调度器上建图表序列(Mono没有)，通道直接放入
            BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(TrendModel2).GetField("points1", f).SetValue(model, new List<TrendPoint> { new TrendPoint(), new TrendPoint() });
            typeof(TrendModel2).GetField("points2", f).SetValue(model, new List<TrendPoint> { new TrendPoint() });
            model.Chart2Enable = true;
            model.PrepareDatabase();
            Assert.Equal(new[] { "time", "Point0", "Point1" }, Columns("TempTable1"));
            Assert.Equal(new[] { "time", "Point0" }, Columns("TempTable2"));

            model.Chart2Enable = false;
            model.PrepareDatabase();
            Assert.Equal(3, Columns("TempTable1").Count);
            Assert.Empty(Columns("TempTable2"));
        }

        [Fact]
        public void HistoryQueryReturnsTheServersValuesOfTheChannels()
        {
            List<TrendPoint> points = Pick(0, 4);
            // 查询6小时：OnQuery选“日”档，最多144点，10分钟一点
            DateTime end = DateTime.Now;
            uint msgIndex = (uint)CldTcpProvider.Instance.SendGetChartHistory(end.AddHours(-6), end, HistoryQueryGear.DayGear, points, TcpProvider.Instance.WindFieldID, 144);
            Assert.True(CldTcpProvider.Instance.SearchRespInList(msgIndex));
            var resp = CldTcpProvider.Instance.ResponseList[msgIndex].ResponseList.OfType<HISTORYSERVER_GET_HIST_TENDENCY_CHART_RESPONSE>().Single();
            Assert.Equal(3, resp.nChannelNum);
            Assert.Equal(37, resp.nChannelPointNum);
            Farm farm = new Farm(1);
            for (int j = 0; j < resp.nChannelPointNum; j++)
            {
                int time = (int)resp.stParamChannelPointInfo[0].alData[j] - Farm.LocalOffset;
                for (int i = 1; i < 3; i++)
                {
                    Assert.Equal(farm.Value(farm.Find(points[i - 1].Fan.Fanid), points[i - 1].PointIdx, time), resp.stParamChannelPointInfo[i].alData[j]);
                }
            }
        }
    }
}
