/*
 * View model for a window that shows one intelligent-diagnosis record, shared through a static
 * instance built on TcpProvider.Instance. Most members read IntllgntDgnssFile, so a record must be
 * assigned before they are used. GetEventLog, OnCommit and OnFaultLogload each send a request
 * through CldTcpProvider.Instance. Each then waits for the reply on a thread-pool thread through a
 * delegate's BeginInvoke and handles it in a completion callback, which looks up the stored
 * messages in ResponseList by message index. IsBusy is set when a request starts and is cleared by
 * those callbacks or by OpenFaultLogFile. Event-log replies become Alarms, from which
 * Displayalarms is rebuilt on every read.
 */
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.HWChannel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using WPF.DazzleUI2.Util;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// Property changes are raised through the base class's lambda-based NotifyPropertyChanged;
    /// most setters compare first and skip the event when the value is unchanged.
    /// </summary>
    class DiagnosisDetailsWindowViewModel : HWViewModelBase
    {
        private Model.IntllgntDgnssListModel intllgntDgnssFile;

        public Model.IntllgntDgnssListModel IntllgntDgnssFile
        {
            get
            {
                return intllgntDgnssFile;
            }
            // Expects a non-null record, because value.FanName is read directly. Only DeviceName
            // and DgnssTime raise change events here, through their own setters. IntllgntDgnssFile
            // and the wave flags below that read it are not re-notified.
            set
            {
                intllgntDgnssFile = value;
                DeviceName = value.FanName;
                DgnssTime = value.Datetime;
            }
        }
        /// <summary>
        /// Like the other public backing fields here, writing this field directly bypasses the
        /// setter and raises no change event.
        /// </summary>
        public String analysstr;
        public String AnalyseStr
        {
            get
            {
                return analysstr;
            }
            set
            {
                if (analysstr != value)
                {
                    analysstr = value;
                    NotifyPropertyChanged(() => AnalyseStr);
                }
            }
        }

        public String titlestr;
        public String TitleStr
        {
            get
            {
                return titlestr;
            }
            set
            {
                if (titlestr != value)
                {
                    titlestr = value;
                    NotifyPropertyChanged(() => TitleStr);
                }
            }
        }

        public String veracitystr;
        public String VeracityStr
        {
            get
            {
                return veracitystr;
            }
            set
            {
                if (veracitystr != value)
                {
                    veracitystr = value;
                    NotifyPropertyChanged(() => VeracityStr);
                }
            }
        }

        public String faultLogPath;
        public String FaultLogPath
        {
            get
            {
                return faultLogPath;
            }
            set
            {
                if (faultLogPath != value)
                {
                    faultLogPath = value;
                    NotifyPropertyChanged(() => FaultLogPath);
                }
            }
        }
        /// <summary>
        /// Has no backing field and builds a new collection on every read. Bindings pick up a new
        /// list only when the Alarms setter notifies this property.
        /// </summary>
        public ObservableCollection<AlarmModel> Displayalarms
        {
            get
            {
                ObservableCollection<AlarmModel> resultalarms = null;
                // When the main window's IsUpLevel2 is false, hidden alarms are dropped and the
                // rest are renumbered. Otherwise all alarms pass through with their existing
                // Index.
                if (!MainWindowViewModel.Instance.IsUpLevel2)
                {
                    // The Select index counts positions after the Where filter, so numbering has
                    // no gaps. For example, alarms with Displayable true, false, true become two
                    // entries with Index 1 and 2.
                    var q = Alarms.Where(alarm => alarm.Displayable)
                               .Select((alarm, index) => new AlarmModel
                               {
                                   AlarmType = alarm.AlarmType,
                                   Code = alarm.Code,
                                   Datetime = alarm.Datetime,
                                   Detail = alarm.Detail,
                                   Displayable = alarm.Displayable,
                                   DisplayLevel = alarm.DisplayLevel,
                                   Enddatetime = alarm.Enddatetime,
                                   FanName = alarm.FanName,
                                   Source = alarm.Source,
                                   SourceID = alarm.SourceID,
                                   Status = alarm.Status,
                                   Level = alarm.Level,
                                   Index = index + 1,
                                   FaultTimeFlag = alarm.FaultTimeFlag
                               }
                            );
                    resultalarms = new ObservableCollection<AlarmModel>(q);
                }
                else
                {
                    resultalarms = new ObservableCollection<AlarmModel>(Alarms);
                }
                // Copies the Index of the first alarm flagged at the fault time into
                // FaultTimeIndex. If none is flagged, the old value stays. Because this runs
                // inside the getter, each read that finds a flag raises a FaultTimeIndex change
                // event.
                foreach (AlarmModel alarm in resultalarms)
                {
                    if (alarm.FaultTimeFlag)
                    {
                        FaultTimeIndex = alarm.Index;
                        break;
                    }
                }

                return resultalarms;
            }
        }
        /// <summary>
        /// Starts at 0, and its setter notifies even when the value is unchanged.
        /// </summary>
        private int faultTimeIndex = 0;
        public int FaultTimeIndex
        {
            get { return faultTimeIndex; }
            set
            {
                faultTimeIndex = value;
                NotifyPropertyChanged(() => FaultTimeIndex);
            }
        }

        /// <summary>
        /// Starts empty so Displayalarms can be read before any query. The setter always notifies
        /// both Alarms and Displayalarms, which makes bindings rebuild the filtered view.
        /// </summary>
        private List<AlarmModel> alarms = new List<AlarmModel>();
        public List<AlarmModel> Alarms
        {
            get
            {
                return alarms;
            }
            set
            {
                alarms = value;
                NotifyPropertyChanged(() => Alarms);
                NotifyPropertyChanged(() => Displayalarms);
            }
        }

        public String queryTimeStr;
        public String QueryTimeStr
        {
            get
            {
                return queryTimeStr;
            }
            set
            {
                if (queryTimeStr != value)
                {
                    queryTimeStr = value;
                    NotifyPropertyChanged(() => QueryTimeStr);
                }
            }
        }
        /// <summary>
        /// Created when the type is initialized, using TcpProvider.Instance. The public constructor
        /// still allows separate instances.
        /// </summary>
        public static readonly DiagnosisDetailsWindowViewModel Instance = new DiagnosisDetailsWindowViewModel(TcpProvider.Instance);

        private Boolean ishandled;
        public Boolean IsHandled
        {
            get
            {
                return ishandled;
            }
            set
            {
                if (ishandled != value)
                {
                    ishandled = value;
                    NotifyPropertyChanged(() => IsHandled);
                }
            }
        }

        private Boolean untreated;
        public Boolean Untreated
        {
            get
            {
                return untreated;
            }
            set
            {
                if (untreated != value)
                {
                    untreated = value;
                    NotifyPropertyChanged(() => Untreated);
                }
            }
        }

        private Boolean feedback = false;
        public Boolean Feedback
        {
            get
            {
                return feedback;
            }
            set
            {
                if (feedback != value)
                {
                    feedback = value;
                    NotifyPropertyChanged(() => Feedback);
                }
            }
        }

        public String devicename;
        public String DeviceName
        {
            get
            {
                return devicename;
            }
            set
            {
                if (devicename != value)
                {
                    devicename = value;
                    NotifyPropertyChanged(() => DeviceName);
                }
            }
        }
        public String dgnsstime;
        public String DgnssTime
        {
            get
            {
                return dgnsstime;
            }
            set
            {
                if (dgnsstime != value)
                {
                    dgnsstime = value;
                    NotifyPropertyChanged(() => DgnssTime);
                }
            }
        }

        /// <summary>
        /// Each of these four flags tests one wave ID of the current record, with 0 meaning no
        /// wave. The IDs FaultWaveID1 to FaultWaveID3 are the same ones that OnFaultLogload
        /// requests for log numbers 1 to 3. They throw if no record is set.
        /// </summary>
        public bool IsGridFault
        {
            get {
                if (IntllgntDgnssFile.FaultWaveID1 == 0)
                    return false;
                else
                    return true;
            }
        }

        public bool IsRotorFault
        {
            get
            {
                if (IntllgntDgnssFile.FaultWaveID2 == 0)
                    return false;
                else
                    return true;
            }
        }

        public bool IsInftFault
        {
            get
            {
                if (IntllgntDgnssFile.FaultWaveID3 == 0)
                    return false;
                else
                    return true;
            }
        }

        public bool IsResultWave
        {
            get
            {
                if (IntllgntDgnssFile.ResultWaveID1 == 0)
                    return false;
                else
                    return true;
            }
        }

        Boolean isBusy = false;
        public Boolean IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    NotifyPropertyChanged(() => IsBusy);
                }
            }
        }

        private String feedbackstr = String.Empty;
        public String FeedbackStr
        {
            get
            {
                return feedbackstr;
            }
            set
            {
                if (feedbackstr != value)
                {
                    feedbackstr = value;
                    NotifyPropertyChanged(() => FeedbackStr);
                }
            }
        }

        /// <summary>
        /// Starts at -1 and is sent unchanged as the confirmation value in OnCommit.
        /// </summary>
        private short isResultRight = -1;
        public short IsResultRight
        {
            get
            {
                return isResultRight;
            }
            set
            {
                if (isResultRight != value)
                {
                    isResultRight = value;
                    NotifyPropertyChanged(() => IsResultRight);
                }
            }
        }

        /// <summary>
        /// Public field with no notification; while it is true, OnCommit returns without sending
        /// anything.
        /// </summary>
        public bool CommitLack = false;

        /// <summary>
        /// The provider is only handed to the base class; requests in this class go through the
        /// CldTcpProvider and TcpProvider singletons.
        /// </summary>
        public DiagnosisDetailsWindowViewModel(IFanProvider provider)
            : base(provider)
        {
        }
        /// <summary>
        /// Created on first read and then cached. Its command parameter is the fault-log number
        /// that OnFaultLogload parses.
        /// </summary>
        private ICommand faultlogCmd;
        public ICommand FaultLogCmd
        {
            get
            {
                if (faultlogCmd == null)
                {
                    faultlogCmd = new RelayCommand(OnFaultLogload);
                }
                return faultlogCmd;
            }
        }

        private ICommand commitCmd;
        public ICommand CommitCmd
        {
            get
            {
                if (commitCmd == null)
                {
                    commitCmd = new RelayCommand(OnCommit);
                }
                return commitCmd;
            }
        }

        /// <summary>
        /// Assigning through the property notifies Alarms and Displayalarms, so bound lists empty
        /// at once.
        /// </summary>
        public void CleanEventLog()
        {
            Alarms = new List<AlarmModel>();
        }

        /// <summary>
        /// Queries events for the record's fan in a window from 10 minutes before to 10 minutes
        /// after its fault time. For example, a fault at 12:00:00 gives 11:50:00 to 12:10:00. It
        /// needs IntllgntDgnssFile to be set.
        /// </summary>
        public void GetEventLog()
        {
           DateTime dtime = IntllgntDgnssFile.Faultdatetime;
           DateTime minTime = dtime.AddMinutes(-10);

           DateTime maxTime = dtime.AddMinutes(10);
           // Shows the same window in the view, with both ends formatted to the second and joined
           // by the fixed separator text.
           QueryTimeStr = minTime.ToString("yyyy-MM-dd HH:mm:ss") + " 到 " + maxTime.ToString("yyyy-MM-dd HH:mm:ss");

           var fanid = IntllgntDgnssFile.FanID;

           SByte evntype = -1;

           // Passes TcpProvider's wind field ID, plus 5000 and 0 as the last two arguments. The
           // returned value, cast to uint, is the key that QueryComplete uses to find the reply in
           // ResponseList.
           uint msgidx = (uint)CldTcpProvider.Instance.SendGetEventsMsg(
             minTime, maxTime, fanid, evntype,
             TcpProvider.Instance.WindFieldID, 5000, 0);

           // SearchRespInList runs on a thread-pool thread, so the caller does not block. msgidx
           // is passed both as the argument and as the async state that QueryComplete reads back.
           Func<uint, bool> beginwork = (idx) =>
           {
               return CldTcpProvider.Instance.SearchRespInList(idx);
           };
           beginwork.BeginInvoke(msgidx, QueryComplete, msgidx);

           IsBusy = true;
        }

        /// <summary>
        /// Runs on the worker thread. The original delegate is recovered from
        /// AsyncResult.AsyncDelegate so that EndInvoke can be called on it and return the wait
        /// result.
        /// </summary>
        private void QueryComplete(IAsyncResult itfAR)
        {
            Func<uint, bool> func = null;

            AsyncResult ar = (AsyncResult)itfAR;
            func = (Func<uint, bool>)ar.AsyncDelegate;
            bool result = func.EndInvoke(itfAR);
            // Reply handling is queued through UIHelper.BeginInvoke, and the lambda captures ar
            // and result.
            UIHelper.BeginInvoke(() =>
            {
                if (result)
                {
                    // Scans every message stored for this request. A notice of type 1 empties the
                    // list, clears IsBusy and returns early, which skips the scroll step below.
                    foreach (var baseData in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                    {
                        if (baseData is ST_HWNTP_NEW_NOTICE_MSG)
                        {
                            if ((baseData as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                            {
                                Alarms = new List<AlarmModel>();
                                IsBusy = false;
                                return;
                            }
                        }
                        else if (baseData is HWNTP_GET_EVENLOG_RESPONSE)
                        {
                            // If several event-log responses are stored, each one replaces Alarms,
                            // so the last one in the list is what remains.
                            var resp = baseData as HWNTP_GET_EVENLOG_RESPONSE;
                            // A response without records gives an empty list rather than keeping
                            // the old alarms.
                            if (resp.astRecord != null)
                            {
                                List<AlarmModel> alarms = new List<AlarmModel>();
                                // Rows are numbered from 1 in the order the records arrive.
                                int count = 1;
                                foreach (var u in resp.astRecord)
                                {
                                    AlarmModel alarm = new AlarmModel();
                                    FanModel fan = null;
                                    // The fan name is looked up by nConvFrom cast to a byte. A
                                    // missing dictionary or key gives the unknown-name text and
                                    // leaves fan null. A null fan then makes the ParaListDic
                                    // lookup below throw, which ends in the catch with the
                                    // fallback detail text.
                                    if ((TcpProvider.Instance.Fandic == null) || (!TcpProvider.Instance.Fandic.TryGetValue(((Byte)u.nConvFrom), out fan)))
                                    {
                                        alarm.FanName = "未知";
                                    }
                                    else
                                    {
                                        alarm.FanName = TcpProvider.Instance.Fandic[((Byte)u.nConvFrom)].Name;
                                    }
                                    alarm.Code = (ushort)u.nEventCode;
                                    // Only ucVisualState 0 marks a record as displayable. Any
                                    // other value hides it when Displayalarms filters.
                                    alarm.Displayable = (u.ucVisualState == 0 ? true : false);
                                    alarm.RepeatNum = u.nRepeatNum;
                                    // Event times are seconds added to this base DateTime, with no
                                    // time-zone conversion. For example, a value of 90 becomes
                                    // 00:01:30 on that day.
                                    DateTime times = new DateTime(1970, 1, 1);
                                    alarm.Datetime = (times + TimeSpan.FromSeconds(u.lEventTime)).ToString("yyyy-MM-dd HH:mm:ss");

                                    DateTime dtime = times + TimeSpan.FromSeconds(u.lEventTime);
                                    // Requires an exact match with the record's fault time, so an
                                    // event one second away is not flagged. This flag decides
                                    // FaultTimeIndex in Displayalarms.
                                    if (dtime == IntllgntDgnssFile.Faultdatetime)
                                    {
                                        alarm.FaultTimeFlag = true;
                                    }
                                    else
                                    {
                                        alarm.FaultTimeFlag = false;
                                    }

                                    // A zero or negative end time leaves Enddatetime unset.
                                    if (u.lEventEndTime > 0)
                                    {
                                        alarm.Enddatetime = (times + TimeSpan.FromSeconds(u.lEventEndTime)).ToString("yyyy-MM-dd HH:mm:ss");
                                    }
                                    // Event types 0, 1 and 2 map to fixed texts, and anything else
                                    // maps to the unknown text. AlarmDesc starts equal to
                                    // AlarmType and may be replaced below by the parameter list's
                                    // EventType.
                                    switch (u.ucEventType)
                                    {
                                        case (Byte)0:
                                            alarm.AlarmType = "故障";
                                            alarm.AlarmDesc = "故障";
                                            break;
                                        case (Byte)1:
                                            alarm.AlarmType = "告警";
                                            alarm.AlarmDesc = "告警";
                                            break;
                                        case (Byte)2:
                                            alarm.AlarmType = "事件";
                                            alarm.AlarmDesc = "事件";
                                            break;
                                        default:
                                            alarm.AlarmType = "未知";
                                            alarm.AlarmDesc = "未知";
                                            break;

                                    }
                                    // Status 0 gives an empty string, 1 and 2 give fixed texts,
                                    // and other values give the unknown text.
                                    switch (u.ucEventStatus)
                                    {
                                        case (Byte)0:
                                            alarm.Status = String.Empty;
                                            break;
                                        case (Byte)1:
                                            alarm.Status = "发生";
                                            break;
                                        case (Byte)2:
                                            alarm.Status = "消失";
                                            break;
                                        default:
                                            alarm.Status = "未知";
                                            break;
                                    }
                                    // Sources 1 to 3 map to fixed texts. The same cDevFrom value
                                    // is also the key into EventMap below.
                                    switch (u.cDevFrom)
                                    {
                                        case (SByte)1:
                                            alarm.Source = "网侧";
                                            break;
                                        case (SByte)2:
                                            alarm.Source = "机侧";
                                            break;
                                        case (SByte)3:
                                            alarm.Source = "外围接口";
                                            break;
                                        default:
                                            alarm.Source = "未知";
                                            break;
                                    }
                                    // The description is found in three steps: the parameter list
                                    // keyed by the fan's type and protocol version, then EventMap
                                    // keyed by cDevFrom, then the event map keyed by event code. A
                                    // miss at the first or last step gives the fallback detail
                                    // text, and so does any exception on the way, such as a null
                                    // fan.
                                    try
                                    {
                                        ParaList paralist = null;
                                        if (FanModel.ParaListDic.TryGetValue(
                                            new stFanType() { FanType = fan.FanType, ProtocolVer = fan.ProtocolVer },
                                            out paralist))
                                        {

                                            var eventMap = paralist.EventMap[((int)u.cDevFrom)];
                                            {
                                                EventDes evtdes = null;
                                                if (!eventMap.TryGetValue((int)u.nEventCode, out evtdes))
                                                {
                                                    alarm.Detail = "无法解析事件";
                                                }
                                                else
                                                {
                                                    alarm.Detail = evtdes.EventName;
                                                    // Only a non-empty EventType replaces the
                                                    // description taken from the event type byte.
                                                    if (!String.IsNullOrEmpty(evtdes.EventType))
                                                    {
                                                        alarm.AlarmDesc = evtdes.EventType;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            alarm.Detail = "无法解析事件";
                                        }
                                    }
                                    catch
                                    {
                                        alarm.Detail = "无法解析事件";
                                    }
                                    alarm.Index = count;
                                    alarms.Add(alarm);
                                    count++;
                                }
                                // Assigning once after the loop raises a single pair of change
                                // events for the whole list.
                                Alarms = alarms;
                            }
                            else
                            {
                                Alarms = new List<AlarmModel>();
                            }
                        }
                    }
                }
                else
                {
                    // A failed wait gives an empty list.
                    Alarms = new List<AlarmModel>();
                }

                // Calls SetScroll on the first open IDEventLogView window, if there is one.
                UIHelper.IfApplication(() =>
                {
                    foreach (var win in Application.Current.Windows)
                    {
                        if (win is IDEventLogView)
                        {
                            (win as IDEventLogView).SetScroll();
                            break;
                        }
                    }
                });

                // Reached on every path except the type-1 notice, which clears IsBusy itself.
                IsBusy = false;
            });
        }

        /// <summary>
        /// Sends the user's confirmation, IsResultRight with FeedbackStr, for the current record's
        /// file ID. Nothing is sent when no record is set or CommitLack is true.
        /// </summary>
        private void OnCommit(object obj)
        {
            if (IntllgntDgnssFile == null)
            {
                return;
            }
            if (CommitLack)
            {
                return;
            }
            uint msgidx = (uint)CldTcpProvider.Instance.SendSetDiagnosisUserConfirmMsg(
                IntllgntDgnssFile.WindFieldID,
                IsResultRight,
                IntllgntDgnssFile.FileID,
                FeedbackStr);

            Func<uint, bool> beginwork = (idx) =>
            {
                return CldTcpProvider.Instance.SearchRespInList(idx);
            };
            // Uses the same wait-and-callback pattern as GetEventLog, with msgidx as the async
            // state.
            beginwork.BeginInvoke(msgidx, CommitComplete, msgidx);

            IsBusy = true;
        }

        /// <summary>
        /// A failed wait or a type-1 notice shows a retry tip and stops. Any other outcome,
        /// including a reply list that holds no notice at all, marks the record handled.
        /// </summary>
        private void CommitComplete(IAsyncResult itfAR)
        {
            Func<uint, bool> func = null;

            AsyncResult ar = (AsyncResult)itfAR;
            func = (Func<uint, bool>)ar.AsyncDelegate;
            bool files = func.EndInvoke(itfAR);

            UIHelper.BeginInvoke(() =>
            {

                if (files)
                {
                    foreach (var baseData in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                    {
                        if (baseData is ST_HWNTP_NEW_NOTICE_MSG)
                        {
                            if ((baseData as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                            {
                                UIHelper.ShowTips("提交用户反馈失败，请重新提交！");
                                IsBusy = false;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    UIHelper.ShowTips("提交用户反馈失败，请重新提交");
                    IsBusy = false;
                    return;
                }

                // Updates the record locally with HandleFlag 1 and the handled state text, then
                // sets the three state flags that the view binds to.
                IntllgntDgnssFile.HandleFlag = 1;
                IntllgntDgnssFile.FileState = "已处理";
                IsHandled = true;
                Untreated = false;
                Feedback = false;
                IsBusy = false;
                // Makes command bindings check again whether they can run, now that the record's
                // state has changed.
                UIHelper.InvalidateRequerySuggested();

            });
        }

        /// <summary>
        /// Calls ToString on the command parameter, so the parameter must not be null. Text that is
        /// not a number parses to 0. The parsed value is stored as the record's DeviceID.
        /// </summary>
        private void OnFaultLogload(object obj)
        {
            if (IntllgntDgnssFile == null)
            {
                return;
            }
            int faultlog = 0;
            Int32.TryParse(obj.ToString(), out faultlog);
            IntllgntDgnssFile.DeviceID = faultlog;

            // When both the channel file and the data file are already in the FaultLog folder
            // under the record's FilePath, the viewer opens them without any download.
            String fulllogpath = IntllgntDgnssFile.FilePath + "\\FaultLog";
            if (Directory.Exists(fulllogpath))
            {
                if (Directory.EnumerateFiles(fulllogpath).Contains(IntllgntDgnssFile.ChnFileName) &&
                Directory.EnumerateFiles(fulllogpath).Contains(IntllgntDgnssFile.DataFileName))
                {

                    // Opens on a thread-pool thread, because OpenFaultLogFile polls for the viewer
                    // window with Thread.Sleep. SubmitComplete then clears IsBusy.
                    Action action = () => OpenFaultLogFile();
                    action.BeginInvoke(SubmitComplete, null);
                    IsBusy = true;
                    return;
                }
            }

            int  faultrecid = 0;
            // Log numbers 1, 2 and 3 select FaultWaveID1 to FaultWaveID3, and any other number
            // requests ID 0.
            switch (faultlog)
            {
                case 1:
                    faultrecid = IntllgntDgnssFile.FaultWaveID1;
                    break;
                case 2:
                    faultrecid = IntllgntDgnssFile.FaultWaveID2;
                    break;
                case 3:
                    faultrecid = IntllgntDgnssFile.FaultWaveID3;
                    break;
                default:
                    faultrecid = 0;
                    break;
            }
            // The async state carries the message index and the record's WaveRecord.
            // FaultLogloadComplete reads back only element 0.
            object[] obj1 = new object[2];
            var msgidx = (uint)CldTcpProvider.Instance.SendGetFileDataMsg(faultrecid, IntllgntDgnssFile.WindFieldID, 0);
            obj1[0] = msgidx;
            obj1[1] = IntllgntDgnssFile.WaveRecord;
            Func<uint, bool> beginwork = (idx) =>
            {
                return CldTcpProvider.Instance.SearchRespInList(idx);
            };
            beginwork.BeginInvoke(msgidx, FaultLogloadComplete, obj1);
            IsBusy = true;
        }

        /// <summary>
        /// Clears IsBusy on the application dispatcher after the local open has run.
        /// </summary>
        private void SubmitComplete(IAsyncResult itfAR)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsBusy = false;
            }));
        }

        /// <summary>
        /// Unlike the other callbacks, this one handles the reply on the worker thread without
        /// queuing, and it calls OpenFaultLogFile from that thread.
        /// </summary>
        private void FaultLogloadComplete(IAsyncResult itfAR)
        {
            AsyncResult ar = (AsyncResult)itfAR;
            Func<uint, bool> func = (Func<uint, bool>)ar.AsyncDelegate;
            bool result = func.EndInvoke(itfAR);
            if (result)
            {
                // Element 0 of the async state array is the message index stored in
                // OnFaultLogload.
                foreach (var baseData in CldTcpProvider.Instance.ResponseList[(uint)(ar.AsyncState as object[])[0]].ResponseList)
                {
                    if (baseData is ST_HWNTP_NEW_NOTICE_MSG)
                    {
                        if ((baseData as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                        {
                            IsBusy = false;
                            return;
                        }
                    }
                    else if (baseData is HWNTP_GET_FAULTOSC_DATA_RESPONSE)
                    {
                        HWNTP_GET_FAULTOSC_DATA_RESPONSE rtc = baseData as HWNTP_GET_FAULTOSC_DATA_RESPONSE;
                        // A nonzero record result stops without saving.
                        if (rtc.nRecordResult != 0)
                        {
                            IsBusy = false;
                            return;
                        }
                        // Wraps the wave bytes together with the record and calls SaveFault with
                        // 1. A non-empty returned string leads to opening the viewer, while an
                        // empty or null one stops.
                        string str = new IntllgntDgnssDataModel()
                        {
                            WindFieldCode = rtc.nWindFieldID,
                            ResultCode = rtc.nRecordResult,
                            IntllDgnssListItem = IntllgntDgnssFile,
                            DgnssResultData = rtc.aucWaveData
                        }.SaveFault(1);
                        if (!string.IsNullOrEmpty(str))
                        {
                            OpenFaultLogFile();
                        }
                        else
                        {
                            IsBusy = false;
                            return;
                        }
                    }
                }
            }
            else
            {
                IsBusy = false;
                return;
            }
        }

        /// <summary>
        /// Ends the first running process with the viewer's name, starts the viewer found under the
        /// application's startup folder with the fan and user details as arguments, waits for its
        /// window, and sends it the channel file name.
        /// </summary>
        private void OpenFaultLogFile()
        {
            //关闭 录波器软件
            Process[] processes = Process.GetProcesses();
            // Stops after the first match, so only one running copy is killed.
            foreach (Process p in processes)
            {
                if ("hopeInsight" == p.ProcessName)
                {
                    p.Kill();
                    break;
                }
            }

            string path = string.Format("{0}\\hopeInsight\\hopeInsight.exe", System.Windows.Forms.Application.StartupPath);
            ProcessStartInfo info = new ProcessStartInfo(path);

            StringBuilder args = new StringBuilder();
            var fan = IntllgntDgnssFile.FanModel;
            // The arguments are joined with commas in this order: fan type, protocol version, wind
            // field ID, fan id, fan name, user role. The record's FanModel must be set.
            args.AppendFormat("{0},{1},{2},{3},{4},{5}", fan.FanType, fan.ProtocolVer,
                TcpProvider.Instance.WindFieldID, fan.Fanid, fan.Name, CldTcpProvider.Instance.UserRole);
            info.Arguments = args.ToString();
            try
            {
                // Failures from here on are caught below, and IsBusy is still cleared.
                Process process = Process.Start(info);

                // Waits until the viewer has created its main window or has exited, because the
                // file name is sent to that window handle.
                while (!process.HasExited && process.MainWindowHandle == IntPtr.Zero)
                {
                    // Polls every 100 ms. If the viewer neither exits nor shows a window, this
                    // loop keeps waiting.
                    Thread.Sleep(100);
                }

                uint cmdc = 1;
                string chnfilename = IntllgntDgnssFile.DataFileName.Substring(0, IntllgntDgnssFile.DataFileName.Length - 3);
                int hmmlen = IntllgntDgnssFile.DataFileName.Length;
                // Replaces the last three characters of DataFileName with "chn", so "rec01.dat"
                // becomes "rec01.chn". A name shorter than three characters makes Substring throw,
                // and the catch below handles it.
                string cmdPara = IntllgntDgnssFile.DataFileName.Substring(0, IntllgntDgnssFile.DataFileName.Length - 3) + "chn";

                if (!process.HasExited)
                {
                    // Sends only while the viewer is still running, using command code 1.
                    WindowBehaviorHelper.SendMessage(process.MainWindowHandle, cmdPara, cmdc);
                }

                // Goes through the dispatcher because both callers run this method off the UI
                // thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => { IsBusy = false; }));
            }
            catch (Exception ex)
            {
                // Logs the message at fatal level and the stack trace at debug level, then still
                // clears IsBusy.
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                Application.Current.Dispatcher.BeginInvoke(new Action(() => { IsBusy = false; }));
            }
        }
    }
}
