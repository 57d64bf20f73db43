/*
 * Tests the event-record and recorded-wave file pages against the test server. It covers event
 * queries, which are compared with the server's own reply and must be newest first, and saving and
 * reloading events. It also covers a query after logout, file listing and download, and a refused
 * download. The constructor logs in as admin and fixes a past ten-minute range, used both as the
 * view models' range text and in the direct requests. Reply fetches the single reply of a given
 * type for a message index, so a test can compare it with what the view model shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 事件记录页和录波文件页的视图模型对替身服务器的查询、保存装载和下载
    /// (没有WPF应用程序时查询结果在应答线程上直接写入视图模型，见UIHelper)
    /// </summary>
    [Collection("Server")]
    public class EventAndFileTests
    {
        /// <summary>
        /// The window ends one minute before construction, truncated to whole minutes. The range is
        /// therefore in the past, and the server's answer should not change between the view
        /// model's query and the direct one.
        /// </summary>
        private DateTime start, end;
        private string range;

        public EventAndFileTests()
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            // 自定义时间段：已过去的10分钟，两次查询之间服务器的应答不变
            end = DateTime.Now.AddMinutes(-1);
            end = end.Date.AddHours(end.Hour).AddMinutes(end.Minute);
            start = end.AddMinutes(-10);
            range = start.ToString("yyyy-MM-dd HH:mm") + " 到 " + end.ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// Asserts the reply for msgindex arrived, then returns the only response of type T in it;
        /// Single throws if there are none or several.
        /// </summary>
        private static T Reply<T>(int msgindex)
        {
            Assert.True(CldTcpProvider.Instance.SearchRespInList((uint)msgindex));
            return CldTcpProvider.Instance.ResponseList[(uint)msgindex].ResponseList.OfType<T>().Single();
        }

        private static bool NewestFirst(List<AlarmModel> alarms)
        {
            // Pairs each alarm with the next one and is true when every time is at or after the
            // following one, so equal times and lists of zero or one alarm pass.
            return alarms.Zip(alarms.Skip(1), (a, b) => a.Faulttime >= b.Faulttime).All(b => b);
        }

        /// <summary>
        /// Builds a fresh view model and runs its first-time query, waiting until Alarms is
        /// replaced by a new list.
        /// </summary>
        private EventDataViewModel FirstLoad()
        {
            EventDataViewModel vm = new EventDataViewModel(TcpProvider.Instance);
            List<AlarmModel> before = vm.Alarms;
            vm.QueryFirstTime();
            ServerFixture.Wait(() => vm.Alarms != before);
            return vm;
        }

        [Fact]
        public void EventQueriesListTheServersMatchingRecordsNewestFirst()
        {
            EventDataViewModel vm = FirstLoad();
            Assert.Equal(200, vm.Alarms.Count);
            Assert.True(NewestFirst(vm.Alarms));

            // The third device and the fault type over the fixed range; the direct request below
            // repeats the filter with the same device id, start and end.
            FanModel fan = vm.Fans[2];
            vm.SelectedFan = fan;
            vm.SelectedType = "故障";
            vm.OnUserDefine(range);
            List<AlarmModel> before = vm.Alarms;
            vm.OnQuery(null);
            ServerFixture.Wait(() => vm.Alarms != before);

            var server = Reply<HWNTP_GET_EVENLOG_RESPONSE>(CldTcpProvider.Instance.SendGetEventsMsg(start, end, fan.Fanid, 0, TcpProvider.Instance.WindFieldID, 5001));
            Assert.NotEmpty(vm.Alarms);
            // Records are compared by event time, converted to the server's integer form, and by
            // event code, in sequence, so both membership and order must match.
            Assert.Equal(server.astRecord.Select(r => r.lEventTime + "/" + r.nEventCode), vm.Alarms.Select(a => HopeTools.ConvertDateTime2Int(a.Faulttime) + "/" + a.Code));
            Assert.All(vm.Alarms, a => Assert.True(a.FanID == fan.Fanid && a.AlarmType == "故障" && a.Faulttime >= start && a.Faulttime <= end));
            Assert.True(NewestFirst(vm.Alarms));
        }

        [Fact]
        public void SavedEventsLoadBackAndOtherFilesAreRefused()
        {
            EventDataViewModel vm = FirstLoad();
            // 界面绑定设备和类型列表时选中"所有"
            List<FanModel> fans = vm.Fans;
            List<string> types = vm.AlarmType;
            string file = Path.GetTempFileName();
            Assert.True(vm.SaveEvents(file));

            EventDataViewModel loaded = new EventDataViewModel(TcpProvider.Instance);
            Assert.True(loaded.LoadEvents(file));
            // Joins every displayed field with '|', with a null end time written as empty, so the
            // reloaded list must match field by field and in order.
            Func<AlarmModel, string> record = a => string.Join("|", a.Index, a.FanName, a.AlarmType, a.AlarmDesc, a.Detail, a.Datetime, a.Enddatetime ?? "", a.Code, a.Source, a.Displayable);
            Assert.Equal(vm.Alarms.Select(record), loaded.Alarms.Select(record));

            // A file that is valid XML but not a saved event list must be refused, and the failed
            // load must leave the previously loaded alarms in place.
            File.WriteAllText(file, "<params/>");
            Assert.False(loaded.LoadEvents(file));
            Assert.Equal(vm.Alarms.Count, loaded.Alarms.Count);
            File.Delete(file);
        }

        [Fact]
        public void EventQueryRefusedByTheServerEmptiesTheList()
        {
            EventDataViewModel vm = new EventDataViewModel(TcpProvider.Instance);
            List<FanModel> fans = vm.Fans;
            List<string> types = vm.AlarmType;
            // 注销后服务器对查询回失败通知(快速验证码失效)
            Assert.True(CldTcpProvider.Instance.SearchRespInList((uint)CldTcpProvider.Instance.SendLogoutMsg()));
            try
            {
                List<AlarmModel> before = vm.Alarms;
                vm.OnQuery(null);
                ServerFixture.Wait(() => vm.Alarms != before);
                // A refused query still assigns a new, empty list, and sets neither the
                // communication-failure nor the query-failure flag.
                Assert.NotSame(before, vm.Alarms);
                Assert.Empty(vm.Alarms);
                Assert.False(vm.ComFail || vm.QuerryFail);
            }
            finally
            {
                ConnectError error;
                Assert.True(ServerFixture.Login("admin", "admin123", out error));
            }
        }

        [Fact]
        public void FileQueryListsTheServersFilesAndDownloadWritesTheirBytes()
        {
            FileListViewModel vm = new FileListViewModel(TcpProvider.Instance);
            // Uses the second device and the wave type over the fixed range; the direct request
            // below is sent for the same device with type 1 for comparison.
            FanModel fan = vm.Fans[1];
            vm.SelectedFan = fan;
            vm.SelectedType = "故障录波";
            vm.OnUserDefine(range);
            var before = vm.Files;
            vm.OnQuery(null);
            ServerFixture.Wait(() => vm.Files != before);

            var server = Reply<HWNTP_GET_FAULTOSC_LIST_RESPONSE>(CldTcpProvider.Instance.SendGetFileListMsg(start, end, fan.Fanid, 1, TcpProvider.Instance.WindFieldID, 5001));
            Assert.NotEmpty(vm.Files);
            Assert.Equal(server.astRecord.Select(r => r.ulFileIdentifyCode), vm.Files.Select(f => f.FileID));
            Assert.All(vm.Files, f => Assert.True(f.FanID == fan.Fanid && f.FileType == "故障录波"));

            // 测试宿主目录旁没有协议目录(FanModel.SetPoints)：按设备的协议(实时数据带来)建立点表
            ServerFixture.Wait(() => fan.ProtocolVer != -1);
            stFanType type = new stFanType { FanType = fan.FanType, ProtocolVer = fan.ProtocolVer };
            // A table for this type is added only if none exists, and the finally block removes it
            // only when this test added it, so a table set up elsewhere is left intact.
            bool added = !FanModel.ParaListDic.ContainsKey(type);
            if (added)
            {
                FanModel.ParaListDic.Add(type, new HWChannel.ParaList(type));
            }
            FileListModel wave = vm.Files[0];
            try
            {
                // Deletes any earlier copy so the byte comparison checks a freshly written
                // download.
                File.Delete(wave.DataFileName);
                vm.SelectedFile = wave;
                vm.WaveAnalysisCmd.Execute(null);
                // FileName being set is taken as the sign that the download finished.
                ServerFixture.Wait(() => wave.FileName != null);
                var data = Reply<HWNTP_GET_FAULTOSC_DATA_RESPONSE>(CldTcpProvider.Instance.SendGetFileDataMsg(wave.FileID, TcpProvider.Instance.WindFieldID));
                // The written data file must hold exactly the wave bytes the server returns for
                // the same file id.
                Assert.Equal(data.aucWaveData, File.ReadAllBytes(wave.DataFileName));
            }
            finally
            {
                // 文件在程序目录(测试时为测试宿主目录)下，删掉
                File.Delete(wave.DataFileName);
                File.Delete(wave.ChnFileName);
                if (Directory.Exists(wave.FilePath))
                {
                    Directory.Delete(wave.FilePath, true);
                }
                if (added)
                {
                    FanModel.ParaListDic.Remove(type);
                }
            }
        }

        [Fact]
        public void DownloadRefusedByTheServerShowsTheFailure()
        {
            FileListViewModel vm = new FileListViewModel(TcpProvider.Instance);
            // 服务器上没有的文件
            vm.SelectedFile = new FileListModel { FanID = 1, FileID = 15 };
            vm.WaveAnalysisCmd.Execute(null);
            ServerFixture.Wait(() => vm.FileComFail);
            Assert.True(vm.FileComFail);
            Assert.Equal("文件下载失败", vm.FileFailReason);
        }
    }
}
