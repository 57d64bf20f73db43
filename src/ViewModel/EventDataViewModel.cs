/*
 * Runs the event-record query screen: it sends event-log queries to a server, turns the returned
 * records into AlarmModel rows, and saves those rows to, or loads them from, an encrypted .log
 * file. Each request yields a message index; a delegate waiting on SearchRespInList runs on a
 * worker thread, and its completion callback parses the responses through the UI dispatcher.
 * OnRecent and OnUserDefine set DateTimeStr, which OnQuery turns into the query window. Assigning
 * Alarms refreshes Displayalarms, which updates EventNum and the save button's state. For a
 * selected fault record, DiagnosisShow fetches diagnosis data and opens a modal details window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Xml.Linq;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Views;
using Zaltetec.Monitoring.View.Model;
using Microsoft.Win32;
using Zaltetec.Monitoring.Client;
using System.Collections.ObjectModel;
using System.IO;
using Zaltetec.Monitoring.View.Util;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 设备事件查询 ViewModel
    /// </summary>
    public class EventDataViewModel : HWViewModelBase
    {
        /// <summary>
        /// Numeric event type sent with OnQuery. SelectedType keeps it in step with the chosen
        /// text; -1 stands for the 所有 entry and for any unrecognized text.
        /// </summary>
        private sbyte selectedTypeId = -1;
        /// <summary>
        /// Bounds of the last query window. OnQuery derives them from DateTimeStr,
        /// QueryFirstTimeComplete sets them from the returned records, and SaveEvents writes them
        /// into the saved file's 时间段 attribute.
        /// </summary>
        private DateTime startDateTime;
        private DateTime endDateTime;
        private FanModel selectedFan;
        private string selectedType;
        private ICommand querryCmd;
        private ICommand recentCmd;
        private ICommand newestCountCmd;
        private ICommand userDefineCmd;
        private ICommand savetocsvCmd;
        private ICommand loadEventCmd;
        private ICommand diagnosisCmd;
        private ICommand jumpToWaveCmd;
        private ICommand downloadMaintainCmd;
        //设备和日期二行
        private string queryDevice = null;
        /// <summary>
        /// These descriptor strings are display text for the rows now shown. Every query path fills
        /// them, and so does LoadEvents from the file header; none of them is sent to the server.
        /// </summary>
        private string queryTime = null;
        private string queryEvents = null;
        /// <summary>
        /// Name of the loaded file, without its folder. It is non-empty only after LoadEvents
        /// succeeds and OnQuery clears it, which is what IsSaveBtnEnable checks.
        /// </summary>
        private string loadFileName;
        private bool querryFail;
        private AlarmModel selectedEvent;
        private IntllgntDgnssListModel diagnosisfile;
        private string ql;

        public EventDataViewModel(IFanProvider provider)
            : base(provider)
        {
            // The constructor starts with the one-day range, so a query made before any range
            // choice covers the last 24 hours.
            DateTimeStr = "一天内";
        }

        /// <summary>
        /// Full record list from the last query or load, including records that are not
        /// displayable; Displayalarms derives the shown rows from it.
        /// </summary>
        private List<AlarmModel> alarms = new List<AlarmModel>();
        private bool isBusy = false;
        private bool comFail = true;
        private bool canquerry = true;
        /// <summary>
        /// Count of rows last produced by Displayalarms, kept as a field because IsSaveBtnEnable
        /// reads it directly.
        /// </summary>
        private int eventNum = 0;
        /// <summary>
        /// 停止执行查询轮切命令
        /// </summary>
        public bool StopCommand = false;

        /// <summary>
        /// 取消用户自定义
        /// </summary>
        public bool CancelUserDefine = false;

        /// <summary>
        /// 与服务器通信是否失败
        /// </summary>
        public bool ComFail
        {
            get
            {
                return comFail;
            }
            set
            {
                // Notifies only on a real change, so repeated assignments by the query paths stay
                // silent.
                if (comFail != value)
                {
                    comFail = value;
                    NotifyPropertyChanged(() => ComFail);
                }
            }
        }

        /// <summary>
        /// Set when the server's event-log response reports HWNET_QUERY_FAIL or
        /// HWNET_QUERY_CLOUD_FAIL; cleared before each OnQuery and on a communication failure.
        /// </summary>
        public bool QuerryFail
        {
            get
            {
                return querryFail;
            }
            set
            {
                if (querryFail != value)
                {
                    querryFail = value;
                    NotifyPropertyChanged(() => QuerryFail);
                }
            }
        }

        /// <summary>
        /// 所选设别名称
        /// </summary>
        public string QueryDevice
        {
            get { return queryDevice; }
            set
            {
                queryDevice = value;
                NotifyPropertyChanged(() => QueryDevice);
            }
        }

        /// <summary>
        /// 查询时间
        /// </summary>
        public string QueryTime
        {
            get { return queryTime; }
            set
            {
                queryTime = value;
                NotifyPropertyChanged(() => QueryTime);
            }
        }

        /// <summary>
        /// 查询事件类别
        /// </summary>
        public string QueryEvents
        {
            get { return queryEvents; }
            set
            {
                queryEvents = value;
                NotifyPropertyChanged(() => QueryEvents);
            }
        }


        /// <summary>
        /// 时间选项卡选项
        /// </summary>
        public string DateTimeStr
        {
            // Holds either one of the fixed range texts or a custom "start 到 end" string; OnQuery
            // decides the query window by matching it.
            get { return ql; }
            set { ql = value; }
        }


        /// <summary>
        /// 菜单内的事件对象
        /// </summary>
        public AlarmModel SelectedEvent
        {
            get
            {
                return selectedEvent;
            }
            set
            {
                // Set from the view's selected row; DiagnosisShow reads its type, fan id and fault
                // time.
                selectedEvent = value;
                NotifyPropertyChanged(() => SelectedEvent);
            }
        }

        /// <summary>
        /// 事件数量
        /// </summary>
        public int EventNum
        {
            get
            {
                return eventNum;
            }
            set
            {
                if (eventNum != value)
                {
                    eventNum = value;
                    NotifyPropertyChanged(() => EventNum);
                    NotifyPropertyChanged(() => IsSaveBtnEnable);
                }
            }
        }

        /// <summary>
        /// Raised by QueryComplete when more than 5000 records arrive, and by
        /// QueryFirstTimeComplete when the server answers HWNET_QUERY_CONTINUE; SaveEvents records
        /// it in the file's 查询状态 attribute.
        /// </summary>
        private bool is2000 = false;
        /// <summary>
        /// 查询的事件记录是否不完整
        /// </summary>
        public bool Is2000
        {
            get
            {
                return is2000;
            }
            set
            {
                if (is2000 != value)
                {
                    is2000 = value;
                    NotifyPropertyChanged(() => Is2000);
                }
            }
        }

        /// <summary>
        /// 显示的列表
        /// </summary>
        public ObservableCollection<AlarmModel> Displayalarms
        {
            get
            {
                ObservableCollection<AlarmModel> temp = null;
                // Unless IsUpLevel2 is set on the main window, hidden records are dropped and the
                // rest are renumbered from 1 on fresh copies, so the originals in Alarms keep
                // their own indexes. Example: three records whose second is not displayable give
                // two rows with Index 1 and 2. Properties not listed in the initializer, such as
                // AlarmDesc and RepeatNum, are not copied.
                if (!MainWindowViewModel.Instance.IsUpLevel2)
                {
                    IEnumerable<AlarmModel> des = Alarms.Where(alarm => alarm.Displayable).Select((alarm, index) => new AlarmModel()
                    {
                        AlarmType = alarm.AlarmType,
                        Code = alarm.Code,
                        Datetime = alarm.Datetime,
                        Detail = alarm.Detail,
                        Displayable = alarm.Displayable,
                        DisplayLevel = alarm.DisplayLevel,
                        Enddatetime = alarm.Enddatetime,
                        Faulttime = alarm.Faulttime,
                        FanName = alarm.FanName,
                        Source = alarm.Source,
                        SourceID = alarm.SourceID,
                        FanID = alarm.FanID,
                        Status = alarm.Status,
                        Level = alarm.Level,
                        Index = index + 1
                    });

                    temp = new ObservableCollection<AlarmModel>(des);
                }
                else
                {
                    // With IsUpLevel2 every record is shown as it is, hidden ones included, with
                    // the indexes assigned when the list was built.
                    temp = new ObservableCollection<AlarmModel>(Alarms);
                }

                // Each read rebuilds the collection and updates EventNum, which in turn refreshes
                // the save button's enabled state.
                EventNum = temp.Count;
                return temp;
            }
        }

        /// <summary>
        /// 事件记录
        /// </summary>
        public List<AlarmModel> Alarms
        {
            get
            {
                return alarms;
            }
            set
            {
                // Only replacing the list raises a change for Displayalarms; editing the list in
                // place, as OnQuery's Clear does, refreshes nothing on screen.
                alarms = value;
                NotifyPropertyChanged(() => Displayalarms);
            }
        }

        /// <summary>
        /// 查询事件类型
        /// </summary>
        public List<string> AlarmType
        {
            get
            {
                // The list is built anew on every read, and each read resets SelectedType to 所有,
                // so rebinding the list also resets the type filter.
                List<string> returnList = new List<string>() { "所有", "故障", "告警", "事件" };
                SelectedType = returnList[0];
                return returnList;
            }
        }

        /// <summary>
        /// 选中的要查询的事件类型
        /// </summary>
        public string SelectedType
        {
            get { return selectedType; }
            set
            {
                if (selectedType != value)
                {
                    canquerry = true;
                    selectedType = value;
                    // Maps the combo text to the id sent with the query. Example: 告警 gives 1, and
                    // any text outside the four entries falls back to -1, the same as 所有.
                    switch (selectedType)
                    {
                        case "所有":
                            selectedTypeId = -1;
                            break;
                        case "故障":
                            selectedTypeId = 0;
                            break;
                        case "告警":
                            selectedTypeId = 1;
                            break;
                        case "事件":
                            selectedTypeId = 2;
                            break;
                        default:
                            selectedTypeId = -1;
                            break;
                    }
                    NotifyPropertyChanged(() => SelectedType);
                }
            }
        }

        /// <summary>
        /// 风机列表
        /// </summary>
        public List<FanModel> Fans
        {
            get
            {
                List<FanModel> fans = new List<FanModel>();
                #region 加所有 行
                // A synthetic first row with Fanid 0 stands for every fan; OnQuery sends -1
                // instead of 0 when it is selected.
                fans.Add(new FanModel() { Fanid = 0, Name = "所有" });
                #endregion
                for (int i = 0; i < TcpProvider.Instance.Fans.Count; i++)
                {
                    fans.Add(TcpProvider.Instance.Fans[i]);
                }

                if (fans != null)
                {
                    // Every read selects that synthetic row again, so rebinding the fan list
                    // resets the device filter.
                    SelectedFan = fans[0];
                }
                return fans;
            }
        }

        /// <summary>
        /// 选中的风机
        /// </summary>
        public FanModel SelectedFan
        {
            get
            {
                return selectedFan;
            }
            set
            {
                selectedFan = value;
                canquerry = true;
                NotifyPropertyChanged(() => SelectedFan);
            }
        }

        /// <summary>
        /// 忙碌指示
        /// </summary>
		public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // Mirrors the flag onto the main window's busy indicator. CanQuery reads this
                // property, so only paths that set IsBusy itself disable the query command; save,
                // load and QueryFromWave set only the main window's flag.
                MainWindowViewModel.Instance.IsBusy = value;
                isBusy = value;
                NotifyPropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// 加载的数据文件名
        /// </summary>
        public string LoadFileName
        {
            get { return loadFileName; }
            set
            {
                loadFileName = value;
                NotifyPropertyChanged(() => LoadFileName);
                NotifyPropertyChanged(() => IsSaveBtnEnable);
            }
        }

        /// <summary>
        /// 保存按钮可用
        /// </summary>
        public bool IsSaveBtnEnable
        {
            get
            {
                // Saving is offered only for query results. After LoadEvents the file name is set,
                // and saving stays off until OnQuery clears it. Example: 12 rows and no loaded
                // file give true; the same rows loaded from a file give false.
                if (string.IsNullOrEmpty(LoadFileName) && eventNum > 0)
                {
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// 智能诊断命令
        /// </summary>
        public ICommand DiagnosisCmd
        {
            get
            {
                // Created on first read and reused afterwards; the other command properties follow
                // the same pattern.
                if (diagnosisCmd == null)
                {
                    diagnosisCmd = new RelayCommand(OnDiagnosis);
                }
                return diagnosisCmd;
            }
        }
        /// <summary>
        /// 跳转到波形命令
        /// </summary>
        public ICommand JumpToWaveCmd
        {
            get
            {
                if (jumpToWaveCmd == null)
                {
                    jumpToWaveCmd = new RelayCommand(OnJumpToWave);
                }
                return jumpToWaveCmd;
            }
        }
        /// <summary>
        /// 下载档案文件命令
        /// </summary>
        public ICommand DownloadMaintainCmd
        {
            get
            {
                if (downloadMaintainCmd == null)
                {
                    downloadMaintainCmd = new RelayCommand(OnDownloadMaintain);
                }
                return downloadMaintainCmd;
            }
        }
        /// <summary>
        /// 查询命令
        /// </summary>
        public ICommand QuerryCmd
        {
            get
            {
                if (querryCmd == null)
                {
                    // This is the only command with a can-execute check. It is disabled while
                    // IsBusy is true, and the completion callbacks call InvalidateRequerySuggested
                    // so the button re-enables once IsBusy drops.
                    querryCmd = new RelayCommand(OnQuery, CanQuery);
                }
                return querryCmd;
            }
        }

        /// <summary>
        /// 最近记录命令
        /// </summary>
        public ICommand RecentCmd
        {
            get
            {
                if (recentCmd == null)
                {
                    recentCmd = new RelayCommand(OnRecent);
                }
                return recentCmd;
            }
        }

        /// <summary>
        /// 用户自定义命令
        /// </summary>
        public ICommand UserDefineCmd
        {
            get
            {
                if (userDefineCmd == null)
                {
                    userDefineCmd = new RelayCommand(OnUserDefine);
                }
                return userDefineCmd;
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveToCsvCmd
        {
            get
            {
                if (savetocsvCmd == null)
                {
                    savetocsvCmd = new RelayCommand(OnSaveToCsv);
                }
                return savetocsvCmd;
            }
        }

        /// <summary>
        /// 装载命令
        /// </summary>
        public ICommand LoadEventCmd
        {
            get
            {
                if (loadEventCmd == null)
                {
                    loadEventCmd = new RelayCommand(OnLoadEvent);
                }
                return loadEventCmd;
            }
        }

        /// <summary>
        /// 保存事件信息，保存为加密文件
        /// </summary>
        /// <param name="obj"></param>
        private void OnSaveToCsv(object obj)
        {
            try
            {
                string datetimestr;
                SaveFileDialog savefiledlg = new SaveFileDialog();
                savefiledlg.Title = "保存";
                savefiledlg.Filter = "*.log|*.log";
                // The default name is EventLog_ followed by the year, month and day, an
                // underscore, then the hour, minute and second, with each part from month to
                // second padded to two digits. Example: a save at 9:05:07 ends the name with
                // _090507.log.
                datetimestr = "EventLog_";
                datetimestr += DateTime.Now.Year.ToString();
                if (DateTime.Now.Month < 10)
                {
                    datetimestr += "0";
                }
                datetimestr += DateTime.Now.Month.ToString();
                if (DateTime.Now.Day < 10)
                {
                    datetimestr += "0";
                }
                datetimestr += DateTime.Now.Day.ToString();
                datetimestr += "_";
                if (DateTime.Now.Hour < 10)
                {
                    datetimestr += "0";
                }
                datetimestr += DateTime.Now.Hour.ToString();
                if (DateTime.Now.Minute < 10)
                {
                    datetimestr += "0";
                }
                datetimestr += DateTime.Now.Minute.ToString();
                if (DateTime.Now.Second < 10)
                {
                    datetimestr += "0";
                }
                datetimestr += DateTime.Now.Second.ToString();
                datetimestr += ".log";
                savefiledlg.FileName = datetimestr;
                savefiledlg.RestoreDirectory = true;
                savefiledlg.AddExtension = true;
                // A cancelled dialog leaves everything unchanged.
                if (savefiledlg.ShowDialog() != true)
                {
                    return;
                }

                // SaveEvents runs on a worker thread through the delegate's BeginInvoke. The
                // chosen path travels as the async state, so SaveEventsComplete can show it in the
                // success message.
                Func<bool> saveevents = () => SaveEvents(savefiledlg.FileName);
                saveevents.BeginInvoke(SaveEventsComplete, savefiledlg.FileName);
                // Sets only the main window's busy indicator; SaveEventsComplete clears it
                // whatever the outcome.
                MainWindowViewModel.Instance.IsBusy = true;
            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "保存记录失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// 把显示的事件记录保存为加密文件
        /// </summary>
        public bool SaveEvents(string filename)
        {
            // Writes the whole Alarms list, hidden records included, not just the displayed rows.
            // The header attributes describe the query conditions, taken from SelectedFan,
            // SelectedType, the stored window and the Is2000 flag.
            try
            {
                //创建 XDocument 的新实例
                XDocument doc = new XDocument(
                     new XElement("params",
                        new XAttribute("选择设备", SelectedFan.Name == "所有" ? "所有设备" : SelectedFan.Name),
                        new XAttribute("事件类别", SelectedType == "所有" ? "所有事件" : SelectedType),
                        new XAttribute("时间段", startDateTime.ToString("yyyy-MM-dd HH:mm:ss") + " 到 " + endDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                        new XAttribute("记录数", Alarms.Count),
                        new XAttribute("查询状态", Is2000 == true ? "记录不完整，请缩小查询时段！" : "正常")
                         )
                       );
                #region 写报告的正文
                // 设备地址 is a number derived from the source text: 网侧 gives 1, 机侧 gives 2, 外围接口
                // gives 3, and anything else gives -1. LoadEvents does not read it back.
                string source_num = string.Empty;
                foreach (AlarmModel alarm in Alarms)
                {
                    switch (alarm.Source)
                    {
                        case "网侧":
                            source_num = "1";
                            break;
                        case "机侧":
                            source_num = "2";
                            break;
                        case "外围接口":
                            source_num = "3";
                            break;
                        default:
                            source_num = "-1";
                            break;
                    }
                    // Start and end times fall back to empty text when null, because an XAttribute
                    // cannot hold a null value. Enddatetime is null for records the server sent
                    // without an end time. Any other null value makes the constructor throw, which
                    // ends in a false result.
                    XElement ele = new XElement("事件",
                        new XAttribute("序号", alarm.Index),
                        new XAttribute("设备名称", alarm.FanName),
                        new XAttribute("类别", alarm.AlarmDesc),
                        new XAttribute("事件名称", alarm.Detail),
                        new XAttribute("开始时间", alarm.Datetime == null ? "" : alarm.Datetime),
                        new XAttribute("结束时间", alarm.Enddatetime == null ? "" : alarm.Enddatetime),
                        new XAttribute("事件代码", alarm.Code),
                        new XAttribute("设备地址", source_num),
                        new XAttribute("来源", alarm.Source),
                        new XAttribute("是否可见", alarm.Displayable)
                    );
                    doc.Element("params").Add(ele);
                }
                #endregion

                // The XML is built in memory, encrypted with EncryptOldCfg and written in one
                // call, so the file on disk only holds the encrypted form. LoadEvents reverses
                // this with DecryptOldCfgFile.
                MemoryStream stream = new MemoryStream();
                doc.Save(stream);
                byte[] bf;
                bf = EncryptUtil.EncryptOldCfg(stream.ToArray());
                File.WriteAllBytes(filename, bf);
                stream.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false; SaveEventsComplete turns that into
                // the failure message.
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 保存事件信息完成
        /// </summary>
        /// <param name="itfAR"></param>
        private void SaveEventsComplete(IAsyncResult itfAR)
        {
            System.Runtime.Remoting.Messaging.AsyncResult ar;
            Func<bool> f;
            // EndInvoke has to be called on the same delegate that was started, so the delegate is
            // recovered from the remoting AsyncResult. The call also returns the result of
            // SaveEvents.
            ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            f = (Func<bool>)ar.AsyncDelegate;
            bool result = f.EndInvoke(itfAR);
            // This callback runs on the worker thread, so the message box and the busy flag are
            // handled on the application's dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result)
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, string.Format("保存成功，路径为：{0}", ar.AsyncState.ToString()), "提示",
                                                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "保存记录失败！", "提示",
                                                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                MainWindowViewModel.Instance.IsBusy = false;
            }));
        }
        /// <summary>
        /// 装载事件命令
        /// </summary>
        /// <param name="obj"></param>
        private void OnLoadEvent(object obj)
        {
            try
            {
                OpenFileDialog openfiledlg = new OpenFileDialog();
                openfiledlg.Title = "打开";
                openfiledlg.Filter = "*.log|*.log";
                openfiledlg.AddExtension = true;
                if (openfiledlg.ShowDialog() != true)
                {
                    return;
                }

                //异步装载文件
                Func<bool> loadevents = () => LoadEvents(openfiledlg.FileName);
                // No async state is passed here, unlike when saving, so the success message does
                // not name the file.
                loadevents.BeginInvoke(LoadEventsComplete, null);
                MainWindowViewModel.Instance.IsBusy = true;
            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "装载事件记录失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// 装载加密的事件记录文件
        /// </summary>
        public bool LoadEvents(string file)
        {
            #region 读取文件
            try
            {
                byte[] bf;
                // Reverses SaveEvents: decrypts the file, then reads the params header and one 事件
                // element per record. A missing attribute makes .Value throw, and the catch turns
                // that into false.
                bf = EncryptUtil.DecryptOldCfgFile(file);

                MemoryStream stream = new MemoryStream(bf);
                XDocument doc = XDocument.Load(stream);
                // These three descriptors are overwritten before the records are checked, so a
                // file that fails later still changes them. Alarms and LoadFileName change only
                // after every record parses.
                QueryDevice = doc.Element("params").Attribute("选择设备").Value;
                QueryEvents = doc.Element("params").Attribute("事件类别").Value;
                QueryTime = doc.Element("params").Attribute("时间段").Value;
                int num;
                // The stored count must be an integer or the load fails; it is not compared with
                // the number of 事件 elements.
                if (!int.TryParse(doc.Element("params").Attribute("记录数").Value, out num))
                {
                    return false;
                }
                if (doc.Element("params").Attribute("查询状态").Value == "记录不完整，请缩小查询时段！")
                {
                }
                List<AlarmModel> tempalarms = new List<AlarmModel>();
                var subtree = from ele in doc.Descendants("params").Descendants("事件") select ele;
                foreach (var item in subtree)
                {
                    AlarmModel alarm = new AlarmModel();
                    int index;
                    if (!int.TryParse(item.Attribute("序号").Value, out index))
                    {
                        return false;
                    }
                    alarm.Index = index;
                    alarm.FanName = item.Attribute("设备名称").Value;
                    alarm.AlarmDesc = item.Attribute("类别").Value;
                    // The saved 类别 text may be a detailed type from the event map rather than the
                    // bare type, so the type is recovered by substring: a 类别 containing 告警 yields
                    // 告警. Text containing none of the three leaves AlarmType unset. FanID,
                    // Faulttime, Status and Level are not in the file and stay at their defaults.
                    if (alarm.AlarmDesc.Contains("故障")) { alarm.AlarmType = "故障"; }
                    else if (alarm.AlarmDesc.Contains("告警")) { alarm.AlarmType = "告警"; }
                    else if (alarm.AlarmDesc.Contains("事件")) { alarm.AlarmType = "事件"; }
                    alarm.Detail = item.Attribute("事件名称").Value;
                    alarm.Datetime = item.Attribute("开始时间").Value;
                    alarm.Enddatetime = item.Attribute("结束时间").Value;
                    ushort code;
                    // The event code must fit a ushort, 0 to 65535, the same type the query paths
                    // store.
                    if (!ushort.TryParse(item.Attribute("事件代码").Value, out code))
                    {
                        return false;
                    }
                    alarm.Code = code;
                    alarm.Source = item.Attribute("来源").Value;
                    bool display;
                    // bool.TryParse accepts the true/false text that SaveEvents wrote, in any
                    // letter case.
                    if (!bool.TryParse(item.Attribute("是否可见").Value, out display))
                    {
                        return false;
                    }
                    alarm.Displayable = display;
                    tempalarms.Add(alarm);
                }
                // Keeps only the part after the last backslash. Example: D:\logs\a.log becomes
                // a.log, and a name with no backslash is kept whole because LastIndexOf returns
                // -1.
                int index1 = file.LastIndexOf('\\');
                string filename = file.Substring(index1 + 1, file.Length - index1 - 1);
                LoadFileName = filename;
                // Assigning the new list refreshes the displayed rows; LoadFileName was set just
                // before, so the save button turns off.
                Alarms = tempalarms;
                stream.Close();
                return true;
            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
                return false;
            }
            #endregion
        }
        /// <summary>
        /// 装载事件记录完成
        /// </summary>
        /// <param name="itfAR"></param>
        private void LoadEventsComplete(IAsyncResult itfAR)
        {
            System.Runtime.Remoting.Messaging.AsyncResult ar;
            Func<bool> f;
            // Follows the same pattern as SaveEventsComplete: the delegate is recovered to end the
            // call, then the result is reported on the dispatcher and the main window's busy flag
            // is cleared.
            ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            f = (Func<bool>)ar.AsyncDelegate;
            bool result = f.EndInvoke(itfAR);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result)
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "装载事件记录成功！", "提示",
                                                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "装载事件记录失败！", "提示",
                                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                MainWindowViewModel.Instance.IsBusy = false;
            }));
        }
        /// <summary>
        /// 用户自定义时间
        /// </summary>
        /// <param name="obj"></param>
        public void OnUserDefine(object obj)
        {
            // When CancelUserDefine is set, the call changes nothing. Otherwise the command
            // parameter, expected to be a "start 到 end" string, becomes the range that OnQuery
            // parses.
            if (CancelUserDefine)
            {
            }
            else
            {
                string str = obj as string;
                DateTimeStr = str;
                canquerry = true;
            }
        }

        /// <summary>
        /// 选择最近时间
        /// </summary>
        /// <param name="obj"></param>
        private void OnRecent(object obj)
        {
            // The parameter is the tab index as text: 0 means one day, 1 one week and 2 one month.
            // Other numbers fall back to one day, and non-numeric input leaves the range
            // unchanged.
            int index;
            if (!int.TryParse(obj as string, out index))
            {
                return;
            }

            switch (index)
            {
                case 0:
                    DateTimeStr = "一天内";
                    break;
                case 1:
                    DateTimeStr = "一周内";
                    break;
                case 2:
                    DateTimeStr = "一月内";
                    break;
                default:
                    DateTimeStr = "一天内";
                    break;
            }
            canquerry = true;
        }
        /// <summary>
        /// 智能诊断
        /// </summary>
        public void OnDiagnosis(object obj)
        {
            DiagnosisShow();
        }
        /// <summary>
        /// 跳转到波形
        /// </summary>
        public void OnJumpToWave(object obj)
        {

        }
        /// <summary>
        /// 下载档案文件
        /// </summary>
        public void OnDownloadMaintain(object obj)
        {

        }
        /// <summary>
        /// 从波形界面查询故障事件
        /// </summary>
        /// <param name="fanid"></param>
        /// <param name="fanname"></param>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        public void QueryFromWave(short fanid, string fanname, DateTime starttime, DateTime endtime)
        {
            // Fills the descriptors directly from the caller's arguments instead of the filter
            // controls, and always asks for every event type (-1).
            QueryDevice = fanname;
            QueryTime = "";
            QueryTime += starttime.ToString("yyyy-MM-dd HH:mm:ss");
            QueryTime += " 到 ";
            QueryTime += endtime.ToString("yyyy-MM-dd HH:mm:ss");
            QueryEvents = "所有事件";
            Is2000 = false;

            // Sends the request and gets back a message index. The worker-thread delegate waits
            // for the matching response with SearchRespInList. The index is passed again as async
            // state, so QueryComplete can read the responses stored under it.
            uint msgindex = (uint)CldTcpProvider.Instance.SendGetEventsMsg(starttime, endtime, fanid, -1, TcpProvider.Instance.WindFieldID, 5000, 0);
            Func<uint, bool> de = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
            de.BeginInvoke(msgindex, QueryComplete, msgindex);
            // Only the main window's flag is set here, so CanQuery still allows a new query.
            // QueryComplete later sets IsBusy to false, which also clears the main flag.
            MainWindowViewModel.Instance.IsBusy = true;
        }
        /// <summary>
        /// 第一次查询
        /// </summary>
        public void QueryFirstTime()
        {
            // Runs the initial query for every fan (-1) and every type (-1), from whatever
            // HopeTools.ConvertInt2DateTime returns for -1 up to now. The results also decide the
            // range shown in DateTimeStr.
            QueryDevice = "所有设备";
            QueryEvents = "所有事件";
            ComFail = false;
            uint msgindex = (uint)CldTcpProvider.Instance.SendGetEventsMsg(HopeTools.ConvertInt2DateTime(-1), System.DateTime.Now, -1, -1, TcpProvider.Instance.WindFieldID, 200, 0);
            Func<uint, bool> de = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
            de.BeginInvoke(msgindex, QueryFirstTimeComplete, msgindex);
            // Unlike QueryFromWave, this sets IsBusy itself, which disables the query command
            // until the completion resets it.
            IsBusy = true;
        }
        void QueryFirstTimeComplete(IAsyncResult itfAR)
        {
            System.Runtime.Remoting.Messaging.AsyncResult ar;
            Func<uint, bool> f;
            // As in the other completions, the delegate is recovered from the remoting AsyncResult
            // to end the call and get the wait's result; the async state is the message index.
            ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            f = (Func<uint, bool>)ar.AsyncDelegate;
            bool result = f.EndInvoke(itfAR);
            UIHelper.BeginInvoke(() =>
            {
                if (result)
                {
                    //接收成功消息列表
                    foreach (var resp in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                    {
                        if (resp is ST_HWNTP_NEW_NOTICE_MSG)
                        {
                            if ((resp as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == (int)SndRspMsgResult.CMD_HANDEL_FAIL)
                            {
                                UIHelper.ShowTips("获取事件记录失败！");
                                Alarms = new List<AlarmModel>();
                                IsBusy = false;
                                return;
                            }
                        }
                        else if (resp is HWNTP_GET_EVENLOG_RESPONSE)
                        {
                            HWNTP_GET_EVENLOG_RESPONSE GetEventResp = resp as HWNTP_GET_EVENLOG_RESPONSE;
                            // A failed or cloud-failed result only raises QuerryFail; any records
                            // still present in the response are parsed as usual.
                            if ((HW_QUERY_RESULT)GetEventResp.nRecordResult == HW_QUERY_RESULT.HWNET_QUERY_FAIL || (HW_QUERY_RESULT)GetEventResp.nRecordResult == HW_QUERY_RESULT.HWNET_QUERY_CLOUD_FAIL)
                            {
                                QuerryFail = true;
                            }
                            if (GetEventResp.astRecord != null)
                            {
                                List<AlarmModel> tempalarms = new List<AlarmModel>();
                                int index = 1;
                                foreach (var item in GetEventResp.astRecord)
                                {
                                    // At most 200 records are kept here. Later ones are dropped
                                    // without setting Is2000, which this path takes from the
                                    // response's result code instead.
                                    if (index > 200) { break; }
                                    AlarmModel alarm = new AlarmModel();
                                    FanModel Fan = null;
                                    alarm.FanID = (byte)item.nConvFrom;
                                    // A fan number missing from Fandic, or no Fandic at all, gives
                                    // the name 未知 and leaves Fan null.
                                    if (TcpProvider.Instance.Fandic == null || !TcpProvider.Instance.Fandic.TryGetValue((byte)item.nConvFrom, out Fan))
                                        alarm.FanName = "未知";
                                    else
                                        alarm.FanName = TcpProvider.Instance.Fandic[(byte)item.nConvFrom].Name;
                                    alarm.Code = (ushort)item.nEventCode;
                                    alarm.Displayable = item.ucVisualState == (uint)ENUM_EVENT_VISUAL_STATE.VISUAL;
                                    // Times arrive as seconds since the epoch date built here and
                                    // are added to it without any time zone shift. Example: 3661
                                    // seconds gives 01:01:01 on that day. Enddatetime is set only
                                    // for a positive end time; otherwise it stays null.
                                    DateTime epochtime = new DateTime(1970, 01, 01);
                                    alarm.Datetime = (epochtime + TimeSpan.FromSeconds(item.lEventTime)).ToString("yyyy-MM-dd HH:mm:ss");
                                    alarm.Faulttime = (epochtime + TimeSpan.FromSeconds(item.lEventTime));
                                    alarm.RepeatNum = item.nRepeatNum;
                                    if (item.lEventEndTime > 0)
                                        alarm.Enddatetime = (epochtime + TimeSpan.FromSeconds(item.lEventEndTime)).ToString("yyyy-MM-dd HH:mm:ss");
                                    // The event type sets both AlarmType, which DiagnosisShow
                                    // checks, and a default AlarmDesc that the event map may
                                    // replace below.
                                    switch (item.ucEventType)
                                    {
                                        case (byte)MCI_GLB_EVENT_TYPE.FAULT_TYPE:
                                            alarm.AlarmType = "故障";
                                            alarm.AlarmDesc = "故障";
                                            break;
                                        case (byte)MCI_GLB_EVENT_TYPE.WARNING_TYPE:
                                            alarm.AlarmType = "告警";
                                            alarm.AlarmDesc = "告警";
                                            break;
                                        case (byte)MCI_GLB_EVENT_TYPE.EVENT_TYPE:
                                            alarm.AlarmType = "事件";
                                            alarm.AlarmDesc = "事件";
                                            break;
                                        default:
                                            alarm.AlarmType = "未知";
                                            alarm.AlarmDesc = "未知";
                                            break;
                                    }
                                    switch (item.ucEventStatus)
                                    {
                                        case 0: alarm.Status = ""; break;
                                        case 1: alarm.Status = "发生"; break;
                                        case 2: alarm.Status = "消失"; break;
                                        default: alarm.Status = "未知"; break;
                                    }

                                    switch (item.cDevFrom)
                                    {
                                        case (sbyte)FANDEV_TYPE.HWNET:
                                            alarm.Source = "网侧"; break;
                                        case (sbyte)FANDEV_TYPE.HWROTE:
                                            alarm.Source = "机侧"; break;
                                        case (sbyte)FANDEV_TYPE.HWPERIPHERAL:
                                            alarm.Source = "外围接口"; break;
                                        default:
                                            alarm.Source = "未知"; break;
                                    }
                                    try
                                    {
                                        // The name is found through three lookups: the parameter
                                        // list matching the fan's type and protocol version, then
                                        // the event map for the source device, then the event
                                        // code. A missing entry at any level gives 无法解析事件. When
                                        // Fan is null, reading its FanType throws and the catch
                                        // gives the same text. A non-empty EventType from the map
                                        // replaces AlarmDesc.
                                        HWChannel.ParaList pl = null;
                                        if (!FanModel.ParaListDic.TryGetValue(new stFanType { FanType = Fan.FanType, ProtocolVer = Fan.ProtocolVer }, out pl))
                                        {
                                            alarm.Detail = "无法解析事件";
                                        }
                                        else
                                        {
                                            var eventmap = pl.EventMap[item.cDevFrom];
                                            HWChannel.EventDes ed;
                                            if (!eventmap.TryGetValue(item.nEventCode, out ed))
                                            {
                                                alarm.Detail = "无法解析事件";
                                            }
                                            else
                                            {
                                                alarm.Detail = ed.EventName;
                                                if (!string.IsNullOrEmpty(ed.EventType)) { alarm.AlarmDesc = ed.EventType; };
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        alarm.Detail = "无法解析事件";
                                    }

                                    alarm.Index = index;
                                    tempalarms.Add(alarm);
                                    index++;
                                }
                                // The time of the last row in the list becomes the range start and
                                // the current time the end. Both are stored in the window fields
                                // and shown in DateTimeStr. The local variable shadows the
                                // property, which is why the property is written through this. The
                                // text uses minute precision in the "start 到 end" form that
                                // OnQuery's custom branch parses back.
                                if (tempalarms.Count > 0)
                                {
                                    QueryTime = ""; QueryTime += tempalarms[tempalarms.Count - 1].Datetime;
                                    QueryTime += " 到 "; QueryTime += DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    string DateTimeStr;
                                    DateTimeStr = ""; DateTimeStr += tempalarms[tempalarms.Count - 1].Faulttime.ToString("yyyy-MM-dd HH:mm");
                                    DateTimeStr += " 到 "; DateTimeStr += DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                                    startDateTime = tempalarms[tempalarms.Count - 1].Faulttime;
                                    endDateTime = System.DateTime.Now;
                                    this.DateTimeStr = DateTimeStr;
                                }
                                else
                                {
                                    // With no records, the range starts at the fixed time written
                                    // here and ends now.
                                    QueryTime = ""; QueryTime += "2000-01-01 00:00:00";
                                    QueryTime += " 到 "; QueryTime += DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    string DateTimeStr;
                                    DateTimeStr = ""; DateTimeStr += "2000-01-01 00:00";
                                    DateTimeStr += " 到 "; DateTimeStr += DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                                    startDateTime = DateTime.Parse("2000-01-01 00:00:00");
                                    endDateTime = System.DateTime.Now;
                                    this.DateTimeStr = DateTimeStr;
                                }
                                Alarms = tempalarms;
                            }
                            else
                            {
                                Alarms = new List<AlarmModel>();
                            }
                            // HWNET_QUERY_CONTINUE from the server marks the result as incomplete,
                            // which the screen shows through Is2000.
                            Is2000 = GetEventResp.nRecordResult == (int)HW_QUERY_RESULT.HWNET_QUERY_CONTINUE;
                        }
                    }
                }
                else
                {
                    // The wait for the response failed, so the screen shows a communication
                    // failure with an empty list and the other flags cleared.
                    ComFail = true;
                    QuerryFail = false;
                    Is2000 = false;
                    Alarms = new List<AlarmModel>();
                }
                IsBusy = false;
                // Re-evaluates CanQuery, so the query button re-enables now that IsBusy is false.
                UIHelper.InvalidateRequerySuggested();
            });
        }
        /// <summary>
        /// 查询命令
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuery(object obj)
        {
            #region 回退条件选项命令
            // Snapshot of the previous conditions. It is restored only when the new window turns
            // out to be empty or reversed.
            DateTime tempStartTime = startDateTime;
            DateTime tempEndTime = endDateTime;
            string tempdevice = QueryDevice;
            string tempqueryevents = QueryEvents;
            string tempquerytime = QueryTime;
            #endregion
            // The synthetic 所有 row is shown as 所有设备 in the descriptor; other fans show their own
            // name.
            if (SelectedFan.Name == "所有")
            {
                QueryDevice = "所有设备";
            }
            else
            {
                QueryDevice = SelectedFan.Name;
            }
            // Fixed ranges end at the current time. AddMonths keeps the day of the month where it
            // can and clamps to the last day of a shorter month, so a query made on the 31st may
            // reach back to the 28th, 29th or 30th.
            switch (DateTimeStr)
            {
                case "一天内":
                    endDateTime = DateTime.Now;
                    startDateTime = endDateTime.AddDays(-1);
                    break;
                case "一周内":
                    endDateTime = DateTime.Now;
                    startDateTime = endDateTime.AddDays(-7);
                    break;
                case "一月内":
                    endDateTime = DateTime.Now;
                    startDateTime = endDateTime.AddMonths(-1);
                    break;
                default:
                    // Custom ranges look like "start 到 end", with one space on each side of "到".
                    // The start is taken up to the character before the space, and the end begins
                    // two characters after "到". A string without "到", or starting with it, is
                    // rejected as a bad format.
                    int index = DateTimeStr.IndexOf("到");
                    if (index < 1)
                    {
                        UIHelper.ShowTips("时间格式不正确");
                        return;
                    }
                    // Example: for "A 到 B" the 到 is at index 2, so the start is Substring(0, 1),
                    // "A", and the end is Substring(4, 1), "B". An end text of 当前时间 means now.
                    string starttime = DateTimeStr.Substring(0, index - 1);
                    string endtime = DateTimeStr.Substring(index + 2, DateTimeStr.Length - index - 2);
                    if (!DateTime.TryParse(starttime, out startDateTime))
                    {
                        UIHelper.ShowTips("时间格式不正确");
                        return;
                    }
                    if (endtime == "当前时间")
                    {
                        endDateTime = DateTime.Now;
                    }
                    else if (!DateTime.TryParse(endtime, out endDateTime))
                    {
                        UIHelper.ShowTips("时间格式不正确");
                        return;
                    }
                    break;
            }
            // QueryTime and QueryEvents are updated before the order check, which is why the
            // snapshot above is needed to undo them.
            QueryTime = "";
            QueryTime += startDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            QueryTime += " 到 ";
            QueryTime += endDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            if (SelectedType == "所有")
            {
                QueryEvents = "所有事件";
            }
            else
            {
                QueryEvents = SelectedType;
            }
            // An equal start and end is rejected too, because the window would be empty.
            if (startDateTime >= endDateTime)
            {
                startDateTime = tempStartTime;
                endDateTime = tempEndTime;
                QueryDevice = tempdevice;
                QueryEvents = tempqueryevents;
                QueryTime = tempquerytime;
                UIHelper.ShowTips("开始时间必须早于结束时间！");
                return;
            }

            // Clearing the loaded file name marks the rows as query results again, so saving
            // becomes possible once events arrive.
            LoadFileName = string.Empty;
            short windid = -1;
            // The synthetic 所有 row has Fanid 0 and is sent as -1, meaning every fan.
            if (SelectedFan.Fanid != 0)
            {
                windid = SelectedFan.Fanid;
            }

            ComFail = false;
            QuerryFail = false;
            Is2000 = false;
            // The old list is emptied in place, which refreshes nothing on screen; the completion
            // then assigns a new list.
            Alarms.Clear();
            // Uses the same request-and-wait pattern as QueryFromWave; IsBusy keeps this command
            // disabled until QueryComplete runs.
            uint msgindex = (uint)CldTcpProvider.Instance.SendGetEventsMsg(startDateTime, endDateTime, windid, selectedTypeId, TcpProvider.Instance.WindFieldID, 5001, 0);
            Func<uint, bool> de = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
            de.BeginInvoke(msgindex, QueryComplete, msgindex);
            IsBusy = true;
        }
        private bool CanQuery(object obj)
        {
            // Queries cannot overlap: the command is disabled while IsBusy holds.
            return !IsBusy;
        }
        void QueryComplete(IAsyncResult itfAR)
        {
            System.Runtime.Remoting.Messaging.AsyncResult ar;
            Func<uint, bool> f;
            ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            f = (Func<uint, bool>)ar.AsyncDelegate;
            bool result = f.EndInvoke(itfAR);
            UIHelper.BeginInvoke(() =>
            {
                if (result)
                {
                    //接收成功消息列表
                    foreach (var resp in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                    {
                        if (resp is ST_HWNTP_NEW_NOTICE_MSG)
                        {
                            if ((resp as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == (int)SndRspMsgResult.CMD_HANDEL_FAIL)
                            {
                                UIHelper.ShowTips("获取事件记录失败！");
                                Alarms = new List<AlarmModel>();
                                IsBusy = false;
                                return;
                            }
                        }
                        else if (resp is HWNTP_GET_EVENLOG_RESPONSE)
                        {
                            HWNTP_GET_EVENLOG_RESPONSE GetEventResp = resp as HWNTP_GET_EVENLOG_RESPONSE;
                            if ((HW_QUERY_RESULT)GetEventResp.nRecordResult == HW_QUERY_RESULT.HWNET_QUERY_FAIL || (HW_QUERY_RESULT)GetEventResp.nRecordResult == HW_QUERY_RESULT.HWNET_QUERY_CLOUD_FAIL)
                            {
                                QuerryFail = true;
                            }
                            if (GetEventResp.astRecord != null)
                            {
                                List<AlarmModel> tempalarms = new List<AlarmModel>();
                                int index = 1;
                                foreach (var item in GetEventResp.astRecord)
                                {
                                    // More than 5000 records sets Is2000 and stops the loop.
                                    // Example: with 5003 records the loop stops when index reaches
                                    // 5001, so 5000 rows are kept and tempalarms[4999] is the last
                                    // of them.
                                    if (index > 5000)
                                    {
                                        Is2000 = true;
                                        break;
                                    }

                                    AlarmModel alarm = new AlarmModel();
                                    FanModel Fan = null;
                                    alarm.FanID = (byte)item.nConvFrom;
                                    if (TcpProvider.Instance.Fandic == null || !TcpProvider.Instance.Fandic.TryGetValue((byte)item.nConvFrom, out Fan))
                                        alarm.FanName = "未知";
                                    else
                                        alarm.FanName = TcpProvider.Instance.Fandic[(byte)item.nConvFrom].Name;
                                    alarm.Code = (ushort)item.nEventCode;
                                    alarm.Displayable = item.ucVisualState == (uint)ENUM_EVENT_VISUAL_STATE.VISUAL;
                                    DateTime epochtime = new DateTime(1970, 01, 01);
                                    alarm.Datetime = (epochtime + TimeSpan.FromSeconds(item.lEventTime)).ToString("yyyy-MM-dd HH:mm:ss");
                                    alarm.Faulttime = (epochtime + TimeSpan.FromSeconds(item.lEventTime));
                                    alarm.RepeatNum = item.nRepeatNum;
                                    if (item.lEventEndTime > 0)
                                        alarm.Enddatetime = (epochtime + TimeSpan.FromSeconds(item.lEventEndTime)).ToString("yyyy-MM-dd HH:mm:ss");

                                    switch (item.ucEventType)
                                    {
                                        case (byte)MCI_GLB_EVENT_TYPE.FAULT_TYPE:
                                            alarm.AlarmType = "故障";
                                            alarm.AlarmDesc = "故障";
                                            break;
                                        case (byte)MCI_GLB_EVENT_TYPE.WARNING_TYPE:
                                            alarm.AlarmType = "告警";
                                            alarm.AlarmDesc = "告警";
                                            break;
                                        case (byte)MCI_GLB_EVENT_TYPE.EVENT_TYPE:
                                            alarm.AlarmType = "事件";
                                            alarm.AlarmDesc = "事件";
                                            break;
                                        default:
                                            alarm.AlarmType = "未知";
                                            alarm.AlarmDesc = "未知";
                                            break;
                                    }
                                    switch (item.ucEventStatus)
                                    {
                                        case 0: alarm.Status = ""; break;
                                        case 1: alarm.Status = "发生"; break;
                                        case 2: alarm.Status = "消失"; break;
                                        default: alarm.Status = "未知"; break;
                                    }

                                    switch (item.cDevFrom)
                                    {
                                        case (sbyte)FANDEV_TYPE.HWNET:
                                            alarm.Source = "网侧"; break;
                                        case (sbyte)FANDEV_TYPE.HWROTE:
                                            alarm.Source = "机侧"; break;
                                        case (sbyte)FANDEV_TYPE.HWPERIPHERAL:
                                            alarm.Source = "外围接口"; break;
                                        default:
                                            alarm.Source = "未知"; break;
                                    }
                                    try
                                    {
                                        HWChannel.ParaList pl = null;
                                        if (!FanModel.ParaListDic.TryGetValue(new stFanType { FanType = Fan.FanType, ProtocolVer = Fan.ProtocolVer }, out pl))
                                        {
                                            alarm.Detail = "无法解析事件";
                                        }
                                        else
                                        {
                                            var eventmap = pl.EventMap[item.cDevFrom];
                                            HWChannel.EventDes ed;
                                            if (!eventmap.TryGetValue(item.nEventCode, out ed))
                                            {
                                                alarm.Detail = "无法解析事件";
                                            }
                                            else
                                            {
                                                alarm.Detail = ed.EventName;
                                                if (!string.IsNullOrEmpty(ed.EventType)) { alarm.AlarmDesc = ed.EventType; };
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        alarm.Detail = "无法解析事件";
                                    }

                                    alarm.Index = index;
                                    tempalarms.Add(alarm);
                                    index++;
                                }
                                // Both callers clear Is2000 before sending the request, so true
                                // here means the cap was hit and the list holds exactly 5000 rows.
                                // The shown range then starts at the last kept row and ends at the
                                // requested end.
                                if (Is2000)
                                {
                                    QueryTime = "";
                                    QueryTime += tempalarms[4999].Datetime;
                                    QueryTime += " 到 "; QueryTime += endDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                Alarms = tempalarms;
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
                    ComFail = true;
                    QuerryFail = false;
                    Is2000 = false;
                    Alarms = new List<AlarmModel>();
                }
                IsBusy = false;
                UIHelper.InvalidateRequerySuggested();
            });
        }
        /// <summary>
        /// 智能诊断文件信息
        /// </summary>
        public IntllgntDgnssListModel DiagnosisFile
        {
            get
            {
                return diagnosisfile;
            }
            set
            {
                // Filled by DiagnosisDataComplete from the server's record, then read and updated
                // by OpenDiagnosisWindow.
                diagnosisfile = value;
                NotifyPropertyChanged(() => DiagnosisFile);
            }
        }
        /// <summary>
        /// 查阅智能诊断
        /// </summary>
        public void DiagnosisShow()
        {
            // The diagnosis request is sent only for fault records. The type text is matched as a
            // substring, and nothing is sent when no record or no type is available.
            if (SelectedEvent != null && SelectedEvent.AlarmType != null && SelectedEvent.AlarmType.Contains("故障"))
            {
                short FieldID = TcpProvider.Instance.WindFieldID;
                short FanID = SelectedEvent.FanID;
                DateTime FaultTime = SelectedEvent.Faulttime;
                // The fault time is converted to the integer form the request takes, using
                // HopeTools.ConvertDateTime2Int; the fan comes from the selected row.
                int querytime = HopeTools.ConvertDateTime2Int(FaultTime);
                uint msgindex = (uint)CldTcpProvider.Instance.SendGetDiagnosisDataMsg(FieldID, FanID, 2, querytime, -1/*eventrepeatid*/);
                Func<uint, bool> de = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
                // Uses the same request-and-wait pattern as the event queries, ending in
                // DiagnosisDataComplete; IsBusy blocks new queries meanwhile.
                de.BeginInvoke(msgindex, DiagnosisDataComplete, msgindex);
                IsBusy = true;
            }
        }
        //信息请求结束，开始打开诊断窗口
        private void DiagnosisDataComplete(IAsyncResult itfAR)
        {
            System.Runtime.Remoting.Messaging.AsyncResult ar;
            Func<uint, bool> f;
            ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            f = (Func<uint, bool>)ar.AsyncDelegate;
            bool result = f.EndInvoke(itfAR);
            // The response is handled on the dispatcher because a modal window may be opened from
            // inside this callback.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result)
                {
                    //接收成功消息列表
                    foreach (var resp in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                    {
                        if (resp is ST_HWNTP_NEW_NOTICE_MSG)
                        {
                            if ((resp as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == (int)SndRspMsgResult.CMD_HANDEL_FAIL)
                            {
                                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "该故障当前没有生成诊断信息！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                IsBusy = false;
                                return;
                            }
                        }
                        else if (resp is HWNTP_GET_DIAGNOSIS_DATA_RESPONSE)
                        {
                            HWNTP_GET_DIAGNOSIS_DATA_RESPONSE GetDiagnosis = resp as HWNTP_GET_DIAGNOSIS_DATA_RESPONSE;
                            // Results 1 and 2 are treated as failures. IsBusy is reset and the
                            // command state re-queried before returning.
                            if (GetDiagnosis.nResult == 1 || GetDiagnosis.nResult == 2)
                            {
                                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "获取诊断信息失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                IsBusy = false;
                                CommandManager.InvalidateRequerySuggested();
                                return;
                            }
                            else
                            {
                                //得到风场ID
                                short FieldID = TcpProvider.Instance.WindFieldID;
                                //得到诊断信息结构体，并转换
                                DiagnosisFile = TcpProvider.Instance.BuildFormIDList(GetDiagnosis.stRecordInfo, FieldID);
                                // ShowDialog inside OpenDiagnosisWindow blocks this callback until
                                // the window closes. IsBusy therefore stays true, and queries stay
                                // disabled, while the details window is open.
                                OpenDiagnosisWindow();
                            }
                        }
                    }
                }
                else
                {
                    // Waiting for the response failed.
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "与服务器通信失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                // Reached after a successful response or after the window has closed; the early
                // returns above reset IsBusy themselves.
                IsBusy = false;
                CommandManager.InvalidateRequerySuggested();
            }));
        }
        //打开诊断窗口
        public void OpenDiagnosisWindow()
        {
            //取出文件中的结论（"诊断摘要"）和详细内容（"备注"）， 更新Viewmodel
            int resultid = DiagnosisFile.ResultID1;
            string resultstr = string.Empty;
            DiagnosisTxt dt;
            // The summary comes from DiagnosisTable by ResultID1. An id that is not in the table
            // gives a placeholder naming it, for example 未知诊断(ResultID:42).
            if (!IntelligentDiagnosisViewModel.Instance.DiagnosisTable.TryGetValue(resultid, out dt))
            {
                resultstr = string.Format("未知诊断(ResultID:{0})", resultid);
            }
            else
            {
                resultstr = dt.resume;
            }
            DiagnosisFile.DgnssAbstract = resultstr;
            string detailstr = string.Empty;
            //如果缓存的智能诊断文件是原样文件
            if (DiagnosisFile.CheckFlag == 1)
            {
                // A cached file is decrypted to a plain copy beside it whose extension is replaced
                // by dll; the copy is parsed and then deleted. Example: x.xml gives x.dll, and a
                // name without a dot gives just dll, because LastIndexOf returns -1.
                string rawfile = DiagnosisFile.AnalyticFileName;
                int index = rawfile.LastIndexOf(".");
                string tempstr = rawfile.Substring(0, index + 1);
                string tempargfile = tempstr + "dll";
                byte[] efdata = EncryptUtil.DecryptOldCfgFile(rawfile);
                File.WriteAllBytes(tempargfile, efdata);
                XDocument xdoc = XDocument.Load(tempargfile, LoadOptions.None);
                var alldianosis = from serverInfo in xdoc.Descendants("diagnosis") select serverInfo;
                // Every diagnosis element is checked, and the last one whose id matches supplies
                // the detail; no match leaves the detail empty.
                foreach (var item in alldianosis)
                {
                    int searchid;
                    if (int.TryParse(item.Attribute("id").Value, out searchid))
                    {
                        if (searchid == resultid)
                        {
                            detailstr = item.Element("detail").Value;
                        }
                    }
                }
                File.Delete(tempargfile);
            }
            //如果是诊断代码，查询诊断内容，并且生成文件
            else
            {
                try
                {
                    //生成streamingassets目录
                    Directory.CreateDirectory(DiagnosisFile.AnalyticFilePath);
                    if (!IntelligentDiagnosisViewModel.Instance.DiagnosisTable.TryGetValue(resultid, out dt))
                    {
                        detailstr = string.Format("未知诊断(ResultID:{0})", resultid);
                        // An unknown id is not cached: CheckFlag 0 makes the next open look it up
                        // again.
                        DiagnosisFile.CheckFlag = 0;
                    }
                    else
                    {
                        detailstr = dt.detail;
                        //创建 XDocument 的新实例
                        XElement ele = new XElement("diagnosis", new XAttribute("id", resultid), new XElement("detail", detailstr));
                        XDocument doc = new XDocument(ele);
                        string rawfile = DiagnosisFile.AnalyticFileName;
                        MemoryStream stream = new MemoryStream();
                        doc.Save(stream);
                        byte[] bf = EncryptUtil.EncryptOldCfg(stream.ToArray());
                        File.WriteAllBytes(rawfile, bf);
                        stream.Close();
                        // CheckFlag 1 records that the detail is now cached in the encrypted file,
                        // so the next open reads it through the branch above.
                        DiagnosisFile.CheckFlag = 1;
                    }
                }
                catch (Exception ex)
                {
                    // A failure while caching is logged and leaves CheckFlag 0; a detail text that
                    // was already found is still shown.
                    Log.SingletonLogger.Instance.Error(ex.Message);
                    DiagnosisFile.CheckFlag = 0;
                }
            }
            // The details view model is a shared instance, so every field is overwritten here,
            // including clearing any earlier feedback text.
            DiagnosisDetailsWindowViewModel.Instance.VeracityStr = DiagnosisFile.SelfEstimateStr1;
            DiagnosisDetailsWindowViewModel.Instance.TitleStr = DiagnosisFile.DgnssAbstract;
            // IsHandled is true only for HandleFlag 1, and Untreated is always its opposite.
            DiagnosisDetailsWindowViewModel.Instance.IsHandled = DiagnosisFile.HandleFlag == 1 ? true : false;
            DiagnosisDetailsWindowViewModel.Instance.Untreated = !DiagnosisDetailsWindowViewModel.Instance.IsHandled;
            DiagnosisDetailsWindowViewModel.Instance.FeedbackStr = string.Empty;
            // Each paragraph gets an eight-space indent: every newline becomes CRLF plus eight
            // spaces, and the text is prefixed with eight more. Example: "a\nb" becomes eight
            // spaces, a, CRLF, eight spaces, b.
            string tempdetail = detailstr.Replace("\n", "\r\n        ");
            tempdetail = "        " + tempdetail;
            DiagnosisDetailsWindowViewModel.Instance.AnalyseStr = tempdetail;
            DiagnosisDetailsWindowViewModel.Instance.IntllgntDgnssFile = DiagnosisFile;
            // The window opens modally with the main window as owner, so this call returns only
            // when the user closes it.
            DiagnosisDetailsWindow diagwindow = new DiagnosisDetailsWindow();
            diagwindow.Owner = Application.Current.MainWindow;
            diagwindow.DataContext = DiagnosisDetailsWindowViewModel.Instance;
            diagwindow.ShowDialog();
        }
    }
}
