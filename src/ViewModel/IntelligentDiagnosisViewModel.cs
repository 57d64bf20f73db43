/*
 * Drives a WPF screen that lists diagnosis records from a server and opens the details of one
 * record. A query takes its time range from DateTimeStr, the device from SelectedFan and the
 * record kind from SelectedType. It sends a list request through CldTcpProvider and waits for the
 * reply on a thread-pool thread, then QueryComplete fills Files on the UI thread. Opening a record
 * sends a data request the same way, and DiagnosisDataComplete stores the built record in
 * tmpdiagnosisfile before OpenDiagnosisWindow writes its detail file and shows the details dialog.
 * Summary and detail texts come from DiagnosisTable, which is parsed from an XML buffer chosen by
 * the current server type.
 */
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.Utility;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// View-model shared through the static Instance, which is built on TcpProvider.Instance.
    /// OpenDiagnosisWindow reads its texts from Instance.DiagnosisTable, not from this object's own
    /// table.
    /// </summary>
    class IntelligentDiagnosisViewModel : HWViewModelBase
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static readonly IntelligentDiagnosisViewModel Instance = new IntelligentDiagnosisViewModel(TcpProvider.Instance);

        /// <summary>
        /// 构造函数
        /// </summary>
        public IntelligentDiagnosisViewModel(IFanProvider provider)
            : base(provider)
        {
            // Starts on the one-day preset, so a query made before any range is chosen covers the
            // last 24 hours.
            DateTimeStr = "一天内";
        }

        /// <summary>
        /// Bounds of the last accepted query. OnQuery restores them when a new range has its start
        /// at or after its end.
        /// </summary>
        private DateTime startDateTime;
        private DateTime endDateTime;

        /// <summary>
        /// Backing list for Files. QueryComplete swaps in a new collection instead of adding to
        /// this one.
        /// </summary>
        private ObservableCollection<IntllgntDgnssListModel> files = new ObservableCollection<IntllgntDgnssListModel>();
        private IntllgntDgnssListModel selectedFile;

        private FanModel selectedFan;
        private string selectedType;
        /// <summary>
        /// Type filter sent with the list request. SelectedType sets it to -1 for all kinds, 1 or 2
        /// for the two specific kinds, and -1 for any unknown text.
        /// </summary>
        private sbyte selectedTypeId=-1;
        /// <summary>
        /// 时间字符串
        /// </summary>
        private string dateTimeStr;
        public string DateTimeStr 
        {
            get
            {
                return dateTimeStr;
            }
            set
            {
                dateTimeStr = value;
            }
        }
        /// <summary>
        /// Each read builds a new list and resets SelectedType to the first entry, so binding this
        /// list also resets the type filter to all kinds.
        /// </summary>
        public List<string> IntllDgnssType
        {
            get
            {
                
                List<string> typeList = new List<string> { "所有", "故障诊断", "故障预测" };
                this.SelectedType = typeList[0];
                return typeList;
            }
        }
        public string SelectedType
        {
            get { return selectedType; }
            set
            {
                if (selectedType != value)
                {
                    selectedType = value;
                    // Maps the selected text to the id used in the request. For example, "故障预测"
                    // gives 2, and any text not listed gives -1.
                    switch (selectedType)
                    { 
                        case "所有":
                            selectedTypeId = -1;
                            break;
                        case "故障诊断":
                            selectedTypeId = 1;
                            break;
                        case "故障预测":
                            selectedTypeId = 2;
                            break;
                        default:
                            selectedTypeId = -1;
                            break;
                    }
                    this.NotifyPropertyChanged(() => SelectedType);
                }
            }
        }
        /// <summary>
        /// Each read rebuilds the list from TcpProvider.Instance.Fans, with a placeholder at the
        /// front whose Fanid is 0. Each read also resets SelectedFan to that placeholder.
        /// </summary>
        public List<FanModel> Fans
        {
            get
            {
                List<FanModel> fans = new List<FanModel>();
                fans.Add(new FanModel { Fanid = 0, Name = "所有" });
                for (int i = 0; i < TcpProvider.Instance.Fans.Count; i++)
                {
                    fans.Add(TcpProvider.Instance.Fans[i]);
                }
                if (fans != null)
                {
                    if (fans.Count > 0)
                        this.SelectedFan = fans[0];

                }
                return fans;
            }
        }
        public FanModel SelectedFan
        {
            set
            {
                if (selectedFan != value)
                {
                    selectedFan = value;
                    this.NotifyPropertyChanged(() => SelectedFan);
                }
            }
            get
            {
                return selectedFan;
            }
        }
        //查询状态标志
        private bool isBusy = false;
        /// <summary>
        /// The setter mirrors the value to MainWindowViewModel.Instance.IsBusy and notifies even
        /// when the value is unchanged. CanQuery reads this flag to enable or disable QuerryCmd.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }
            set
            {
                // Keeps the main window's busy indicator in step with this screen's query state.
                MainWindowViewModel.Instance.IsBusy = value;
                this.isBusy = value;
                this.NotifyPropertyChanged(() => IsBusy);
            }
        }
        private string queryTime;
        public string QueryTime
        {
            get { return queryTime; }
            set
            {
                queryTime = value;
                this.NotifyPropertyChanged(() => QueryTime);
            }
        }
        private string queryDevice;
        public string QueryDevice
        {
            get { return queryDevice; }
            set
            {
                queryDevice = value;
                this.NotifyPropertyChanged(() => QueryDevice);
            }
        }
        private string queryEvents;
        public string QueryEvents
        {
            get { return queryEvents; }
            set
            {
                queryEvents = value;
                this.NotifyPropertyChanged(() => QueryEvents);
            }
        }

        private bool comFail = false;
        public bool ComFail
        {
            get { return comFail; }
            set
            {
                if (comFail != value)
                {
                    comFail = value;
                    this.NotifyPropertyChanged(() => ComFail);
                }
            }
        }

        private bool querryFail = false;
        public bool QuerryFail
        {
            get { return querryFail; }
            set
            {
                if (querryFail != value)
                {
                    querryFail = value;
                    this.NotifyPropertyChanged(() => QuerryFail);
                }
            }
        }

        /// <summary>
        /// Set by QueryComplete only when the list reply reports nRecordResult 3. It is cleared
        /// before each new query.
        /// </summary>
        private bool is2000 = false;
        public bool Is2000
        {
            get { return is2000; }
            set
            {
                if (is2000 != value)
                {
                    is2000 = value;
                    this.NotifyPropertyChanged(() => Is2000);
                }
            }
        }
        public ObservableCollection<IntllgntDgnssListModel> Files
        {
            get { return files; }
            set
            {
                files = value;
                this.NotifyPropertyChanged(() => Files);
            }
        }

        private int fileNum=0;
        public int FileNum
        {
            get {
                // Reads are capped at 5000 even when the stored count is larger. The cap applies
                // only to the getter, so change notification still compares uncapped values.
                if (fileNum > 5000)
                    return 5000;
                else
                    return fileNum; 
            }
            set
            {
                if (fileNum != value)
                {
                    fileNum = value;
                    this.NotifyPropertyChanged(() => FileNum);
                }
            }
        }

        public IntllgntDgnssListModel SelectedFile
        {
            get { return selectedFile; }
            set
            {
                selectedFile = value; this.NotifyPropertyChanged(() => SelectedFile);
            }
        }

        //诊断信息描述文本
        Dictionary<int, DiagnosisTxt> diagnosisTable;
        /// <summary>
        /// Built on first use and then cached. If no matching buffer is found, or the buffer is one
        /// byte long, an empty table is returned and nothing is cached, so a later read tries
        /// again.
        /// </summary>
        public Dictionary<int, DiagnosisTxt> DiagnosisTable
        {
            get
            {
                if (diagnosisTable == null)
                {
                    ProductType productType = new ProductType();

                    productType.Protocol = "Diagnosis";
                    // Picks the product key whose Protocol, BigType and SmallType select the
                    // description buffer. Any server type not listed falls back to the DFIG key.
                    switch (TcpProvider.Instance.PresentServerType)
                    {
                        case ServerType.SingleDFIG:
                            productType.BigType = "WindPower";
                            productType.SmallType = "DFIG";
                            break;
                        case ServerType.SingleFullPower:
                            productType.BigType = "WindPower";
                            productType.SmallType = "FP";
                            break;
                        case ServerType.SingleSolar:
                            productType.BigType = "Solar";
                            productType.SmallType = "PVInverter";
                            break;
                        default:
                            productType.BigType = "WindPower";
                            productType.SmallType = "DFIG";
                            break;
                    }

                    //获取诊断信息描述文件
                    byte[] buf = null;                    
                    // Scans every buffered parameter set. When more than one key matches, the last
                    // match wins, and only the first buffer stored under that key is used.
                    foreach (var param in CldTcpProvider.Instance.ParamListBuffer)
                    {
                        //从ParamBuffer查询配置参数
                        if (param.Key.EqualTo(productType))
                        {
                            buf = CldTcpProvider.Instance.ParamListBuffer[param.Key][0];
                        }
                    }

                    if (buf == null)
                        return new Dictionary<int,DiagnosisTxt>();
                    else if (buf.Length == 1)
                        return new Dictionary<int, DiagnosisTxt>();

                    diagnosisTable = new Dictionary<int, DiagnosisTxt>();

                    // Expects XML with diagnosis elements nested under a diagnoses element. Each
                    // diagnosis element carries an integer id attribute and optional resume and
                    // detail children.
                    var diagnoses = from serverInfo in XDocument.Load(new MemoryStream(buf)).Descendants("diagnoses").Descendants("diagnosis") select serverInfo;
                    
                    foreach (XElement xe in diagnoses)
                    {
                        int idx;
                        // A diagnosis whose id is not an integer is skipped. A repeated id makes
                        // Dictionary.Add throw.
                        if (!int.TryParse(xe.Attribute("id").Value, out idx))
                            continue;

                        // detail defaults to empty, so it is never null. resume stays null when
                        // its element is missing.
                        DiagnosisTxt dt = new DiagnosisTxt() { detail = string.Empty };

                        if (xe.Element("resume") != null)
                            dt.resume = xe.Element("resume").Value;

                        if (xe.Element("detail") != null)
                            dt.detail = xe.Element("detail").Value;

                        diagnosisTable.Add(idx, dt);
                    }
                }

                return diagnosisTable;
            }
        }

        //诊断文件
        IntllgntDgnssListModel tmpdiagnosisfile;

        /// <summary>
        /// Holds the wind-field id seen by the last successful list reply. QueryComplete writes it.
        /// </summary>
        private short winfieldID=-1;
        private ICommand recentCmd;
        private ICommand userDefineCmd;
        private ICommand querryCmd;
        private ICommand diagnosisCmd;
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
        public ICommand QuerryCmd
        {
            get
            {
                if (querryCmd == null)
                {
                    // CanQuery ties the command's enabled state to IsBusy. QueryComplete calls
                    // InvalidateRequerySuggested so the button is enabled again once the query
                    // ends.
                    querryCmd = new RelayCommand(OnQuery, CanQuery);
                }
                return querryCmd;
            }
        }        
        public ICommand DiagnosisCmd
        {
            get
            {
                if (diagnosisCmd == null)
                {
                    diagnosisCmd = new RelayCommand(OnDiagnosisCmd);
                }
                return diagnosisCmd;
            }
        }
        /// <summary>
        /// Expects the command parameter as a numeric string. "0", "1" and "2" choose the day, week
        /// and month presets, other numbers fall back to a day, and non-numeric parameters are
        /// ignored.
        /// </summary>
        private void OnRecent(object obj)
        {
            int index = 0;
            if (!int.TryParse(obj as string, out index))
                return;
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
        }
        public bool CancelUserDefine=false;
        /// <summary>
        /// Takes a custom range text as given. It is validated only later, in OnQuery. While
        /// CancelUserDefine is true, the value is ignored.
        /// </summary>
        public void OnUserDefine(object obj)
        {
            if (CancelUserDefine)
                return;
            string dateTime = obj as string;
            DateTimeStr = dateTime;
        }
        private bool CanQuery(object obj)
        {
            return !IsBusy;
        }
        public void OnQuery(object obj)
        {
            // With the connection closed, no request is sent and ComFail is raised for the view.
            if (!TcpProvider.Instance.IsOpen)
            {
                ComFail = true;
                return;
            }
            if (IsBusy)
                return;

            // Snapshots the previous range and its text so they can be restored if the new range
            // is rejected below.
            var oldStartTime = startDateTime;
            var oldEndTime = endDateTime;
            var oldQueryTime = QueryTime;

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
                    // The month preset uses AddMonths rather than a fixed day count. A query run
                    // on the 31st of a month therefore starts on the last day of the previous
                    // month if that month is shorter.
                    startDateTime = endDateTime.AddMonths(-1);
                    break;
                default:
                    int i = DateTimeStr.IndexOf("到");
                    // For a custom range the text is expected as "<start> 到 <end>" with a space on
                    // each side of "到": the start ends one character before it and the end begins
                    // two characters after it. If "到" is missing or comes first, the text is
                    // rejected as a bad format.
                    if (i < 1)
                    {
                        UIHelper.ShowTips("时间格式不正确！");
                        return;
                    }
                    var startTime = DateTimeStr.Substring(0, i - 1);
                    var endTime = DateTimeStr.Substring(i + 2, DateTimeStr.Length - i - 2);
                    if (!DateTime.TryParse(startTime, out startDateTime))
                    {
                        UIHelper.ShowTips("时间格式不正确！");
                        return;
                    }
                    // "当前时间" as the end part means the moment of the query rather than a parsed
                    // date.
                    if (endTime == "当前时间")
                        endDateTime = DateTime.Now;
                    else if (!DateTime.TryParse(endTime, out endDateTime))
                    {
                        UIHelper.ShowTips("时间格式不正确！");
                        return;
                    }
                    break;
            }
            // Builds the display text as "start 到 end" with both times in yyyy-MM-dd HH:mm:ss
            // form. The text is built before the range check, so that check has to restore the old
            // text too.
            QueryTime = "";
            QueryTime += startDateTime.ToString(@"yyyy-MM-dd HH:mm:ss");
            QueryTime += " 到 ";
            QueryTime += endDateTime.ToString(@"yyyy-MM-dd HH:mm:ss");
            // An empty or reversed range, such as one whose start equals its end, is rejected. The
            // previous range and text are put back, so the screen keeps showing the last valid
            // query.
            if (startDateTime >= endDateTime)
            {
                startDateTime = oldStartTime;
                endDateTime = oldEndTime;
                QueryTime = oldQueryTime;
                UIHelper.ShowTips("开始时间必须早于结束时间！");
                return;
            }

            // SelectedFan must be set before a query. The Fans getter sets it to the placeholder
            // when the list is first bound.
            if (SelectedFan.Name == "所有")
            {
                QueryDevice = "所有设备";
            }
            else
            {
                QueryDevice = SelectedFan.Name;
            }
            if (SelectedType == "所有")
            {
                QueryEvents = "所有文件";
            }
            else
            {
                QueryEvents = SelectedType;
            }
            // Fanid 0 marks the all-devices placeholder, so it is sent as -1. Any other device id
            // is sent as is.
            Int16 fanId = -1;
            if (SelectedFan.Fanid != 0)
            {
                fanId = SelectedFan.Fanid;
            }
            // Clears the previous outcome flags and rows so the view does not show the last
            // query's state while this one runs.
            ComFail = false;
            QuerryFail = false;
            Is2000 = false;
            Files.Clear();

            // The send returns a message index. That index is passed both to SearchRespInList and
            // as AsyncState, so QueryComplete can find the replies in ResponseList.
            UInt32 ret = (UInt32)CldTcpProvider.Instance.SendGetDiagnosisListMsg(startDateTime, endDateTime, fanId, this.selectedTypeId, TcpProvider.Instance.WindFieldID); 
            Func<UInt32, bool> task = (msgidx) => CldTcpProvider.Instance.SearchRespInList(msgidx);
            // Waits for the reply on a thread-pool thread through the delegate's BeginInvoke,
            // keeping the UI thread free. QueryComplete runs when the wait ends.
            task.BeginInvoke(ret, new AsyncCallback(QueryComplete), ret);

            // Set on the UI thread after the wait has started. QueryComplete clears it again.
            IsBusy = true;
        }
        /// <summary>
        /// Runs on the thread-pool thread. EndInvoke must be called to finish the delegate; all
        /// view-model and collection changes are marshalled to the UI thread through
        /// UIHelper.BeginInvoke.
        /// </summary>
        private void QueryComplete(IAsyncResult itfAR)
        {
            // The delegate is recovered from the AsyncResult so EndInvoke can be called on the
            // same instance that BeginInvoke started.
            var ar = (AsyncResult)itfAR;
            var task = (Func<UInt32, bool>)ar.AsyncDelegate;
            bool files = task.EndInvoke(itfAR);
            UIHelper.BeginInvoke(() =>
            {
                // A false result from SearchRespInList is treated as a communication failure. The
                // branch at the end sets ComFail and shows zero records.
                if (files)
                {
                    //搜索列表
                    foreach (IResponse response in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                    {
                        if (response is ST_HWNTP_NEW_NOTICE_MSG)
                        {
                            // A notice of type 1 ends the query with zero records. The method
                            // returns at once, without reading any list reply.
                            if ((response as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                            {
                                this.FileNum = 0;
                                IsBusy = false;
                                return;
                            }
                        }
                        else if (response is HWNTP_GET_DIAGNOSIS_LIST_RESPONSE)
                        {
                            var response1 = response as HWNTP_GET_DIAGNOSIS_LIST_RESPONSE;
                            // Results 1 and 2 raise QuerryFail, but any records in the same reply
                            // are still listed below.
                            if (response1.nRecordResult == 1 || response1.nRecordResult == 2)
                            {
                                this.QuerryFail = true;
                            }
                            Int16 winfieldID = TcpProvider.Instance.WindFieldID;

                            List<IntllgntDgnssListModel> faultFiles = new List<IntllgntDgnssListModel>();
                            // Row numbers start at 1 and follow the order of astRecord in the
                            // reply.
                            int fileIndex = 1;
                            foreach (DIAGNOSIS_ITEM wlrf in response1.astRecord)
                            {
                                IntllgntDgnssListModel faultFile = TcpProvider.Instance.BuildFormIDList(wlrf, winfieldID);
                                faultFile.Index = fileIndex;
                                faultFile.WaveRecord = wlrf;
                                // The summary text is looked up by the first result description
                                // id. Ids missing from DiagnosisTable show the id itself inside a
                                // placeholder text.
                                int resultid = faultFile.WaveRecord.nResultDescribeID[0];
                                string str = string.Empty;
                                DiagnosisTxt dt;
                                if (!this.DiagnosisTable.TryGetValue(resultid, out dt))
                                {
                                    str = string.Format("未知诊断(ResultID:{0})", resultid);
                                }
                                else
                                {
                                    str = dt.resume;
                                }
                                faultFile.DgnssAbstract = str;
                                faultFiles.Add(faultFile);
                                fileIndex++;
                            }
                            // Replaces the whole collection and notifies once, instead of adding
                            // rows one by one to the bound list.
                            this.Files = new ObservableCollection<IntllgntDgnssListModel>(faultFiles);
                            this.FileNum = faultFiles.Count;
                            // Set after the rows are filled. Only result 3 turns it on.
                            this.Is2000 = (response1.nRecordResult == 3);
                            this.winfieldID = winfieldID;
                        }
                    }
                }
                else
                {
                    this.ComFail = true;
                    this.FileNum = 0;
                }
                IsBusy = false;
                UIHelper.InvalidateRequerySuggested();
            });
        }

        /// <summary>
        /// Needs a selected record. An existing folder at its FilePath is deleted recursively and
        /// the record's CheckFlag reset to 0, so the detail file is always rebuilt from a fresh
        /// server reply.
        /// </summary>
        public void OnDiagnosisCmd(object obj)
        {
            if (Directory.Exists(SelectedFile.FilePath))//文件已存在则删除
            {
                Directory.Delete(SelectedFile.FilePath, true);
                SelectedFile.CheckFlag = 0;
            }

            //故障诊断
            DiagnosisShow();
        }

        /// <summary>
        /// 故障诊断
        /// </summary>
        public void DiagnosisShow()
        {
            // Asks the server again for this one record, keyed by wind field, device and file id.
            // The reply is handled by DiagnosisDataComplete through the same thread-pool wait used
            // by list queries.
            Int16 winfieldID = TcpProvider.Instance.WindFieldID;
            Int16 fanID = SelectedFile.FanID;
            int fileID = SelectedFile.FileID;
            UInt32 ret = (UInt32)CldTcpProvider.Instance.SendGetDiagnosisDataMsg(winfieldID, fanID, 1, fileID, 1); //重新搜索这个文件
            Func<UInt32, bool> task = (msgidx) => CldTcpProvider.Instance.SearchRespInList(msgidx);
            task.BeginInvoke(ret, new AsyncCallback(DiagnosisDataComplete), ret);
        }


        /// <summary>
        /// 故障诊断接口查询结果
        /// </summary>
        /// <param name="itfAR"></param>
        private void DiagnosisDataComplete(IAsyncResult itfAR)
        {
            // Mirrors QueryComplete: EndInvoke finishes the wait on the pool thread, and all
            // handling of the reply runs on the UI thread.
            var ar = (AsyncResult)itfAR;
            var task = (Func<UInt32, bool>)ar.AsyncDelegate;
            bool result = task.EndInvoke(itfAR);
            UIHelper.BeginInvoke(() =>
            {
                if (result)
                {
                    //搜索列表
                    foreach (IResponse response in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                    {
                        if (response is ST_HWNTP_NEW_NOTICE_MSG)
                        {
                            // A notice of type 1 means no diagnosis has been generated for this
                            // record yet, so the user is told and nothing is opened.
                            if ((response as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                            {
                                IsBusy = false;
                                UIHelper.ShowTips("该故障当前没有生成诊断信息！");
                                return;
                            }
                        }
                        else if (response is HWNTP_GET_DIAGNOSIS_DATA_RESPONSE)
                        {
                            var response1 = response as HWNTP_GET_DIAGNOSIS_DATA_RESPONSE;
                            // Results 1 and 2 report a failed fetch. The method returns before
                            // IsBusy is cleared.
                            if (response1.nResult == 1 || response1.nResult == 2)
                            {
                                UIHelper.ShowTips("获取诊断信息失败！");
                                return;
                            }
                            Int16 winfieldID = TcpProvider.Instance.WindFieldID;
                            // Stores the rebuilt record in tmpdiagnosisfile, which
                            // OpenDiagnosisWindow reads next. It must be set before that call.
                            tmpdiagnosisfile = TcpProvider.Instance.BuildFormIDList(response1.stRecordInfo, winfieldID);
                            OpenDiagnosisWindow();
                        }
                    }
                }
                else
                {
                    UIHelper.ShowTips("与服务器通信失败！");
                }
                IsBusy = false;
                UIHelper.InvalidateRequerySuggested();
            });
        }
        /// <summary>
        /// Requires tmpdiagnosisfile and SelectedFile to be set. It sets the summary, writes the
        /// detail file, fills DiagnosisDetailsWindowViewModel.Instance, and then shows the dialog
        /// modally.
        /// </summary>
        public void OpenDiagnosisWindow()
        {
            // Uses the record's ResultID1 as the table key for both the summary and the detail
            // text.
            int resultid = tmpdiagnosisfile.ResultID1;
            //显示诊断简介
            string str = string.Empty;
            DiagnosisTxt dt;
            if (!Instance.DiagnosisTable.TryGetValue(resultid, out dt))
            {
                str = string.Format("未知诊断(ResultID:{0})", resultid);
            }
            else
            {
                str = dt.resume;
            }
            tmpdiagnosisfile.DgnssAbstract = str;
            string value = string.Empty;
            try
            {
                //文件存放路径
                Directory.CreateDirectory(tmpdiagnosisfile.AnalyticFilePath);

                // An unknown id writes no file and marks both the rebuilt record and the selected
                // row with CheckFlag 0. In that case the dialog shows the placeholder text as its
                // analysis.
                if (!Instance.DiagnosisTable.TryGetValue(resultid, out dt))
                {
                    value = string.Format("未知诊断(ResultID:{0})", resultid);
                    tmpdiagnosisfile.CheckFlag = 0;
                    SelectedFile.CheckFlag = 0;
                }
                else
                {
                    value = dt.detail;
                    // The file holds one diagnosis element with the id as an attribute and the
                    // detail text as a child. The serialized bytes go through
                    // EncryptUtil.EncryptOldCfg before being written to AnalyticFileName.
                    XElement xe = new XElement("diagnosis", new XAttribute("id", resultid), new XElement("detail", value));
                    XDocument xd = new XDocument(xe);
                    string xeStr = tmpdiagnosisfile.AnalyticFileName;
                    MemoryStream ms = new MemoryStream();
                    xd.Save(ms);
                    byte[] data = EncryptUtil.EncryptOldCfg(ms.ToArray());
                    File.WriteAllBytes(xeStr, data);
                    ms.Close();
                    // CheckFlag 1 on both copies records that a detail file was written for this
                    // record.
                    tmpdiagnosisfile.CheckFlag = 1;
                    SelectedFile.CheckFlag = 1;
                }
            }
            catch (Exception ex)
            {
                // Any failure while creating the folder or writing the file is logged, and both
                // flags are set to 0. The dialog still opens with whatever text was found.
                SingletonLogger.Instance.Error(ex.Message);
                tmpdiagnosisfile.CheckFlag = 0;
                SelectedFile.CheckFlag = 0;
            }
            DiagnosisDetailsWindowViewModel.Instance.VeracityStr = tmpdiagnosisfile.SelfEstimateStr1;

            DiagnosisDetailsWindowViewModel.Instance.TitleStr = tmpdiagnosisfile.DgnssAbstract;

            // A HandleFlag of 1 means handled; every other value counts as untreated. Untreated is
            // always the opposite of IsHandled.
            DiagnosisDetailsWindowViewModel.Instance.IsHandled = tmpdiagnosisfile.HandleFlag == 1 ? true : false;
            DiagnosisDetailsWindowViewModel.Instance.Untreated = !DiagnosisDetailsWindowViewModel.Instance.IsHandled;
            DiagnosisDetailsWindowViewModel.Instance.FeedbackStr = string.Empty;
            // Indents each line of the detail text by eight spaces and converts line breaks to
            // CRLF. For example, "a\nb" becomes "        a\r\n        b".
            string v = value.Replace("\n", "\r\n        ");
            v = "        " + v;
            DiagnosisDetailsWindowViewModel.Instance.AnalyseStr = v;

            DiagnosisDetailsWindowViewModel.Instance.IntllgntDgnssFile = tmpdiagnosisfile;

            // The dialog is owned by the main window and bound to the shared details view-model.
            // ShowDialog blocks until it closes.
            UIHelper.IfApplication(() =>
            {
                DiagnosisDetailsWindow dlg = new DiagnosisDetailsWindow();

                dlg.Owner = Application.Current.MainWindow;
                dlg.DataContext = DiagnosisDetailsWindowViewModel.Instance;

                //打开“诊断信息查看”窗口
                dlg.ShowDialog();
            });
        }
    }
}
