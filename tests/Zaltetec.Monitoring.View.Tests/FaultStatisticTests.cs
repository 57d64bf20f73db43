/*
 * Checks the monthly fault-statistics page. QueryThisMonth replays OnQuery's steps by hand: it
 * sends the month request and starts the reply wait as an asynchronous delegate. It then passes
 * that IAsyncResult to the private QueryComplete through reflection. One test compares the
 * resulting table with the server's raw records. The other saves the table to CSV and loads it
 * back, expecting the rows, device columns and summary values unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 故障统计页的视图模型：按月查询、表格的CSV保存和装载(图表控件在Mono下不可用，查询结果直接写入视图模型，见UIHelper)
    /// </summary>
    [Collection("Server")]
    public class FaultStatisticTests
    {
        /// <summary>
        /// OnQuery按月份查询本月的步骤(选择框是WPF类型，Mono下不可用)：发出请求601，应答交给QueryComplete
        /// </summary>
        private static FaultStatisticViewModel QueryThisMonth(out List<FAULTSTATISTICS_INFO> reply)
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            FaultStatisticViewModel vm = new FaultStatisticViewModel(TcpProvider.Instance);
            vm.QueryTime = string.Format("{0}年{1}月", DateTime.Now.Year, DateTime.Now.Month);
            // The request takes the month zero-based while the query text uses it one-based; e.g.
            // in April the text says 4 and the request sends 3.
            uint msgidx = (uint)CldTcpProvider.Instance.SendGetFaultStatisticMsg(TcpProvider.Instance.WindFieldID, FaultRecordType.Month, DateTime.Now.Year, DateTime.Now.Month - 1);
            Func<uint, bool> search = id => CldTcpProvider.Instance.SearchRespInList(id);
            // The message index rides along as the AsyncState of the result handed to
            // QueryComplete.
            IAsyncResult ar = search.BeginInvoke(msgidx, null, msgidx);
            typeof(FaultStatisticViewModel).GetMethod("QueryComplete", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { ar });
            // Reads the raw records from the same reply so the tests can rebuild the expected
            // counts.
            reply = CldTcpProvider.Instance.ResponseList[msgidx].ResponseList.OfType<HWNTP_GET_FAULTSTATISTICSDATA_RESPONSE>().Single().stFaultStatisticsInfo;
            return vm;
        }

        [Fact]
        public void MonthQueryCountsEachFaultPerDevice()
        {
            List<FAULTSTATISTICS_INFO> reply;
            FaultStatisticViewModel vm = QueryThisMonth(out reply);
            Assert.NotEmpty(reply);
            // 服务器按(事件代码,设备,来源)计数；每个(事件代码,来源)是表中一行，每台设备一列的计数，末行总计是每台设备的故障数
            // (测试宿主下没有事件描述，行名是"未知事件(...)"，按各行的计数比较)
            List<FanModel> fans = TcpProvider.Instance.Fans.ToList();
            Assert.Equal(fans, vm.Fans);
            // Joins one number per device, in the order of the provider's fan list, into a comma
            // string, so a whole row's counts compare as one value.
            Func<Func<FanModel, int>, string> counts = n => string.Join(",", fans.Select(n));
            // Expected rows group records by event code and source and sum lTotalNum per device;
            // e.g. two records for one code and source on device 1 with totals 2 and 3 give 5 in
            // its column. Both sides are sorted because row order and names are not compared.
            Assert.Equal(reply.GroupBy(r => new { r.nEventCode, r.cDevID }).Select(g => counts(f => g.Where(r => r.nConvID == f.Fanid).Sum(r => r.lTotalNum))).OrderBy(c => c),
                vm.Faults.Where(f => f.FaultName != "总计").Select(f => counts(p => f.FaultNum[p.Fanid])).OrderBy(c => c));
            Assert.Equal("总计", vm.Faults.Last().FaultName);
            // The last row's per-device totals must equal all records summed per device.
            Assert.Equal(counts(f => reply.Where(r => r.nConvID == f.Fanid).Sum(r => r.lTotalNum)), counts(f => vm.Faults.Last().FaultNum[f.Fanid]));
            // Internal and external fault numbers together must account for every record's count.
            Assert.Equal(reply.Sum(r => r.lTotalNum), vm.InFaultsNum + vm.ExtFaultsNum);
        }

        [Fact]
        public void SavedCsvLoadsBackTheSameTable()
        {
            List<FAULTSTATISTICS_INFO> reply;
            FaultStatisticViewModel vm = QueryThisMonth(out reply);
            List<FanModel> fans = vm.Fans.ToList();
            // A row is its name, level, sum and each device's count, in the device order captured
            // before saving.
            Func<FaultStatisticModel, string> row = f => string.Join(",", new object[] { f.FaultName, f.Level, f.Sum }.Concat(fans.Select(p => (object)f.FaultNum[p.Fanid])));
            List<string> table = vm.Faults.Select(row).ToList();
            // Captured before the round trip; Assert.Equal on object arrays compares element by
            // element.
            object[] summary = { vm.QueryTime, vm.ExtFaultsNum, vm.ExtFaultsPercent };

            string file = Path.Combine(Path.GetTempPath(), "FaultStatistic.csv");
            vm.SaveFaultsCSV(file);
            vm.LoadFaults(file);
            // Loading must restore the device columns by id and name as well as the rows.
            Assert.Equal(fans.Select(p => p.Fanid + p.Name), vm.Fans.Select(p => p.Fanid + p.Name));
            Assert.Equal(table, vm.Faults.Select(row));
            Assert.Equal(summary, new object[] { vm.QueryTime, vm.ExtFaultsNum, vm.ExtFaultsPercent });
            File.Delete(file);
        }
    }
}
