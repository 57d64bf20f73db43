/*
 * Exercises the intelligent-diagnosis page model end to end. It queries a past ten-minute window
 * and compares the list with the server's own reply. It then opens details for an unhandled
 * diagnosis, loads its event log and commits feedback. Query is the shared helper: it clears the
 * busy flag, runs the query command and waits until the view model replaces its Files list. The
 * test calls it a second time to see the handled state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Tests
{
    /// <summary>
    /// 智能诊断页对替身服务器的查询、诊断详情和用户反馈
    /// </summary>
    [Collection("Server")]
    public class DiagnosisTests
    {
        private static void Query(IntelligentDiagnosisViewModel vm)
        {
            // Completion is detected by reference: the view model is expected to assign a new
            // Files list, so the wait compares against the old instance rather than its contents.
            var before = vm.Files;
            // 没有WPF应用程序时应答在应答线程上处理，可能早于OnQuery发送后的置忙，忙标志就不再清除
            vm.IsBusy = false;
            vm.QuerryCmd.Execute(null);
            ServerFixture.Wait(() => vm.Files != before);
        }

        [Fact]
        public void QueryListsDiagnosesDetailsLoadAndFeedbackMarksHandled()
        {
            ConnectError error;
            Assert.True(ServerFixture.Login("admin", "admin123", out error));
            // 已过去的10分钟：诊断在故障开始60秒后保存，两次查询之间服务器的诊断不变
            DateTime end = DateTime.Now.AddMinutes(-2);
            // Truncates to whole minutes, e.g. 14:37:52 becomes 14:37, matching the minute
            // precision of the range text given to OnUserDefine.
            end = end.Date.AddHours(end.Hour).AddMinutes(end.Minute);
            DateTime start = end.AddMinutes(-10);
            IntelligentDiagnosisViewModel vm = new IntelligentDiagnosisViewModel(TcpProvider.Instance);
            // 界面绑定设备和类型列表时选中"所有"
            List<FanModel> fans = vm.Fans;
            List<string> types = vm.IntllDgnssType;
            vm.OnUserDefine(start.ToString("yyyy-MM-dd HH:mm") + " 到 " + end.ToString("yyyy-MM-dd HH:mm"));
            Query(vm);

            // Sends the same range directly with -1 for device and type, and the view model's
            // list, built with the "all" selections, must match this reply; the reply is asserted
            // to have arrived before ResponseList is indexed.
            uint idx = (uint)CldTcpProvider.Instance.SendGetDiagnosisListMsg(start, end, -1, -1, TcpProvider.Instance.WindFieldID);
            Assert.True(CldTcpProvider.Instance.SearchRespInList(idx));
            var server = CldTcpProvider.Instance.ResponseList[idx].ResponseList.OfType<HWNTP_GET_DIAGNOSIS_LIST_RESPONSE>().Single();
            Assert.NotEmpty(vm.Files);
            Assert.Equal(server.astRecord.Select(r => r.lIdentifyCode), vm.Files.Select(f => f.FileID));
            // Each file's abstract must equal the resume text of its ResultID1 entry in
            // DiagnosisTable.
            Assert.All(vm.Files, f => Assert.Equal(vm.DiagnosisTable[f.ResultID1].resume, f.DgnssAbstract));

            // Picks a diagnosis with HandleFlag 0 so the feedback can later turn it into a handled
            // one; First throws if the server returns none.
            IntllgntDgnssListModel file = vm.Files.First(f => f.HandleFlag == 0);
            vm.SelectedFile = file;
            vm.DiagnosisCmd.Execute(null);
            DiagnosisDetailsWindowViewModel details = DiagnosisDetailsWindowViewModel.Instance;
            // Waits until the singleton details model shows this file and the file is marked
            // checked (CheckFlag 1), which the list shows as viewed.
            ServerFixture.Wait(() => details.IntllgntDgnssFile != null && details.IntllgntDgnssFile.FileID == file.FileID && file.CheckFlag == 1);
            Assert.Equal(file.DgnssAbstract, details.TitleStr);
            Assert.Equal("        " + vm.DiagnosisTable[file.ResultID1].detail, details.AnalyseStr);
            Assert.Equal(file.FanName, details.DeviceName);
            Assert.Equal("已查看", file.FileState);
            Assert.False(details.IsHandled);
            // 事件日志：故障前后10分钟的事件，故障时刻的事件被标出
            details.GetEventLog();
            ServerFixture.Wait(() => details.Alarms.Count > 0);
            // FaultTimeIndex must point at the displayed alarm flagged as occurring at the fault
            // time.
            Assert.Equal(details.Displayalarms.First(a => a.FaultTimeFlag).Index, details.FaultTimeIndex);

            details.IsResultRight = 1;
            details.FeedbackStr = "诊断准确";
            details.CommitCmd.Execute(null);
            ServerFixture.Wait(() => details.IsHandled);
            Assert.True(details.IsHandled);
            Query(vm);
            Assert.Equal("已处理", vm.Files.Single(f => f.FileID == file.FileID).FileState);
            Directory.Delete(file.FilePath, true);
        }
    }
}
