/*
 * Backs a WPF list of recorded wave files. It turns the chosen device, file type and time range
 * into a file-list request to CldTcpProvider, waits for the reply on a thread-pool thread, and
 * rebuilds Files on the UI thread. Every server exchange follows the same pattern: send a message,
 * keep its id, run SearchRespInList for that id through a delegate's BeginInvoke, then read the
 * matching ResponseList in the completion callback. A selected row is either passed to an external
 * analysis program, after its data is downloaded if no local copy exists, or used to fetch
 * diagnosis data shown in a modal details window. startDateTime and endDateTime are shared by the
 * first query, later queries and their completion handling.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using System.Xml.Linq;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Controls.Primitives;
using Zaltetec.Monitoring.View.Views;
using Zaltetec.Monitoring.Controls;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// View model for the file-list page. The IFanProvider is handed to HWViewModelBase, while the
    /// query code itself goes through the TcpProvider and CldTcpProvider singletons.
    /// </summary>
    public class FileListViewModel : HWViewModelBase
    {
        public FileListViewModel(IFanProvider provider)
            : base(provider)
        {
            // Starts with the one-day label, one of the three fixed labels that OnQuery's switch
            // turns into a start and end time.
            DateTimeStr = "一天内";
        }

        #region 私有变量

        /// <summary>
        /// Type code sent with each query. -1 means all types and matches the "所有" entry; the
        /// SelectedType setter keeps this code in step with the chosen label.
        /// </summary>
        private sbyte selectedTypeId = -1;
        /// <summary>
        /// Set when SearchRespInList returns false for a file-list request, and cleared before each
        /// new request.
        /// </summary>
        bool comFail = false;
        //查询失败
        bool querryFail = false;
        //下载失败
        bool fileComFail = false;
        //失败原因
        string fileFailReason = null;
        // 录波文件列表
        ObservableCollection<FileListModel> files = new ObservableCollection<FileListModel>();
        /// <summary>
        /// Mirrors the busy state. The IsBusy setter also copies it to
        /// MainWindowViewModel.Instance, and CanQuery reads it.
        /// </summary>
        bool isBusy = false;
        /// <summary>
        /// Set to true whenever the device, type or time range selection changes.
        /// </summary>
        bool canquerry = true;
        /// <summary>
        /// Raw row count; the FileNum getter caps the value it reports at 5000.
        /// </summary>
        int fileNum = 0;
        //风场ID
        short winfieldID = -1;
        //是否按时间查询
        bool bqueryByTime = false;
        /// <summary>
        /// Marks a cut-off result. It is set by result code 3 in the first query, or in
        /// QueryComplete by a reply that holds more than 5000 records.
        /// </summary>
        bool is2000 = false;
        //查询开始时间
        private DateTime startDateTime;
        //查询结束时间
        private DateTime endDateTime;
        #endregion

        #region 属性

        /// <summary>
        /// 获取文件列表通信异常标志
        /// </summary>
        public bool ComFail
        {
            get
            {
                return comFail;
            }

            set
            {
                if (comFail != value)
                {
                    comFail = value;
                    // NotifyPropertyChanged takes an expression naming the property, and it is
                    // raised only when the value really changes.
                    NotifyPropertyChanged(() => ComFail);
                }
            }
        }

        /// <summary>
        /// 获取文件列表失败标志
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
        /// 文件下载异常标志
        /// </summary>
        public bool FileComFail
        {
            get
            {
                return fileComFail;
            }

            set
            {
                if (fileComFail != value)
                {
                    fileComFail = value;
                    NotifyPropertyChanged(() => FileComFail);
                }
            }
        }

        /// <summary>
        /// 文件失败原因
        /// </summary>
        public string FileFailReason
        {
            get
            {
                return fileFailReason;
            }

            set
            {
                if (FileFailReason != value)
                {
                    fileFailReason = value;
                    NotifyPropertyChanged(() => FileFailReason);
                }

            }
        }

        /// <summary>
        /// 获取文件列表数超过2000标志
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
        /// 获取到的文件数目
        /// </summary>
        public int FileNum
        {
            get
            {
                // The getter caps the reported count, so a stored 5001 reads as 5000; the setter
                // stores the value uncapped and notifies only on change.
                if(fileNum > 5000)
                {
                    return 5000;
                }
                else
                {
                    return fileNum;
                }
            }
            set
            {
                if (fileNum != value)
                {
                    fileNum = value;
                    NotifyPropertyChanged(() => FileNum);
                }
            }
        }
         string queryDevice;
         /// <summary>
         /// 查询设备
         /// </summary>
         public string QueryDevice
         {
             get
             {
                 return queryDevice;
             }
             set
             {
                 // Unlike the flag setters above, this setter and the other Query* setters notify
                 // on every assignment, even when the text is the same. Building QueryTime piece
                 // by piece with += therefore raises one notification per piece.
                 queryDevice = value;
                 NotifyPropertyChanged(() =>QueryDevice); 
             }
         }
         string queryTime;
         /// <summary>
         /// 查询时间
         /// </summary>
         public string QueryTime
         {
             get
             {
                 return queryTime;
             }
             set
             {
                 queryTime = value;
                 NotifyPropertyChanged(() => QueryTime);
             }
         }
         string queryEvents;
         /// <summary>
         /// 查询类型
         /// </summary>
         public string QueryEvents
         {
             get
             {
                 return queryEvents;
             }
             set
             {
                 queryEvents = value;
                 NotifyPropertyChanged(() => QueryEvents);
             }
         }

         /// <summary>
         /// When true, OnQuery returns at once without touching any state.
         /// </summary>
         public bool StopCommand = false;

         /// <summary>
         /// When true, OnUserDefine ignores its parameter and leaves DateTimeStr unchanged.
         /// </summary>
         public bool CancelUserDefine = false;
         /// <summary>
         /// 查询时间
         /// </summary>
         string dateTimeStr;
         /// <summary>
         /// Holds either one of the labels "一天内", "一周内", "一月内" or a "start 到 end" range text, which
         /// OnQuery parses when a query runs. The setter raises no change notification.
         /// </summary>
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
        /// 波形录波列表
        /// </summary>
        public ObservableCollection<FileListModel> Files
        {
            get
            {
                return files;
            }
            // The completion callbacks always assign a new collection here rather than adding to
            // the old one, so the notification is for Files itself.
            set
            { 
                files = value; 
                NotifyPropertyChanged(() => Files);
            }
        }

        /// <summary>
        /// 录波类型集
        /// </summary>
        public List<string> FileType
        {
            // Each read builds a new list and also resets SelectedType to "所有", so binding to this
            // property resets the type filter to all.
            get
            {
                var list = new List<string>() { "所有", "故障录波",
                    "电网故障", "flash录波", "示波器数据",
                "频谱数据"};
                SelectedType = list[0];
                return list;
            }
        }

        /// <summary>
        /// 录波文件的类型
        /// </summary>
        private string selectedType;
        /// <summary>
        /// 选项的录波的文件类型
        /// </summary>
        public string SelectedType
        {
            get
            {
                return selectedType;
            }
            set
            {
                if (selectedType != value)
                {
                    canquerry = true;
                    selectedType = value;
                    // Labels map to the type codes sent in the request: "故障录波" 1, "电网故障" 2,
                    // "flash录波" 103, "示波器数据" 104 and "频谱数据" 120. "所有" and any unknown label give
                    // -1.
                    switch (selectedType)
                    {
                        case "所有":
                            selectedTypeId = -1;
                            break;
                        case "故障录波":
                            selectedTypeId = 1;
                            break;
                        case "电网故障":
                            selectedTypeId = 2;
                            break;
                        case "flash录波":
                            selectedTypeId = 103;
                            break;
                        case "示波器数据":
                            selectedTypeId = 104;
                            break;
                        case "频谱数据":
                            selectedTypeId = 120;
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
        /// 装置列表
        /// </summary>
        public List<FanModel> Fans
        {
            // Each read builds a fresh list: a placeholder entry first, then every fan in
            // TcpProvider.Instance.Fans. It then resets SelectedFan to that placeholder.
            get
            {
                List<FanModel> list = new List<FanModel>();
                // Fanid 0 is how OnQuery recognises "all devices" and turns it into the -1 fan id
                // of the request.
                list.Add(new FanModel() { Fanid = 0, Name = "所有" });

                for (int i = 0; i < TcpProvider.Instance.Fans.Count; i++)
                {
                    list.Add(TcpProvider.Instance.Fans[i]);
                }
                if (list != null)
                {
                    SelectedFan = list[0];
                }

                return list;
            }
        }

        /// <summary>
        /// 装置通道
        /// </summary>
        private FanModel selectedFan;
        /// <summary>
        /// 选项的装置
        /// </summary>
        public FanModel SelectedFan
        {
            get
            {
                return selectedFan;
            }
            set
            {
                if (selectedFan != value)
                {
                    selectedFan = value;
                    canquerry = true;
                    NotifyPropertyChanged(() => SelectedFan);
                }
            }
        }

        /// <summary>
        /// 选项的录波文件
        /// </summary>
        private FileListModel selectedFile;
        /// <summary>
        /// 选项的录波文件
        /// </summary>
        public FileListModel SelectedFile
        {
            get
            {
                return selectedFile;
            }
            set
            {
                selectedFile = value;
                NotifyPropertyChanged(() => SelectedFile);
            }
        }

        /// <summary>
        /// 查询忙标志
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // The main window's busy flag is written first, and this setter notifies on every
                // assignment. Requests set busy through here, except QueryFromEvent, which sets
                // only the main window flag.
                MainWindowViewModel.Instance.IsBusy = value;
                isBusy = value;
                NotifyPropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        private string info;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Info
        {
            get
            {
                return info;
            }
            set
            {
                info = value;
                NotifyPropertyChanged(() => Info);
            }
        }
        #endregion

        #region 命令

        /// <summary>
        /// 查看智能诊断
        /// </summary>
        private ICommand diagnosisCmd;
        /// <summary>
        /// 查看智能诊断
        /// </summary>
        public ICommand DiagnosisCmd
        {
            get
            {
                if (diagnosisCmd == null)
                {
                    // Commands are created on first read and then reused. Only QuerryCmd has a
                    // CanExecute check.
                    diagnosisCmd = new RelayCommand(OnDiagnosisCmd);
                }
                return diagnosisCmd;
            }
        }

        /// <summary>
        /// 下载诊断信息
        /// </summary>
        private ICommand downloadMaintainCmd;
        /// <summary>
        /// 下载诊断信息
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
        /// 查询录波文件
        /// </summary>
        private ICommand querryCmd;
        /// <summary>
        /// 查询录波文件
        /// </summary>
        public ICommand QuerryCmd
        {
            get
            {
                if (querryCmd == null)
                {
                    // CanQuery disables the query command while a request is in progress. The
                    // file-list callbacks call UIHelper.InvalidateRequerySuggested after clearing
                    // IsBusy, so the check runs again.
                    querryCmd = new RelayCommand(OnQuery, CanQuery);
                }
                return querryCmd;
            }
        }

        /// <summary>
        /// 波形分析
        /// </summary>
        private ICommand waveAnalysisCmd;
        /// <summary>
        /// 波形分析
        /// </summary>
        public ICommand WaveAnalysisCmd
        {
            get
            {
                if (waveAnalysisCmd == null)
                {

                    waveAnalysisCmd = new RelayCommand(OnWaveAnalysisCmd);
                }
                return waveAnalysisCmd;
            }
        }

        /// <summary>
        /// 近期录波查询
        /// </summary>
        private ICommand recentCmd;
        /// <summary>
        /// 近期录波查询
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
        /// 用户自定义查询
        /// </summary>
        private ICommand userDefineCmd;
        /// <summary>
        /// 用户自定义查询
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
        /// 跳转到事后分析
        /// </summary>
        private ICommand jumpToEventCmd;
        /// <summary>
        /// 跳转到事后分析
        /// </summary>
        public ICommand JumpToEventCmd
        {
            get
            {
                if (jumpToEventCmd == null)
                {

                    jumpToEventCmd = new RelayCommand(OnJumpToEvent);
                }
                return jumpToEventCmd;
            }
        }

        /// <summary>
        /// 打开文件或文件目录
        /// </summary>
        private ICommand openCmd;
        /// <summary>
        /// 打开文件或文件目录
        /// </summary>
        public ICommand OpenCmd
        {
            get
            {
                if (openCmd == null)
                {
                    openCmd = new RelayCommand(OnOpen);
                }
                return openCmd;
            }
        }

        #endregion

        #region 命令绑定函数

        /// <summary>
        /// 近期录波查询
        /// </summary>
        /// <param name="obj">command parameter</param>
        private void OnRecent(object obj)
        {
            int pos;//位置
            // The parameter is expected as a string such as "0". Anything that does not parse as
            // an integer is ignored, and DateTimeStr stays as it was.
            if (!int.TryParse(obj as string, out pos))
            {
                return;
            }

            // 0, 1 and 2 select one day, one week and one month; any other integer falls back to
            // one day.
            switch (pos)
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
        /// 用户自定义查询
        /// </summary>
        /// <param name="obj">command parameter</param>
        public void OnUserDefine(object obj)
        {
            if (CancelUserDefine == true)
            {
                return;
            }
            // The text is stored unchanged and parsed later by the default branch of OnQuery's
            // switch, which expects "start 到 end". A parameter that is not a string stores null.
            string pos = obj as string;
            DateTimeStr = pos;
            canquerry = true;
        }

        /// <summary>
        /// 跳转到【事后分析 > 历史事件】
        /// </summary>
        /// <param name="obj">command parameter</param>
        public void OnJumpToEvent(object obj)
        {
        }

        /// <summary>
        /// 单击按钮【查看智能诊断】
        /// </summary>
        /// <param name="obj">command parameter</param>
        public void OnDiagnosisCmd(object obj)
        {
            // This has an effect only when a fault-record row is selected; see DiagnosisShow.
            DiagnosisShow();
        }

        /// <summary>
        /// 单击按钮【下载诊断信息】
        /// </summary>
        /// <param name="obj">command parameter</param>
        public void OnDownloadMaintain(object obj)
        {

        }

        /// <summary>
        ///  从事件列表中跳转
        /// </summary>
        public void QueryFromEvent(byte fanid, String fanname, DateTime starttime, DateTime endtime)
        {
            try
            {
                // The summary fields are filled from the passed range. startDateTime and
                // endDateTime are left unchanged by this method.
                QueryDevice = fanname;
                QueryTime = "";
                QueryTime += starttime.ToString("yyyy-MM-dd HH:mm:ss");
                QueryTime += " 到 ";
                QueryTime += endtime.ToString("yyyy-MM-dd HH:mm:ss");
                QueryEvents = "所有文件";
                Is2000 = false;

                // Requests up to 5000 records for one fan across all types (-1) in the given
                // range. The reply goes to QueryComplete, the same callback used by a manual
                // query.
                var msgId = (uint)CldTcpProvider.Instance.SendGetFileListMsg(
                    starttime,
                    endtime,
                    fanid,
                    -1,
                    TcpProvider.Instance.WindFieldID,
                    5000,
                    0);
                // SearchRespInList runs on a thread-pool thread through the delegate's
                // BeginInvoke. The message id is passed as the async state so the callback can
                // look up the reply.
                Func<uint, bool> searchRespInList = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
                searchRespInList.BeginInvoke(msgId, QueryComplete, msgId);
                // Only the main window's busy flag is set here. This view model's isBusy keeps its
                // value until QueryComplete sets IsBusy to false.
                MainWindowViewModel.Instance.IsBusy = true;
            }
            catch { }

        }

        /// <summary>
        /// 添加录波查询条件
        /// </summary>
        public void QueryFirstTime()
        {
            // Runs the opening query for all devices (-1) and all types (-1). The range runs from
            // the time HopeTools converts from -1 up to now, and at most 200 records are
            // requested. ComFail is cleared before sending.
            QueryDevice = "所有设备";
            QueryEvents = "所有文件";
            ComFail = false;
            var msgId = (uint)CldTcpProvider.Instance.SendGetFileListMsg(
                HopeTools.ConvertInt2DateTime(-1),
                DateTime.Now,
                -1,
                -1,
                TcpProvider.Instance.WindFieldID,
                200,
                0);
            Func<uint, bool> searchRespInList = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
            // Unlike later queries, the reply goes to QueryFirstTimeComplete, which keeps only 20
            // rows and derives the time range from them.
            searchRespInList.BeginInvoke(msgId, QueryFirstTimeComplete, msgId);
            IsBusy = true;
        }

        /// <summary>
        /// 第一次查询录波文件完毕
        /// </summary>
        /// <param name="itfAR"></param>
        private void QueryFirstTimeComplete(IAsyncResult itfAR)
        {
            // The IAsyncResult from a delegate BeginInvoke is a remoting AsyncResult, and its
            // AsyncDelegate is the same Func. EndInvoke therefore collects SearchRespInList's
            // return value here, on the callback thread.
            var ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            var searchList = (Func<uint, bool>)ar.AsyncDelegate;
            bool files = searchList.EndInvoke(itfAR);
            // 根据查询结果更新界面,需要在UI线程里执行
            UIHelper.BeginInvoke(
                () =>
                {
                    if (files)
                    {
                        // The reply list is looked up by the message id stored as async state. A
                        // notice with nNoticeType 1 shows a tip, sets the count to zero and
                        // returns before the final requery call.
                        foreach (IResponse response in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                        {
                            if (response is ST_HWNTP_NEW_NOTICE_MSG)
                            {
                                if ((response as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                                {
                                    UIHelper.ShowTips("获取录波文件失败！");
                                    FileNum = 0;
                                    IsBusy = false;
                                    return;
                                }
                            }
                            else if (response is HWNTP_GET_FAULTOSC_LIST_RESPONSE)
                            {
                                var re = response as HWNTP_GET_FAULTOSC_LIST_RESPONSE;
                                // Result codes 1 and 2 set QuerryFail, but the records in the
                                // reply are still listed below.
                                if (re.nRecordResult == 1 || re.nRecordResult == 2)
                                {
                                    QuerryFail = true;
                                }
                                var list = new List<FileListModel>();
                                int i = 1;
                                // Only the first 20 records are shown, numbered from 1. For a
                                // reply with 200 records, i stops at 21 and list.Count is 20.
                                foreach (var item in re.astRecord)
                                {
                                    if (i > 20)
                                    {
                                        break;
                                    }
                                    var m = TcpProvider.Instance.BuildFormFileList(item);
                                    m.Index = i;
                                    m.WaveRecord = item;
                                    list.Add(m);
                                    i++;
                                }
                                // The shown range starts at the last kept row's time and ends now.
                                // DateTimeStr gets the same range as "yyyy-MM-dd HH:mm 到
                                // yyyy-MM-dd HH:mm", a form OnQuery's default branch can parse
                                // back, so querying without changing the range reuses it.
                                if (list.Count > 0)
                                {
                                    QueryTime = "";
                                    QueryTime += list[list.Count - 1].Datetime;
                                    QueryTime += " 到 ";
                                    QueryTime += System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    var date = "";
                                    date += list[list.Count - 1].Rawdatetime.ToString("yyyy-MM-dd HH:mm");
                                    date += " 到 ";
                                    date += System.DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                                    startDateTime = list[list.Count - 1].Rawdatetime;
                                    endDateTime = System.DateTime.Now;
                                    DateTimeStr = date;
                                }
                                else
                                {
                                    // With no rows, the fixed start time written here is used for
                                    // both the summary and DateTimeStr, and the end is now.
                                    QueryTime = "";
                                    QueryTime += "2000-01-01 00:00:00";
                                    QueryTime += " 到 ";
                                    QueryTime += System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    var date = "";
                                    date += "2000-01-01 00:00";
                                    date += " 到 ";
                                    date += System.DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                                    startDateTime = System.DateTime.Parse("2000-01-01 00:00:00");
                                    endDateTime = System.DateTime.Now;
                                    DateTimeStr = date;
                                }
                                Files = new ObservableCollection<FileListModel>(list);
                                FileNum = list.Count;
                                // Here Is2000 comes from result code 3, not from counting rows.
                                Is2000 = re.nRecordResult == 3;
                                // The wind field id from the reply is kept for the later file-data
                                // request in OnWaveAnalysisCmd.
                                winfieldID = re.nWindFieldID;
                            }
                        }
                    }
                    else
                    {
                        // SearchRespInList returned false. This is treated as a communication
                        // failure and shown with a zero count.
                        ComFail = true;
                        FileNum = 0;
                    }
                    IsBusy = false;
                    // Reached on every path that does not return early, so the query command's
                    // CanExecute is checked again once IsBusy is false.
                    UIHelper.InvalidateRequerySuggested();
                });
        }

        /// <summary>
        /// 单击按钮【查询】
        /// </summary>
        /// <param name="obj">command parameter</param>
        public void OnQuery(object obj)
        {

            if (StopCommand == true)
            {
                return;
            }
            //记录查询时间
            var tempstartdate = startDateTime;
            // The current range and summary texts are saved so they can be restored if the new
            // range is empty or reversed.
            var tempenddate = endDateTime;

            var tempQueryDevice = QueryDevice;
            var tempQueryEvents = QueryEvents;
            var tempQueryTime = QueryTime;

            // SelectedFan must not be null here; the Fans getter sets it to the placeholder entry
            // whenever the list is read.
            if (SelectedFan.Name == "所有")
            {
                QueryDevice = "所有设备";
            }
            else
            {
                QueryDevice = SelectedFan.Name;
            }

            // The three fixed labels count back from now. For "一月内" AddMonths(-1) is used, so the
            // span follows the calendar month rather than a fixed number of days.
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
                    // Any other text must be "start 到 end" with one space on each side of "到". An
                    // atPosition below 1 means the separator is missing or comes first, and that
                    // text is rejected.
                    int atPosition = DateTimeStr.IndexOf("到");
                    if (atPosition < 1)
                    {
                        UIHelper.ShowTips("时间格式不正确！");
                        return;
                    }
                    // The start text ends one character before "到", and the end text begins two
                    // characters after it, so the spaces are dropped. For a 16-character start
                    // such as "yyyy-MM-dd HH:mm", "到" is at index 17, the start is Substring(0,
                    // 16) and the end is Substring(19, Length - 19).
                    string startDateString = DateTimeStr.Substring(0, atPosition - 1);
                    string endDateString = DateTimeStr.Substring(atPosition + 2, DateTimeStr.Length - atPosition - 2);

                    // TryParse writes straight into the startDateTime field, so the field changes
                    // before the range check below.
                    if (!DateTime.TryParse(startDateString, out startDateTime))
                    {
                        UIHelper.ShowTips("时间格式不正确！");
                        return;
                    }
                    // The literal "当前时间" as the end text means the current time.
                    if (endDateString == "当前时间")
                    {
                        endDateTime = DateTime.Now;
                    }
                    else
                    {
                        if (!DateTime.TryParse(endDateString, out endDateTime))
                        {
                            UIHelper.ShowTips("时间格式不正确！");
                            return;
                        }
                    }
                    break;
            }

            QueryTime = "";
            QueryTime += startDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            QueryTime += " 到 ";
            QueryTime += endDateTime.ToString("yyyy-MM-dd HH:mm:ss");


            if (SelectedType == "所有")
            {
                QueryEvents = "所有文件";
            }
            else
            {
                QueryEvents = SelectedType;
            }

            // An empty or reversed range restores every saved value, so the screen keeps
            // describing the previous query, and nothing is sent.
            if (startDateTime >= endDateTime)
            {
                startDateTime = tempstartdate;
                endDateTime = tempenddate;
                QueryDevice = tempQueryDevice;
                QueryEvents = tempQueryEvents;
                QueryTime = tempQueryTime;
                UIHelper.ShowTips("开始时间必须早于结束时间！");
                return;
            }

            //FanID传-1查询所有装置
            short fanID = -1;
            // The placeholder fan with Fanid 0 becomes -1, meaning all devices; any other id is
            // cast to short.
            if (SelectedFan.Fanid != 0)
            {
                fanID = (short)SelectedFan.Fanid;
            }

            // Flags and old rows are cleared before sending, so the list stays empty while the
            // request runs.
            ComFail = false;
            QuerryFail = false;
            Is2000 = false;
            Files.Clear();
            Info = "正在获取文件列表...";

            // Asks for 5001 records. If the reply really holds more than 5000, QueryComplete
            // reaches the 5001st record, sets Is2000 and stops.
            var msgId = (uint)CldTcpProvider.Instance.SendGetFileListMsg(
                startDateTime,
                endDateTime,
                fanID,
                selectedTypeId,
                TcpProvider.Instance.WindFieldID,
                5001,
                0);
            Func<uint, bool> searchRespInList = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
            searchRespInList.BeginInvoke(msgId, QueryComplete, msgId);
            IsBusy = true;
        }

        /// <summary>
        /// 是否可以查询
        /// </summary>
        /// <param name="obj">command parameter</param>
        private bool CanQuery(object obj)
        {
            // A query is allowed only while no request is marked busy.
            return !IsBusy;
        }

        /// <summary>
        /// 查询录波文件完毕
        /// </summary>
        /// <param name="itfAR"></param>
        private void QueryComplete(IAsyncResult itfAR)
        {
            // Reply handling matches QueryFirstTimeComplete, except that up to 5000 rows are kept
            // and the time range is the one the request set.
            var ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            var searchList = (Func<uint, bool>)ar.AsyncDelegate;
            bool files = searchList.EndInvoke(itfAR);
            // 根据查询结果更新界面,需要在UI线程里执行
            UIHelper.BeginInvoke(
                () =>
                {
                    if (files)
                    {
                        // The same lookup by message id serves both OnQuery and QueryFromEvent
                        // requests.
                        foreach (IResponse response in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                        {
                            if (response is ST_HWNTP_NEW_NOTICE_MSG)
                            {
                                if ((response as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                                {
                                    UIHelper.ShowTips("获取录波文件失败！");
                                    FileNum = 0;
                                    IsBusy = false;
                                    return;
                                }
                            }
                            else if (response is HWNTP_GET_FAULTOSC_LIST_RESPONSE)
                            {
                                var re = response as HWNTP_GET_FAULTOSC_LIST_RESPONSE;
                                if (re.nRecordResult == 1 || re.nRecordResult == 2)
                                {
                                    QuerryFail = true;
                                }
                                var list = new List<FileListModel>();
                                int i = 1;
                                foreach (var item in re.astRecord)
                                {
                                    // Is2000 was cleared before the request, so it turns true only
                                    // when a 5001st record is reached; the list then holds exactly
                                    // 5000 rows.
                                    if (i > 5000)
                                    {
                                        Is2000 = true;
                                        break;
                                    }
                                    var m = TcpProvider.Instance.BuildFormFileList(item);
                                    m.Index = i;
                                    m.WaveRecord = item;
                                    list.Add(m);
                                    i++;
                                }
                                // With 5000 rows, index 4999 is the last row kept. Its time
                                // replaces the start shown in QueryTime, while the current
                                // endDateTime stays as the end.
                                if (Is2000)
                                {
                                    QueryTime = "";
                                    QueryTime += list[4999].Datetime;
                                    QueryTime += " 到 ";
                                    QueryTime += endDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                Files = new ObservableCollection<FileListModel>(list);
                                FileNum = list.Count;
                                winfieldID = re.nWindFieldID;
                            }
                        }
                    }
                    else
                    {
                        ComFail = true;
                        FileNum = 0;
                    }
                    IsBusy = false;
                    UIHelper.InvalidateRequerySuggested();
                });
        }

        /// <summary>
        /// 单击按钮【波形分析】
        /// </summary>
        /// <param name="obj">command parameter</param>
        private void OnWaveAnalysisCmd(object obj)
        {
            if (SelectedFile == null)
            {
                return;
            }
            // A download is needed when the row has no local FileName or its DataFileName does not
            // exist on disk; otherwise the existing file is opened at once.
            if (String.IsNullOrWhiteSpace(SelectedFile.FileName) || !File.Exists(SelectedFile.DataFileName))
            {
                Info = "正在下载文件...";

                // The data is requested by the row's FileID and the wind field id saved from the
                // last list reply.
                var msgId = (uint)CldTcpProvider.Instance.SendGetFileDataMsg(SelectedFile.FileID, winfieldID, 0);
                Func<uint, bool> searchRespInList = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
                // The async state carries both the message id and the row's WaveRecord, which
                // DownloadComplete reads back as elements 0 and 1 of the array.
                searchRespInList.BeginInvoke(msgId, DownloadComplete, new object[] { msgId, SelectedFile.WaveRecord });
                IsBusy = true;
            }
            else
            {
                OpenWaveFile();
            }
        }

        /// <summary>
        /// 打开波形文件
        /// </summary>
        private void OpenWaveFile()
        {
            //判断当前进程是否已有解析程序
            var ps = Process.GetProcesses();
            // Only the first process named "hopeInsight" is killed, so at most one running copy is
            // closed before a new one starts.
            foreach (var p in ps)
            {
                if ("hopeInsight" == p.ProcessName)
                {
                    p.Kill();
                    break;
                }
            }
            // The program path is the hopeInsight subfolder of the application's startup folder.
            string dllPath = String.Format(@"{0}\hopeInsight\hopeInsight.exe", System.Windows.Forms.Application.StartupPath);
            // This local named info hides the info field behind the Info property for the rest of
            // this method.
            var info = new ProcessStartInfo(dllPath);
            var sb = new StringBuilder();
            // SelectedFile is read at this point, not when a download started, so the fan values
            // come from the row selected now.
            var fanmodel = SelectedFile.FanModel;
            // The program receives six comma-separated values: fan type, protocol version, wind
            // field id, fan id, fan name and user role.
            sb.AppendFormat("{0},{1},{2},{3},{4},{5}", fanmodel.FanType, fanmodel.ProtocolVer, TcpProvider.Instance.WindFieldID, fanmodel.Fanid, fanmodel.Name, CldTcpProvider.Instance.UserRole);
            info.Arguments = sb.ToString();
            try
            {
                Process process = Process.Start(info);
                // Polls every 100 ms until the tool has a main window or has exited, because the
                // file name is delivered to that window. This blocks the calling thread, and it
                // has no time limit.
                while (!process.HasExited && process.MainWindowHandle == IntPtr.Zero)
                {
                    Thread.Sleep(100);
                }
                if (process.HasExited)
                {
                    return;
                }
                // For file types below 100, the last three characters of DataFileName are replaced
                // with "chn", so "rec.xyz" becomes "rec.chn". Other types pass DataFileName
                // unchanged.
                string fileName = SelectedFile.nFiletype < 100 ? SelectedFile.DataFileName.Substring(0, SelectedFile.DataFileName.Length - 3) + "chn" : SelectedFile.DataFileName;
                // The file name and the numeric file type are sent to the main window handle found
                // by the wait loop.
                WPF.DazzleUI2.Util.WindowBehaviorHelper.SendMessage(process.MainWindowHandle, fileName, (uint)SelectedFile.nFiletype);
                
            }
            catch (Exception ex)
            {
                // Any failure while starting or messaging the program is logged, not shown to the
                // user.
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// 单击按钮【打开文件】或【打开文件目录】
        /// </summary>
        /// <param name="obj">command parameter</param>
        private void OnOpen(object obj)
        {
            var str = obj as string;
            // The parameter "0" opens the file in the analysis program. Any other value opens
            // Explorer with the data file selected. Both paths need SelectedFile to be set.
            if (str == "0")
            {
                OpenWaveFile();
            }
            else
            {
                // Explorer's "/e,/select," switch opens the containing folder with the given file
                // highlighted.
                Process.Start(new ProcessStartInfo("Explorer.exe") { Arguments = "/e,/select," + SelectedFile.DataFileName });
            }

        }

        /// <summary>
        /// 下载文件数据完成
        /// </summary>
        /// <param name="itfAR"></param>
        private void DownloadComplete(IAsyncResult itfAR)
        {
            var ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            var searchList = (Func<uint, bool>)ar.AsyncDelegate;
            // This runs on the thread that finished SearchRespInList. The early failure branches
            // below set FileFailReason, FileComFail and IsBusy from here without dispatching.
            bool result = searchList.EndInvoke(itfAR);
            if (!result)
            {
                FileFailReason = "文件下载失败";
                FileComFail = true;
                IsBusy = false;
                return;
            }
            // The async state is the object array built in OnWaveAnalysisCmd; element 0 is the
            // message id.
            var response = CldTcpProvider.Instance.ResponseList[(uint)((object[])ar.AsyncState)[0]];
            foreach (var data in response.ResponseList)
            {
                if (data is ST_HWNTP_NEW_NOTICE_MSG)
                {
                    if ((data as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                    {
                        FileFailReason = "文件下载失败";
                        FileComFail = true;
                        IsBusy = false;
                        return;
                    }
                }
                else if (data is HWNTP_GET_FAULTOSC_DATA_RESPONSE)
                {
                    var re = data as HWNTP_GET_FAULTOSC_DATA_RESPONSE;
                    // Any non-zero result code is reported as the server being busy.
                    if (re.nRecordResult != 0)
                    {

                        FileFailReason = "服务器忙，请稍候下载";
                        FileComFail = true;
                        IsBusy = false;
                        return;
                    }
                    else
                    {
                        // The reply bytes are wrapped with a row rebuilt from the stored
                        // WaveRecord and saved. A null or empty return from Save is treated as a
                        // failed download.
                        string datafilename = new FileDataModel
                        {
                            ResultCode = re.nRecordResult,
                            FileList = TcpProvider.Instance.BuildFormFileList((ar.AsyncState as object[])[1] as WAVE_RECORD),
                            FileData = re.aucWaveData
                        }.Save();
                        if (!string.IsNullOrEmpty(datafilename))
                        {
                            var tmp = new FileInfo(datafilename);
                            // Only the file-name part of the saved path is stored, through the
                            // selectedFile field, so no SelectedFile notification is raised.
                            // OpenWaveFile then runs on this callback thread and waits here for
                            // the program's window.
                            selectedFile.FileName = tmp.Name;
                            OpenWaveFile();
                        }
                        else
                        {
                            // After a failed save, the tip is shown on the UI thread and FileName
                            // is left unchanged.
                            UIHelper.BeginInvoke(() => UIHelper.ShowTips("文件下载失败！"));
                        }
                        // The busy and failure flags are reset on the UI thread after the program
                        // has started or the failure tip has been queued.
                        UIHelper.BeginInvoke(() =>
                                {
                                    FileComFail = false;
                                    IsBusy = false;
                                });
                        
                    }
                }   
            }
        }

        #endregion

        #region 诊断显示

        /// <summary>
        /// 智能诊断文件
        /// </summary>
        IntllgntDgnssListModel diagnosisfile;
        /// <summary>
        /// 智能诊断文件
        /// </summary>
        public IntllgntDgnssListModel DiagnosisFile
        {
            get
            {
                return diagnosisfile;
            }
            set
            {
                diagnosisfile = value;
                NotifyPropertyChanged(() => DiagnosisFile);
            }
        }


        /// <summary>
        /// 智能诊断文件显示
        /// </summary>
        public void DiagnosisShow()
        {
            //跳转到器件事后分析
            if (SelectedFile != null && SelectedFile.FileType == "故障录波")
            {
                // Only rows whose FileType is "故障录波" send a request; other rows do nothing. The
                // record time is converted with HopeTools.ConvertDateTime2Int and sent with the
                // fan and wind field ids.
                short windfieldid = TcpProvider.Instance.WindFieldID;
                short fanid = SelectedFile.FanID;
                DateTime datetime = SelectedFile.Rawdatetime;
                int timestamp = HopeTools.ConvertDateTime2Int(datetime);
                // The fixed arguments 2 and -1 are sent as written, and the reply is found later
                // by msgId.
                var msgId = (uint)CldTcpProvider.Instance.SendGetDiagnosisDataMsg(windfieldid, fanid, 2, timestamp, -1);
                Func<uint, bool> searchRespInList = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
                searchRespInList.BeginInvoke(msgId, DiagnosisDataComplete, msgId);
                IsBusy = true;
            }
        }

        /// <summary>
        /// 查询智能诊断
        /// </summary>
        ///  <param name="itfAR"></param>
        private void DiagnosisDataComplete(IAsyncResult itfAR)
        {
            var ar = (System.Runtime.Remoting.Messaging.AsyncResult)itfAR;
            var searchList = (Func<uint, bool>)ar.AsyncDelegate;
            // Unlike the file-list callbacks, UI work here is dispatched through this view model's
            // Dispatcher, and each failure branch clears IsBusy itself before returning.
            var result = searchList.EndInvoke(itfAR);
            // 根据查询结果更新界面,需要在UI线程里执行
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (result)
                    {
                        foreach (var response in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                        {
                            if (response is ST_HWNTP_NEW_NOTICE_MSG)
                            {

                                // A notice with nNoticeType 1 is reported as no diagnosis having
                                // been generated for this fault.
                                if ((response as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                                {
                                    IsBusy = false;
                                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "该故障当前没有生成诊断信息！", "提示",
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return;
                                }
                            }
                            else if (response is HWNTP_GET_DIAGNOSIS_DATA_RESPONSE)
                            {
                                var re = response as HWNTP_GET_DIAGNOSIS_DATA_RESPONSE;
                                // Result codes 1 and 2 are failures. This return happens inside
                                // the dispatched action, so the IsBusy reset is done here.
                                if (re.nResult == 1 || re.nResult == 2)
                                {
                                    IsBusy = false;
                                    CommandManager.InvalidateRequerySuggested();
                                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "获取诊断信息失败！", "提示",
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        return;
                                }

                                // The diagnosis record becomes DiagnosisFile before
                                // OpenDiagnosisWindow reads it. That window is modal, so this
                                // dispatched action waits there until the window is closed.
                                short windfieldid = TcpProvider.Instance.WindFieldID;
                                DiagnosisFile = TcpProvider.Instance.BuildFormIDList(re.stRecordInfo, windfieldid);
                                OpenDiagnosisWindow();
                            }
                        }
                    }
                    else
                    {
                        // A false result from SearchRespInList is reported as a communication
                        // failure; IsBusy is cleared just below in both cases.
                        MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "与服务器通信失败！", "提示",
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    IsBusy = false;
                    CommandManager.InvalidateRequerySuggested();
                }));
        }
        /// <summary>
        /// 打开诊断显示窗口
        /// </summary>
        public void OpenDiagnosisWindow() 
        {
            // The first result id picks both the summary and the detail text. An id missing from
            // DiagnosisTable gets a placeholder text that contains the id.
            int resultid = DiagnosisFile.ResultID1;
            string resultAbstract = string.Empty;
            DiagnosisTxt dt;
            if (IntelligentDiagnosisViewModel.Instance.DiagnosisTable.TryGetValue(resultid, out dt))
            {
                resultAbstract = dt.resume;
            }
            else
            {
                resultAbstract = string.Format("未知诊断(ResultID:{0})", resultid);
            }
            DiagnosisFile.DgnssAbstract = resultAbstract;

            string resultDetail = string.Empty;
            // CheckFlag 1 means an encrypted detail file already exists at AnalyticFileName. It is
            // decrypted into a temporary sibling file, read as XML and then deleted.
            if (DiagnosisFile.CheckFlag == 1)
            {
                string analyticFileName = DiagnosisFile.AnalyticFileName;
                int index = analyticFileName.LastIndexOf(".");
                // The name keeps everything up to and including the last dot and adds "dll", so
                // "a.cfg" becomes "a.dll". With no dot, index is -1 and the result is just "dll".
                string analyticFileNameNoExt = analyticFileName.Substring(0, index + 1);
                string dllfilename = analyticFileNameNoExt + "dll";

                // DecryptOldCfgFile reads and decrypts the file at AnalyticFileName. The plain
                // bytes are written to the sibling file, which XDocument.Load then reads by path.
                byte[] desxmlbuffer = EncryptUtil.DecryptOldCfgFile(analyticFileName);
                File.WriteAllBytes(dllfilename, desxmlbuffer);

                //加载XML文件
                XDocument doc = XDocument.Load(dllfilename, LoadOptions.None);
                //查询参数
                var servers = from serverInfo in doc.Descendants("diagnosis")
                              select serverInfo;
                // All "diagnosis" elements are scanned, and the detail of the last one whose id
                // matches is kept. No match leaves the detail empty.
                foreach (XElement server in servers)
                {
                    int id;
                    if (Int32.TryParse(server.Attribute("id").Value, out id))
                    {
                        if (id == resultid)
                        {
                            resultDetail = server.Element("detail").Value;
                        }
                    }
                }
                // The decrypted copy is removed once the detail has been read.
                File.Delete(dllfilename);
            }
            else
            {
                try
                {
                    // Otherwise the detail comes from DiagnosisTable and is written, encrypted, to
                    // AnalyticFileName as a single diagnosis element. CheckFlag then becomes 1, so
                    // the next opening reads that file instead.
                    Directory.CreateDirectory(DiagnosisFile.AnalyticFilePath);
                    if (IntelligentDiagnosisViewModel.Instance.DiagnosisTable.TryGetValue(resultid, out dt))
                    {
                        resultDetail = dt.detail;

                        var root = new XElement("diagnosis", new XAttribute("id", resultid), new XElement("detail", resultDetail));
                        var doc = new XDocument(root);

                        var dllfilename = DiagnosisFile.AnalyticFileName;
                        var ms = new System.IO.MemoryStream();
                        doc.Save(ms);
                        // The document is saved into memory and encrypted with EncryptOldCfg
                        // before writing, so the stored file is not plain XML.
                        var xmlbuffer = EncryptUtil.EncryptOldCfg(ms.ToArray());
                        File.WriteAllBytes(dllfilename, xmlbuffer);
                        ms.Close();
                        DiagnosisFile.CheckFlag = 1;
                    }
                    else
                    {
                        // An unknown id writes no file and leaves CheckFlag at 0. Any I/O or
                        // encryption error is logged and also sets CheckFlag to 0.
                        resultDetail = string.Format("未知诊断(ResultID:{0})", resultid);
                        DiagnosisFile.CheckFlag = 0;
                    }
                }
                catch (Exception e)
                {
                    Log.SingletonLogger.Instance.Error(e.Message);
                    DiagnosisFile.CheckFlag = 0;
                }

            }

            // The details window reads its title, self-estimate text and handled state from this
            // shared instance.
            DiagnosisDetailsWindowViewModel.Instance.VeracityStr = DiagnosisFile.SelfEstimateStr1;
            DiagnosisDetailsWindowViewModel.Instance.TitleStr = DiagnosisFile.DgnssAbstract;

            // HandleFlag 1 marks the diagnosis as handled, and Untreated is always the opposite of
            // IsHandled.
            DiagnosisDetailsWindowViewModel.Instance.IsHandled = (DiagnosisFile.HandleFlag == 1 ? true : false);
            DiagnosisDetailsWindowViewModel.Instance.Untreated = !(DiagnosisDetailsWindowViewModel.Instance.IsHandled);
            DiagnosisDetailsWindowViewModel.Instance.FeedbackStr = string.Empty;

            // Every line of the detail text is indented by eight spaces: "a\nb" becomes eight
            // spaces, "a", CRLF, eight spaces, "b".
            string resultDescriptionStr = resultDetail.Replace("\n", "\r\n        ");
            resultDescriptionStr = "        " + resultDescriptionStr;
            DiagnosisDetailsWindowViewModel.Instance.AnalyseStr = resultDescriptionStr;
            DiagnosisDetailsWindowViewModel.Instance.IntllgntDgnssFile = DiagnosisFile;

            // The shared DiagnosisDetailsWindowViewModel instance is filled before the window is
            // created, and ShowDialog blocks until the user closes it.
            DiagnosisDetailsWindow diagnosisDetailsWindow = new DiagnosisDetailsWindow() { Owner = Application.Current.MainWindow, DataContext = DiagnosisDetailsWindowViewModel.Instance };    
            diagnosisDetailsWindow.ShowDialog();
        }
        #endregion
    }
}
