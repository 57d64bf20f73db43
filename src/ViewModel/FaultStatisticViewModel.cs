/*
 * Fetches fault statistics for one year and period, turns them into table rows, fan columns and
 * totals, and drives every fault chart on the screen. OnQuery sends the request and waits for the
 * reply on a thread-pool thread. QueryComplete then rebuilds state on the UI thread through
 * SetRowColumn, and the Draw* methods fill the Visifire charts registered by the Build* methods.
 * Saving writes either a CSV of the table or PNG chart snapshots placed into an A3 PDF. LoadFaults
 * reads such a CSV back; the loadStatus flag then makes the fan columns come from the file instead
 * of the live provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.HWChannel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using System.Windows.Controls;
using Visifire.Charts;
using System.Windows;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Runtime.Remoting.Messaging;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Zaltetec.Monitoring.View.ViewModel
{
    class FaultStatisticViewModel : HWViewModelBase
    {
        /// <summary>
        /// Shared instance built over TcpProvider.Instance. Chart references, query results and
        /// ranking texts all live on this object, so charts must be registered, and queries run, on
        /// this same instance for saving and drawing to see them.
        /// </summary>
        public static FaultStatisticViewModel Instance = new FaultStatisticViewModel(TcpProvider.Instance);

        #region Comand

        /// <summary>
        /// Each command field is created the first time its property is read and reused afterwards,
        /// so a property always returns the same RelayCommand once built.
        /// </summary>
        private ICommand querryCmd;
        private ICommand recentCmd;
        private ICommand userDefineCmd;
        private ICommand savetocsvCmd;
        private ICommand loadEventCmd;

        #endregion

        #region 属性

        //查询时间段
        private string queryTime;
        // 装载的报表名称
        private string loadFileName;
        //查询的故障记录类型
        private FaultRecordType ftQueryType;
        //查询年份值
        private int ftQueryYear;
        //查询的故障记录索引
        private int ftQueryIndex;
        //起始时间选择
        // 选择框和图表的WPF类型字段按dynamic保存(用法不变)：测试在没有WPF程序集的Mono下运行，WPF类型的字段会使本类无法加载

        private dynamic yearItem;
        private dynamic halfYearItem;
        private dynamic quarterItem;
        private dynamic monthItem;
        private dynamic halfMonthItem;
        //设备，显示方式，显示数据选择
        private dynamic devItem;
        /// <summary>
        /// Its Content text 全部, 内部 or 外部 selects which chart set OnSaveFaults exports when the
        /// display mode is 图形.
        /// </summary>
        private dynamic displayDataItem;
        /// <summary>
        /// Its Content text 表格 sends saving to the CSV writer; 图形 sends it to one of the PDF chart
        /// reports.
        /// </summary>
        private dynamic displayModeItem;
        //是否显示列表头属性
        private bool rowHeaderVisibl;
        //风机列表
        private ObservableCollection<FanModel> fans;
        //保存报表用的风机列表
        private List<FanModel> listfans = new List<FanModel>();

        /// <summary>
        /// OnQuery sets this to null for 全部, or to the first provider fan whose Name matches the
        /// device box. DrawChartOneDevFltNum reads its Fanid and is only called while IsOneDev is
        /// true, which OnQuery sets together with a matched fan.
        /// </summary>
        public FanModel SelectFan = new FanModel();

        //忙状态标志
        private bool isBusy = false;

        //通讯失败标志
        private bool comFail = true;

        //查询失败标志
        private bool querryFail;
     
        //是否显示快速查询按钮
        private bool canquerry = true;
        //读取是否有故障信息为空标志
        private bool isFaultNull = false;

        //装载状态标志
        private bool loadStatus = false;
        //总查询标志
        private bool isAllDev = true;
        //单台查询标志
        private bool isOneDev = false;

        /// <summary>
        /// After any SetRowColumn call the last row is the 总计 aggregate, so Count is 0 only in two
        /// cases: before the first result, or after OnQuery's Clear while a request is still
        /// pending.
        /// </summary>
        private ObservableCollection<Model.FaultStatisticModel> faults = new ObservableCollection<Model.FaultStatisticModel>();

        //柱状图是否显示两个表
        private bool isDevFlt2 = true;

        /// <summary>
        /// Written by the page-2 draw method of each chart family (total, internal, external) from
        /// Fans.Count; read by the save and PDF methods to decide which images exist and where the
        /// pages break.
        /// </summary>
        private bool IsMore50 = false;

        /// <summary>
        /// Set by the page-3 draws when there are more than 100 fans. With 120 fans, IsMore50 and
        /// IsMore100 are true and IsMore150 is false.
        /// </summary>
        private bool IsMore100 = false;

        /// <summary>
        /// Set by the page-4 draws when there are more than 150 fans; that page then holds every
        /// fan from index 150 on, with no upper bound.
        /// </summary>
        private bool IsMore150 = false;

        //外部故障个数
        private int extFaultsNum = 0;
        //故障占比 
        private int extFaultsPercent = 0;
        //内部故障个数
        private int inFaultsNum = 0;
        /// <summary>
        /// While true, OnUserDefine ignores the command, so DateTimeStr keeps its current period
        /// label.
        /// </summary>
        public bool CancelUserDefine = false;

        //是否显示最早时间的提示
        private bool is2000 = false;

        //报表装载按钮
        private bool isLoadBtnEnable = true;
        #endregion

        #region 报表说明属性

        /// <summary>
        /// Ranking texts built by the Draw methods and quoted on the PDF analysis pages. Per-fan
        /// texts look like 'B（9次）、A（5次）。'; per-fault texts list names, followed by
        /// 'name：explanation' blocks.
        /// </summary>
        public string devFltExpln = string.Empty;
        public string fltsExpln = string.Empty;

        //单台故障图表标题名称
        private string oneDevName = "设备";
        /// <summary>
        /// Written by DrawChartOneDevFltNum from the selected fan's top fault rows; read only by
        /// the one-device PDF report.
        /// </summary>
        public string oneDevFltExpln = string.Empty;

        /// <summary>
        /// DevExtFltExpln comes from DisplayExtFltsExpln (top three fans by external count);
        /// extFltsExpln comes from DrawChartExtFltNum (top external fault types).
        /// </summary>
        public string devExtFltExpln = string.Empty;
        public string extFltsExpln = string.Empty;

        /// <summary>
        /// Top three fans by internal fault count, written by DisplayIntFltsExpln after
        /// DevIntFltNumInvert ranks the fans.
        /// </summary>
        public string devIntFltExpln = string.Empty;

        //头3个设备名称
        public string fstDevIntFltName = string.Empty;
        public string sndDevIntFltName = string.Empty;
        public string thdDevIntFltName = string.Empty;

        //设备故障报表头3个
        public string fstDevIntFltExpln = string.Empty;
        public string sndDevIntFltExpln = string.Empty;
        public string thdDevIntFltExpln = string.Empty;

        public string intFltsExpln = string.Empty;
        
        //内部故障报表头3个
        public string fstIntFltName = string.Empty;
        public string sndIntFltName = string.Empty;
        public string thdIntFltName = string.Empty;

        public string fstIntFltExpln = string.Empty;
        public string sndIntFltExpln = string.Empty;
        public string thdIntFltExpln = string.Empty;

        #endregion

        #region 列标题属性

        //故障列列头开关
        private bool devOneMore = true;

        /// <summary>
        /// Set by DevIntFltNumInvert: true only when at least two fans exist. It gates both the
        /// second-device chart and its paragraph in the internal report.
        /// </summary>
        private bool devTwoMore = true;

        /// <summary>
        /// True only when at least three fans exist; it gates the third-device chart and its report
        /// paragraph.
        /// </summary>
        private bool devThreeMore = true;

        /// <summary>
        /// Set by DrawChartIntFltNum when at least one internal fault type exists. The first-fault
        /// chart and its analysis paragraph are skipped while it is false.
        /// </summary>
        private bool fltOneMore = true;

        /// <summary>
        /// True when IntFaults holds at least two rows; it gates the second top-fault chart and
        /// paragraph.
        /// </summary>
        private bool fltTwoMore = true;

        private bool fltThreeMore = true;

        #endregion

        #region 图表统计属性

        //对象
        public FaultStatisticModel DevAllFltNum;

        /// <summary>
        /// Built by SetRowColumn, one count per fan. This aggregate sums rows with Level below 20.
        /// DevAllFltNum above is the 总计 row that is also appended to Faults.
        /// </summary>
        public FaultStatisticModel DevIntFltNum;

        /// <summary>
        /// Sums rows with Level 20 or above, per fan. The 总计 row is added to Faults only after this
        /// aggregate is built, so it is not counted here.
        /// </summary>
        public FaultStatisticModel DevExtFltNum;

        //图列标题属性

        private string chartonedevfltnumtitle = "设备故障数统计";

        /// <summary>
        /// Default titles, restored by ClearChartGraphIntFlt. DevIntFltNumInvert replaces them with
        /// '&lt;fan name&gt;设备内部故障数统计' once the top devices are known.
        /// </summary>
        private string chartfstdevintflttitle = "内部故障数第一设备内部故障数统计";

        private string chartsnddevintflttitle = "内部故障数第二设备内部故障数统计";

        private string chartthddevintflttitle = "内部故障数第三设备内部故障数统计";

        /// <summary>
        /// Replaced by the top internal fault names in DrawChartIntFltNum, and reset to empty
        /// strings by ClearChartGraphIntFlt.
        /// </summary>
        private string chartfstintflttitle = "发生数第一内部故障";

        private string chartsndintflttitle = "发生数第二内部故障";

        private string chartthdintflttitle = "发生数第三内部故障";

        #region 全部故障图标图

        /// <summary>
        /// Chart references are assigned only by the Build* methods. Each Draw method returns early
        /// while its reference is null, but the Clear* methods and ExportToPng use them without a
        /// null check.
        /// </summary>
        private dynamic chartExtPercent;

        /// <summary>
        /// Per-fan total charts split into pages of 50 fans: this one holds indices 0–49, the next
        /// 50–99, the third 100–149 and the fourth every fan from 150 on.
        /// </summary>
        private dynamic chartDevFltNum;

        private dynamic chartDevFltNum2;

        private dynamic chartDevFltNum3;

        private dynamic chartDevFltNum4;

        /// <summary>
        /// Top three fans by total faults; its draw method also writes DevFltExpln.
        /// </summary>
        private dynamic chartDevFltNumFst;

        /// <summary>
        /// Fault types ranked by their total across all fans, at most 40 columns. chartFltsNumFst
        /// shows only the three largest.
        /// </summary>
        private dynamic chartFltsNum;

        private dynamic chartFltsNumFst;

        /// <summary>
        /// Fault counts of the selected fan only, ranked by that fan's count.
        /// </summary>
        private dynamic chartOneDevFltNum;

        #endregion 

        #region 内部故障图表图

        /// <summary>
        /// Same 50-fan paging as the total charts, with values taken from DevIntFltNum.
        /// </summary>
        private dynamic chartDevIntFltNum;

        private dynamic chartDevIntFltNum2;

        private dynamic chartDevIntFltNum3;

        private dynamic chartDevIntFltNum4;

        /// <summary>
        /// Internal fault breakdown for the fans ranked first, second and third by internal count.
        /// </summary>
        private dynamic chartFstDevIntFlt;

        private dynamic chartSndDevIntFlt;

        private dynamic chartThdDevIntFlt;

        /// <summary>
        /// Internal fault types ranked by total. The three charts after it show, for each of the
        /// top three faults, its count per fan.
        /// </summary>
        private dynamic chartIntFltNum;

        private dynamic chartFstIntFlt;

        private dynamic chartSndIntFlt;

        private dynamic chartThdIntFlt;

        //前3设备内部故障统计对象
        public FanModel FstDevIntFlt;

        /// <summary>
        /// Second- and third-ranked fans by internal count. DevIntFltNumInvert leaves these
        /// unchanged when the list is too short, so they are only meaningful while DevTwoMore and
        /// DevThreeMore are true.
        /// </summary>
        public FanModel SndDevIntFlt;

        public FanModel ThdDevIntFlt;

        /// <summary>
        /// Rows of Faults with Level below 20, rebuilt by DevIntFltNumInvert; it holds the same
        /// model objects as Faults rather than copies of them.
        /// </summary>
        public ObservableCollection<FaultStatisticModel> IntFaults;

        //前3个内部故障 
        public FaultStatisticModel FstIntFlt;
        /// <summary>
        /// Top three internal faults by total, set by DrawChartIntFltNum. DrawChartFstIntFlt and
        /// its siblings read them, so they must run after it.
        /// </summary>
        public FaultStatisticModel SndIntFlt;
        public FaultStatisticModel ThdIntFlt;

        #endregion

        #region 外部故障图表图

        /// <summary>
        /// Per-fan external count charts, with the same 50-fan paging and values from DevExtFltNum.
        /// </summary>
        private dynamic chartDevExtFltNum;

        private dynamic chartDevExtFltNum2;

        private dynamic chartDevExtFltNum3;

        private dynamic chartDevExtFltNum4;

        /// <summary>
        /// External fault types ranked by their total across fans.
        /// </summary>
        private dynamic chartExtFltNum;

        /// <summary>
        /// Faults without internal rows (Level below 20) and without the 总计 row; rebuilt by
        /// DevExtFltNumInvert every time DrawChartExtFltNum runs.
        /// </summary>
        public ObservableCollection<FaultStatisticModel> ExtFaults;

        #endregion
        #endregion

        #region 构造函数

        /// <summary>
        /// Starts with the half-month period label, the same one OnRecent falls back to for unknown
        /// indices.
        /// </summary>
        public FaultStatisticViewModel(IFanProvider _provider):base(_provider)
        {
            DateTimeStr = "按半月";
        }

        #endregion

        #region 属性

        /// <summary>
        /// SetRowColumn is the usual writer of this property, and setting it also turns the row
        /// header on. OnQuery empties the current collection with Clear instead, which does not go
        /// through this setter.
        /// </summary>
        public ObservableCollection<Model.FaultStatisticModel> Faults
        {
            get
            {
                return faults;
            }

            set
            {
                RowHeaderVisibl = true;
                faults = value;
                NotifyPropertyChanged(() => Faults);
            }
        }

        /// <summary>
        /// Column source for the table and every per-fan chart. For a loaded report it returns the
        /// file's fans, or an empty list when none were set. For live data it returns an empty list
        /// whenever Faults is empty, which hides every fan column before the first result and while
        /// a query is pending.
        /// </summary>
        public ObservableCollection<FanModel> Fans
        {
            get
            {
                if (loadStatus == true)
                {
                    {
                        if (fans != null)
                        {
                            return fans;
                        }
                        else
                        {
                            return new ObservableCollection<FanModel>();
                        }
                    }
                }
                else
                {
                    if (Faults.Count == 0 || Faults == null)
                    {
                        return new ObservableCollection<FanModel>();
                    }
                    return fans;
                }
            }

            set
            {
                fans = value;
                NotifyPropertyChanged(() => Fans);
            }
        }

        /// <summary>
        /// OnQuery switches on this label. Only 按年度, 按半年, 按季度, 按月份 and 按半月 are accepted; any other
        /// value, including null from OnUserDefine, shows the period error and stops the query.
        /// </summary>
        public string DateTimeStr { get; set; }

        /// <summary>
        /// This class only writes it, switching it to true around the page 2–4 draws and back to
        /// false afterwards; its changes reach listeners through NotifyPropertyChanged.
        /// </summary>
        public bool IsDevFlt2
        {
            get
            {
                return isDevFlt2;
            }
            set
            {
                isDevFlt2 = value;
                NotifyPropertyChanged(() => IsDevFlt2);
            }
        }

        //总查询标志
        public bool IsAllDev
        {
            get
            {
                return isAllDev;
            }
            set
            {
                isAllDev = value;
                NotifyPropertyChanged(() => IsAllDev);
            }
        }

        public bool IsOneDev
        {
            get
            {
                return isOneDev;
            }
            set
            {
                isOneDev = value;
                NotifyPropertyChanged(() => IsOneDev);
            }
        }

        //故障列列头开关
        public bool DevOneMore
        {
            get
            {
                return devOneMore;
            }
            set
            {
                devOneMore = value;
                NotifyPropertyChanged(() => DevOneMore);
            }
        }

        public bool DevTwoMore
        {
            get
            {
                return devTwoMore;
            }
            set
            {
                devTwoMore = value;
                NotifyPropertyChanged(() => DevTwoMore);
            }
        }

        public bool DevThreeMore
        {
            get
            {
                return devThreeMore;
            }
            set
            {
                devThreeMore = value;
                NotifyPropertyChanged(() => DevThreeMore);
            }
        }

        public bool FltOneMore
        {
            get
            {
                return fltOneMore;
            }
            set
            {
                fltOneMore = value;
                NotifyPropertyChanged(() => FltOneMore);
            }
        }

        public bool FltTwoMore
        {
            get
            {
                return fltTwoMore;
            }
            set
            {
                fltTwoMore = value;
                NotifyPropertyChanged(() => FltTwoMore);
            }
        }

        public bool FltThreeMore
        {
            get
            {
                return fltThreeMore;
            }
            set
            {
                fltThreeMore = value;
                NotifyPropertyChanged(() => FltThreeMore);
            }
        }

        /// <summary>
        /// Also copies the value onto MainWindowViewModel.Instance.IsBusy, so the main window
        /// shares the busy state. While it is true, OnQuery returns at once and CanQuery disables
        /// the query command.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }

            set
            {
                MainWindowViewModel.Instance.IsBusy = value;
                isBusy = value;
                NotifyPropertyChanged(() => IsBusy);
            }
        }
        /// <summary>
        /// Starts true, so the screen reports a communication failure until a query is sent.
        /// OnQuery clears it just before sending; it becomes true again when the provider is closed
        /// or the response wait fails. Notifications are raised only on an actual change.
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
                    NotifyPropertyChanged(() => ComFail);
                }
            }
        }

        /// <summary>
        /// Set by QueryComplete when the response's nRecordResult is 1 or 2. Only the next OnQuery
        /// clears it.
        /// </summary>
        public bool QuerryFail
        {
            get
            {
                return querryFail;
            }
            set
            {
                if(querryFail != value)
                {
                    querryFail = value;
                    NotifyPropertyChanged(() => QuerryFail);
                }
            }
        }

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

        //查询时间段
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
        // 装载的报表名称
        public string LoadFileName
        {
            get
            {
                return loadFileName;
            }
            set
            {
                loadFileName = value;
                NotifyPropertyChanged(() => LoadFileName);
                // IsSaveBtnEnable has no setter and depends on this value, so its change is raised
                // here to keep the save button in step.
                NotifyPropertyChanged(() => IsSaveBtnEnable);
            }
        }

        //读取是否有故障信息为空标志
        public bool IsFaultNull
        {
            get
            {
                return isFaultNull;
            }
            set
            {
                isFaultNull = value;
                NotifyPropertyChanged(() => IsFaultNull);
                NotifyPropertyChanged(() => IsSaveBtnEnable);
            }
        }

        //保存报表按钮是否有效
        public bool IsSaveBtnEnable
        {
            // Computed on each read. While a loaded file is shown (LoadFileName not empty) it is
            // false; otherwise it is true only when the last query returned faults. After a live
            // query with rows, LoadFileName is empty and IsFaultNull is false, so it is true.
            get
            {
                if (!string.IsNullOrEmpty(LoadFileName))
                {
                    return false;
                }
           
                if (!IsFaultNull)
                {
                    return true;
                }
 
                return false;
            }
        }

        public bool IsLoadBtnEnable
        {
            get
            {
                return isLoadBtnEnable;
            }
            set
            {
                if(isLoadBtnEnable != value)
                {
                    isLoadBtnEnable = value;
                    NotifyPropertyChanged(() => IsLoadBtnEnable);
                }
            }
        }

        /// <summary>
        /// 是否显示列表头
        /// </summary>
        public bool RowHeaderVisibl
        {
            get
            {
                return rowHeaderVisibl;
            }
            set
            {
                rowHeaderVisibl = value;
                NotifyPropertyChanged(() => rowHeaderVisibl);
            }
        }


        /// <summary>
        /// The backing field is dynamic, so returning it as ComboBoxItem is a conversion done at
        /// run time.
        /// </summary>
        public ComboBoxItem DevItem
        {
            get
            {
                return devItem;
            }
            set
            {
                devItem = value;
                NotifyPropertyChanged(() => DevItem);
            }
        }

        public ComboBoxItem DisplayModeItem
        {
            get
            {
                return displayModeItem;
            }
            set
            {
                displayModeItem = value;
                NotifyPropertyChanged(() => DisplayModeItem);
            }
        }

        public ComboBoxItem DisplayDataItem
        {
            get
            {
                return displayDataItem;
            }
            set
            {
                displayDataItem = value;
                NotifyPropertyChanged(() => DisplayDataItem);
            }
        }

        public ComboBoxItem YearItem
        {
            get
            {
                return yearItem;
            }
            set
            {
                yearItem = value;
                NotifyPropertyChanged(() => YearItem);
            }
        }
        public ComboBoxItem HalfYearItem
        {
            get
            {
                return halfYearItem;
            }
            set
            {
                halfYearItem = value;
                NotifyPropertyChanged(() => HalfYearItem);
            }
        }
        public ComboBoxItem QuarterItem
        {
            get
            {
                return quarterItem;
            }
            set
            {
                quarterItem = value;
                NotifyPropertyChanged(()=>QuarterItem);
            }
        }
        public ComboBoxItem MonthItem
        {
            get
            {
                return monthItem;
            }
            set
            {
                monthItem = value;
                NotifyPropertyChanged(()=>MonthItem);
            }
        }
        public ComboBoxItem HalfMonthItem
        {
            get
            {
                return halfMonthItem;
            }
            set
            {
                halfMonthItem = value;
                NotifyPropertyChanged(()=>HalfMonthItem);
            }
        }

        //是否存在外部故障
        public bool ExtFaultsExist
        {
            // Derived from ExtFaultsNum, whose setter raises the change for both properties.
            get
            {
                return ExtFaultsNum != 0;
            }
        }

        //外部故障个数
        public int ExtFaultsNum
        {
            get
            {
                return extFaultsNum;
            }
            set
            {
                extFaultsNum = value;
                NotifyPropertyChanged(() => ExtFaultsNum);
                NotifyPropertyChanged(() => ExtFaultsExist);
            }
        }

        //内部故障个数
        public int InFaultsNum
        {
            get
            {
                return inFaultsNum;
            }
            set
            {
                inFaultsNum = value;
                NotifyPropertyChanged(() => InFaultsNum);
            }
        }

        //外部故障百分比
        public int ExtFaultsPercent
        {
            get
            {
                return extFaultsPercent;
            }
            set
            {
                extFaultsPercent = value;
                NotifyPropertyChanged(() => ExtFaultsPercent);
            }
        }

        #region 报表说明属性

        public string DevFltExpln
        {
            get
            {
                return devFltExpln;
            }

            set
            {
                devFltExpln = value;
                NotifyPropertyChanged(() => DevFltExpln);
            }
        }

        public string FltsExpln
        {
            get
            {
                return fltsExpln;
            }

            set
            {
                fltsExpln = value;
                NotifyPropertyChanged(() => FltsExpln);
            }
        }

        /// <summary>
        /// OnQuery sets this to ' &lt;name&gt;设备 ', with spaces on both sides, and
        /// CreateOneDevFltReport inserts it between QueryTime and the following phrase.
        /// </summary>
        public string OneDevName
        {
            get
            {
                return oneDevName;
            }

            set
            {
                if (oneDevName != value)
                {
                    oneDevName = value;
                    NotifyPropertyChanged(() => OneDevName);
                }
            }
        }

        public string OneDevFltExpln
        {
            get
            {
                return oneDevFltExpln;
            }

            set
            {
                oneDevFltExpln = value;
                NotifyPropertyChanged(() => OneDevFltExpln);
            }
        }

        public string DevExtFltExpln
        {
            get
            {
                return devExtFltExpln;
            }

            set
            {
                devExtFltExpln = value;
                NotifyPropertyChanged(() => DevExtFltExpln);
            }
        }

        public string ExtFltsExpln
        {
            get
            {
                return extFltsExpln;
            }

            set
            {
                extFltsExpln = value;
                NotifyPropertyChanged(() => ExtFltsExpln);
            }
        }

        public string DevIntFltExpln
        {
            get
            {
                return devIntFltExpln;
            }

            set
            {
                devIntFltExpln = value;
                NotifyPropertyChanged(() => DevIntFltExpln);
            }
        }

        public string FstDevIntFltName
        {
            get
            {
                return fstDevIntFltName;
            }

            set
            {
                fstDevIntFltName = value;
                NotifyPropertyChanged(() => FstDevIntFltName);
            }
        }

        public string SndDevIntFltName
        {
            get
            {
                return sndDevIntFltName;
            }

            set
            {
                sndDevIntFltName = value;
                NotifyPropertyChanged(() => SndDevIntFltName);
            }
        }

        public string ThdDevIntFltName
        {
            get
            {
                return thdDevIntFltName;
            }

            set
            {
                thdDevIntFltName = value;
                NotifyPropertyChanged(() => ThdDevIntFltName);
            }
        }

        public string FstDevIntFltExpln
        {
            get
            {
                return fstDevIntFltExpln;
            }

            set
            {
                fstDevIntFltExpln = value;
                NotifyPropertyChanged(() => FstDevIntFltExpln);
            }
        }

        public string SndDevIntFltExpln
        {
            get
            {
                return sndDevIntFltExpln;
            }

            set
            {
                sndDevIntFltExpln = value;
                NotifyPropertyChanged(() => SndDevIntFltExpln);
            }
        }

        public string ThdDevIntFltExpln
        {
            get
            {
                return thdDevIntFltExpln;
            }

            set
            {
                thdDevIntFltExpln = value;
                NotifyPropertyChanged(() => ThdDevIntFltExpln);
            }
        }

        public string IntFltsExpln
        {
            get
            {
                return intFltsExpln;
            }

            set
            {
                intFltsExpln = value;
                NotifyPropertyChanged(() => IntFltsExpln);
            }
        }

        public string FstIntFltName
        {
            get
            {
                return fstIntFltName;
            }

            set
            {
                fstIntFltName = value;
                NotifyPropertyChanged(() => FstIntFltName);
            }
        }

        public string SndIntFltName
        {
            get
            {
                return sndIntFltName;
            }

            set
            {
                sndIntFltName = value;
                NotifyPropertyChanged(() => SndIntFltName);
            }
        }

        public string ThdIntFltName
        {
            get
            {
                return thdIntFltName;
            }

            set
            {
                thdIntFltName = value;
                NotifyPropertyChanged(() => ThdIntFltName);
            }
        }

        public string FstIntFltExpln
        {
            get
            {
                return fstIntFltExpln;
            }

            set
            {
                fstIntFltExpln = value;
                NotifyPropertyChanged(() => FstIntFltExpln);
            }
        }

        public string SndIntFltExpln
        {
            get
            {
                return sndIntFltExpln;
            }

            set
            {
                sndIntFltExpln = value;
                NotifyPropertyChanged(() => SndIntFltExpln);
            }
        }

        public string ThdIntFltExpln
        {
            get
            {
                return thdIntFltExpln;
            }

            set
            {
                thdIntFltExpln = value;
                NotifyPropertyChanged(() => ThdIntFltExpln);
            }
        }

        #endregion

        #endregion

        #region 绑定事件
        /// <summary>
        /// The only command with a CanExecute: CanQuery returns !IsBusy. QueryComplete calls
        /// UIHelper.InvalidateRequerySuggested after clearing IsBusy.
        /// </summary>
        public ICommand QuerryCmd
        {
            get
            {
                if (querryCmd == null)
                {
                    querryCmd = new RelayCommand(OnQuery, CanQuery);
                }
                return querryCmd;
            }
        }

        /// <summary>
        /// The recent-period and user-defined commands only change DateTimeStr; the query itself
        /// needs a separate QuerryCmd execution.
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
        /// Bound to OnSaveFaults, which writes either a CSV or a PDF depending on the selected
        /// display mode.
        /// </summary>
        public ICommand SaveToCsvCmd
        {
            get
            {
                if (savetocsvCmd == null)
                {
                    savetocsvCmd = new RelayCommand(OnSaveFaults);
                }
                return savetocsvCmd;
            }
        }

        /// <summary>
        /// Bound to OnLoadFaults, which opens a CSV previously written by SaveFaultsCSV.
        /// </summary>
        public ICommand LoadEventCmd
        {
            get
            {
                if (loadEventCmd == null)
                {
                    loadEventCmd = new RelayCommand(OnLoadFaults);
                }
                return loadEventCmd;
            }
        }

        #endregion

        #region 保存报表

        /// <summary>
        /// Chooses the output from the Content text of the two combo boxes. 表格 writes the CSV. 图形
        /// with 全部 writes the all-fault PDF, or the one-device PDF when the last query targeted one
        /// fan. 内部 and 外部 write the internal and external PDFs. Any other combination writes
        /// nothing. Both items are read without a null check, so both must be set.
        /// </summary>
        private void OnSaveFaults(object obj)
        {
            if (DisplayModeItem.Content.ToString() == "表格")
            {
                OnSaveFaultsCSV(); 
            }
            if (DisplayModeItem.Content.ToString() == "图形" && DisplayDataItem.Content.ToString() == "全部")
            {
                if (IsOneDev)
                {
                    OnSaveOneDevFltNum();
                }
                else
                {
                    OnSaveFaultsAll();
                }
            }
            if (DisplayModeItem.Content.ToString() == "图形" && DisplayDataItem.Content.ToString() == "内部")
            {
                OnSaveFaultsInt();
            }
            if (DisplayModeItem.Content.ToString() == "图形" && DisplayDataItem.Content.ToString() == "外部")
            {
                OnSaveFaultsExt();
            }
        }

        //以表格形式保存
        private void OnSaveFaultsCSV()
        {
            // A cancelled dialog returns without writing. Exceptions raised by the dialog are
            // logged and shown here; exceptions while writing are handled inside SaveFaultsCSV.
            try
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Title = "保存";
                sfd.Filter = "*.csv|*.csv";
                sfd.FileName = "FaultStatistic.csv";
                sfd.RestoreDirectory = true;
                sfd.AddExtension = true;
                if (!(bool)sfd.ShowDialog())
                {
                    return;
                }
                SaveFaultsCSV(sfd.FileName);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "保存报表失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 把表格写入选定的CSV文件
        /// </summary>
        public void SaveFaultsCSV(string fileName)
        {
            // Writes the layout LoadFaults expects: three key,value lines (period, external count,
            // external percentage), a blank line, the device ID line, the name line ending in 总计
            // and 故障等级, then one line per row of Faults including the 总计 row. Columns follow
            // listfans, the snapshot taken when the last query finished, not the current Fans.
            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Create);
                // LoadFaults reads the file back with the same Encoding.Default, the system's ANSI
                // code page.
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                sw.WriteLine("时间段,{0}", QueryTime);
                sw.WriteLine("外部故障个数,{0}", ExtFaultsNum);
                sw.WriteLine("外部故障百分比,{0}", ExtFaultsPercent);
                sw.WriteLine("");
                // str1 starts empty and str2 starts with 设备ID, so both header lines put the first
                // fan in column 1. Fans 3/A and 7/B give '设备ID,3,7' and ',A,B,总计,故障等级'.
                string str1 = "";
                string str2 = "设备ID";
                foreach (var p in listfans)
                {
                    str1 += ",";
                    str1 += p.Name;
                    str2 += ",";
                    str2 += p.Fanid;
                }
                str1 += ",总计";
                str1 += ",故障等级";
                sw.WriteLine(str2);
                sw.WriteLine(str1);

                // Each row holds the fault name, the count per fan in listfans order, the row
                // total and the level. A fault with 2 on fan 3, 5 on fan 7 and level 10 becomes
                // 'name,2,5,7,10'.
                foreach (Model.FaultStatisticModel flt in Faults)
                {
                    string str = flt.FaultName;
                    int sum = 0;
                    foreach (var p in listfans)
                    {
                        str += ",";
                        str += flt.FaultNum[p.Fanid].ToString();
                        sum += flt.FaultNum[p.Fanid];
                    }
                    str += ",";
                    str += sum.ToString();
                    str += ",";
                    str += flt.Level.ToString();
                    sw.WriteLine(str);
                }
                // Closed only on the success path. The success box goes through
                // UIHelper.IfApplication, while failures are reported through UIHelper.ShowTips.
                sw.Close();
                fs.Close();
                UIHelper.IfApplication(() => MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, string.Format("保存成功，路径为：{0}", fileName), "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk));
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                UIHelper.ShowTips("保存报表失败！");
            }
        }

        //保存所有故障
        private void OnSaveFaultsAll()
        {
            // Exports the chart snapshots as PNG files, then builds the PDF from those files. The
            // paging charts are exported only when their IsMore flag is set, which matches the
            // image set CreateAllFltsReport later reads.
            try
            {
                string AppPath = System.Windows.Forms.Application.StartupPath;
                // 截图暂存于exe目录下的临时文件夹中，文件夹已存在时先清空
                string folderName = "tmpreportimage";
                string tmpFolderPath = string.Format("{0}\\{1}", AppPath, folderName);
                if (!Directory.Exists(tmpFolderPath))
                {
                    Directory.CreateDirectory(tmpFolderPath);
                }
                else
                {
                    DeleteFolder(tmpFolderPath);
                }

                // The chart arguments are dynamic, so the call binds at run time. A chart that was
                // never registered reaches ExportToPng as null, fails there and ends in the catch
                // below.
                ExportToPng(new Uri(tmpFolderPath + "\\chartExtPercent.png"), chartExtPercent);
                ExportToPng(new Uri(tmpFolderPath + "\\chartDevFltNumFst.png"), chartDevFltNumFst);
                ExportToPng(new Uri(tmpFolderPath + "\\chartFltsNumFst.png"), chartFltsNumFst);
                ExportToPng(new Uri(tmpFolderPath + "\\chartDevFltNum.png"), chartDevFltNum);
                if (IsMore50)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevFltNum2.png"), chartDevFltNum2);
                }
                if (IsMore100)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevFltNum3.png"), chartDevFltNum3);
                }
                if (IsMore150)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevFltNum4.png"), chartDevFltNum4);
                }
                ExportToPng(new Uri(tmpFolderPath + "\\chartFltsNum.png"), chartFltsNum);

                // The PDF save dialog appears only after the images are written. Cancelling it
                // leaves the PNG files in the scratch folder until the next export empties it.
                CreateAllFltsReport(tmpFolderPath);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "保存内部故障报表失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //保存单台设备故障次数统计
        private void OnSaveOneDevFltNum()
        { 
            // Same scratch-folder flow as the other chart reports, with a single image: the
            // selected fan's fault chart.
            try
            {
                string AppPath = System.Windows.Forms.Application.StartupPath;
                // 截图暂存于exe目录下的临时文件夹中，文件夹已存在时先清空
                string folderName = "tmpreportimage";
                string tmpFolderPath = string.Format("{0}\\{1}", AppPath, folderName);
                if (!Directory.Exists(tmpFolderPath))
                {
                    Directory.CreateDirectory(tmpFolderPath);
                }
                else
                {
                    DeleteFolder(tmpFolderPath);
                }

                ExportToPng(new Uri(tmpFolderPath + "\\chartOneDevFltNum.png"), chartOneDevFltNum);
                
                CreateOneDevFltReport(tmpFolderPath);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "保存单台设备故障报表失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //保存内部故障
        private void OnSaveFaultsInt()
        {
            // Exports every internal chart, including the three top-device and three top-fault
            // charts even when their series are empty, because CreateIntFltsReport places all of
            // them.
            try
            {
                string AppPath = System.Windows.Forms.Application.StartupPath;
                // 截图暂存于exe目录下的临时文件夹中，文件夹已存在时先清空
                string folderName = "tmpreportimage";
                string tmpFolderPath = string.Format("{0}\\{1}", AppPath, folderName);
                if (!Directory.Exists(tmpFolderPath))
                {
                    Directory.CreateDirectory(tmpFolderPath);
                }
                else
                {
                    DeleteFolder(tmpFolderPath);
                }

                ExportToPng(new Uri(tmpFolderPath + "\\chartDevIntFltNum.png"), chartDevIntFltNum);
                if (IsMore50)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevIntFltNum2.png"), chartDevIntFltNum2);
                }
                if (IsMore100)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevIntFltNum3.png"), chartDevIntFltNum3);
                }
                if (IsMore150)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevIntFltNum4.png"), chartDevIntFltNum4);
                }
                ExportToPng(new Uri(tmpFolderPath + "\\chartFstDevIntFlt.png"), chartFstDevIntFlt);
                ExportToPng(new Uri(tmpFolderPath + "\\chartSndDevIntFlt.png"), chartSndDevIntFlt);
                ExportToPng(new Uri(tmpFolderPath + "\\chartThdDevIntFlt.png"), chartThdDevIntFlt);
                ExportToPng(new Uri(tmpFolderPath + "\\chartIntFltNum.png"), chartIntFltNum);
                ExportToPng(new Uri(tmpFolderPath + "\\chartFstIntFlt.png"), chartFstIntFlt);
                ExportToPng(new Uri(tmpFolderPath + "\\chartSndIntFlt.png"), chartSndIntFlt);
                ExportToPng(new Uri(tmpFolderPath + "\\chartThdIntFlt.png"), chartThdIntFlt);
                
                CreateIntFltsReport(tmpFolderPath);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "保存内部故障报表失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //保存外部故障
        private void OnSaveFaultsExt()
        {
            // The external report needs only the per-fan external pages and the external
            // fault-type chart.
            try
            {
                string AppPath = System.Windows.Forms.Application.StartupPath;
                // 截图暂存于exe目录下的临时文件夹中，文件夹已存在时先清空
                string folderName = "tmpreportimage";
                string tmpFolderPath = string.Format("{0}\\{1}", AppPath, folderName);
                if (!Directory.Exists(tmpFolderPath))
                {
                    Directory.CreateDirectory(tmpFolderPath);
                }
                else
                {
                    DeleteFolder(tmpFolderPath);
                }

                ExportToPng(new Uri(tmpFolderPath + "\\chartDevExtFltNum.png"), chartDevExtFltNum);
                if (IsMore50)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevExtFltNum2.png"), chartDevExtFltNum2);
                }
                if (IsMore100)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevExtFltNum3.png"), chartDevExtFltNum3);
                }
                if (IsMore150)
                {
                    ExportToPng(new Uri(tmpFolderPath + "\\chartDevExtFltNum4.png"), chartDevExtFltNum4);
                }
                ExportToPng(new Uri(tmpFolderPath + "\\chartExtFltNum.png"), chartExtFltNum);

                CreateExtFltsReport(tmpFolderPath);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "保存外部故障报表失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        #region 辅助函数

        /// <summary>
        /// Empties dir but keeps dir itself. Read-only files are switched to Normal first, because
        /// File.Delete refuses read-only files. Subfolders are deleted after their own contents.
        /// </summary>
        public void DeleteFolder(string dir)
        {
            foreach (string d in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(d))
                {
                    FileInfo fi = new FileInfo(d);
                    // The check looks for ReadOnly in the flags' text form, which includes it
                    // whenever that flag is set.
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        fi.Attributes = FileAttributes.Normal;
                    File.Delete(d);//直接删除其中的文件    
                }
                else
                {
                    DirectoryInfo d1 = new DirectoryInfo(d);
                    if (d1.GetFiles().Length != 0)
                    {
                        DeleteFolder(d1.FullName);//递归删除子文件夹
                    }
                    Directory.Delete(d);
                }
            }

        }

        #endregion  

        #region 创建报表

        /// <summary>
        /// Builds an A3 PDF in four parts: a header block; a first page with the internal/external
        /// pie and the two top-three charts; the per-fan pages followed by the fault-type chart;
        /// and a final analysis page. Images are drawn at absolute positions on DirectContent, so
        /// they take no space in the text flow. Each page holds at most three wide charts, at y =
        /// 850, 600 and 350.
        /// </summary>
        private void CreateAllFltsReport(string FolderPath)
        {

            string path = string.Empty;
            Microsoft.Win32.SaveFileDialog saveFileDia = new Microsoft.Win32.SaveFileDialog();
            saveFileDia.Title = "生成报告";
            saveFileDia.Filter = "*.pdf|*.pdf";
            saveFileDia.FileName = "全部故障报表.pdf";
            saveFileDia.AddExtension = true;

            if (!(bool)saveFileDia.ShowDialog())
            {
                return;
            }

            path = saveFileDia.FileName;

            //pdf文档格式 
            Document document2 = new Document(PageSize.A3);

            // FileMode.Create overwrites an existing PDF of the same name. Exceptions from here on
            // reach the caller's catch and its message box.
            PdfWriter writer = PdfWriter.GetInstance(document2, new FileStream(path, FileMode.Create));
            // SimHei is loaded from the Windows font folder with IDENTITY_H so the Chinese labels
            // can be rendered; this path ties report generation to a Windows machine with that
            // font file.
            BaseFont basefront = BaseFont.CreateFont("C:/Windows/Fonts/SIMHEI.TTF", BaseFont.IDENTITY_H, false);
            iTextSharp.text.Font font = new iTextSharp.text.Font(basefront, 10);


            // Paragraphs can be added only after Open. The header lines flow down from the top
            // margin, while the images below are placed independently of that flow.
            document2.Open();

            string pdfitem = string.Empty;
            pdfitem = "报告类型                   ：全部故障";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "场站名称                   ：" + TcpProvider.Instance.PlantName;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "时间段                     ：" + QueryTime;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "报告生成时间               ：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));


            //这句就是重点，把图片添加进去就行了。

            string imageURL = FolderPath + "\\chartExtPercent.png";
            iTextSharp.text.Image jpeg1 = iTextSharp.text.Image.GetInstance(imageURL);
            // PDF coordinates start at the bottom-left corner. A 210-point-high image at y 850
            // covers 850–1060, near the top of the roughly 1191-point A3 page and below the four
            // header lines. The next two images sit 300 points lower each.
            jpeg1.ScaleAbsolute(280, 210);
            jpeg1.SetAbsolutePosition(40, 850);
            writer.DirectContent.AddImage(jpeg1);

            string imageURL2 = FolderPath + "\\chartDevFltNumFst.png";
            iTextSharp.text.Image jpeg2 = iTextSharp.text.Image.GetInstance(imageURL2);
            jpeg2.ScaleAbsolute(280, 210);
            jpeg2.SetAbsolutePosition(40, 550);
            writer.DirectContent.AddImage(jpeg2);

            string imageURL3 = FolderPath + "\\chartFltsNumFst.png";
            iTextSharp.text.Image jpeg3 = iTextSharp.text.Image.GetInstance(imageURL3);
            jpeg3.ScaleAbsolute(280, 210);
            jpeg3.SetAbsolutePosition(40, 250);
            writer.DirectContent.AddImage(jpeg3);

            // From here on, every wide chart is 764×185 points, and the page slots are y = 850,
            // 600 and 350, 250 points apart.
            document2.NewPage();

            string imageURL4 = FolderPath + "\\chartDevFltNum.png";
            iTextSharp.text.Image jpeg4 = iTextSharp.text.Image.GetInstance(imageURL4);
            jpeg4.ScaleAbsolute(764, 185);
            jpeg4.SetAbsolutePosition(40, 850);
            writer.DirectContent.AddImage(jpeg4);

            // Layout depends on the fan count. Up to 50 fans, the fault-type chart goes to slot
            // 600. With 51–100, fan pages fill 850 and 600 and the fault chart takes 350. With
            // 101–150, the page is full and the fault chart moves to a new page at 850. Above 150,
            // the fourth fan page and the fault chart share a new page at 850 and 600.
            if (IsMore50)
            {
                string imageURL5 = FolderPath + "\\chartDevFltNum2.png";
                iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
                jpeg5.ScaleAbsolute(764, 185);
                jpeg5.SetAbsolutePosition(40, 600);
                writer.DirectContent.AddImage(jpeg5);
                if (IsMore100)
                {
                    string imageURL6 = FolderPath + "\\chartDevFltNum3.png";
                    iTextSharp.text.Image jpeg6 = iTextSharp.text.Image.GetInstance(imageURL6);
                    jpeg6.ScaleAbsolute(764, 185);
                    jpeg6.SetAbsolutePosition(40, 350);
                    writer.DirectContent.AddImage(jpeg6);

                    if (IsMore150)
                    {
                        document2.NewPage();

                        string imageURL7 = FolderPath + "\\chartDevFltNum4.png";
                        iTextSharp.text.Image jpeg7 = iTextSharp.text.Image.GetInstance(imageURL7);
                        jpeg7.ScaleAbsolute(764, 185);
                        jpeg7.SetAbsolutePosition(40, 850);
                        writer.DirectContent.AddImage(jpeg7);

                        string imageURL8 = FolderPath + "\\chartFltsNum.png";
                        iTextSharp.text.Image jpeg8 = iTextSharp.text.Image.GetInstance(imageURL8);
                        jpeg8.ScaleAbsolute(764, 185);
                        jpeg8.SetAbsolutePosition(40, 600);
                        writer.DirectContent.AddImage(jpeg8);
                    }
                    else
                    {
                        document2.NewPage();

                        string imageURL8 = FolderPath + "\\chartFltsNum.png";
                        iTextSharp.text.Image jpeg8 = iTextSharp.text.Image.GetInstance(imageURL8);
                        jpeg8.ScaleAbsolute(764, 185);
                        jpeg8.SetAbsolutePosition(40, 850);
                        writer.DirectContent.AddImage(jpeg8);
                    }
                }
                else
                {
                    string imageURL8 = FolderPath + "\\chartFltsNum.png";
                    iTextSharp.text.Image jpeg8 = iTextSharp.text.Image.GetInstance(imageURL8);
                    jpeg8.ScaleAbsolute(764, 185);
                    jpeg8.SetAbsolutePosition(40, 350);
                    writer.DirectContent.AddImage(jpeg8);
                }
            }
            else
            {
                string imageURL7 = FolderPath + "\\chartFltsNum.png";
                iTextSharp.text.Image jpeg7 = iTextSharp.text.Image.GetInstance(imageURL7);
                jpeg7.ScaleAbsolute(764, 185);
                jpeg7.SetAbsolutePosition(40, 600);
                writer.DirectContent.AddImage(jpeg7);
            }


            // The analysis text starts on its own page. num keeps the item numbers consecutive.
            document2.NewPage();
            //如果需要的话可以在这里再次添加数据
            pdfitem = "数据分析：";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            int num = 1;
            pdfitem = "    " + num + ". " + QueryTime + " 发生故障次数最多的设备是： " + DevFltExpln;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            // A paragraph made only of line breaks serves as the spacer between analysis items.
            pdfitem = "\r\n\r\n\r\n\r\n";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            num++;
            pdfitem = "    " + num + ". " + QueryTime + " 发生次数最多的故障是： " + FltsExpln;
            // In FltsExpln, entries are separated by blank lines, and wrapped lines start with a
            // newline plus six spaces. These two replacements indent text after each blank line by
            // four spaces and narrow the six-space indents to four.
            pdfitem = pdfitem.Replace("\r\n\r\n", "\r\n\r\n    ");
            pdfitem = pdfitem.Replace("\r\n      ", "\r\n    ");
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            
            document2.Close();

        }

        /// <summary>
        /// Single-image variant: the selected fan's chart at 764×240 with its top edge at y 990,
        /// then an analysis page quoting OneDevName and OneDevFltExpln.
        /// </summary>
        private void CreateOneDevFltReport(string FolderPath)
        {

            string path = string.Empty;
            Microsoft.Win32.SaveFileDialog saveFileDia = new Microsoft.Win32.SaveFileDialog();
            saveFileDia.Title = "生成报告";
            saveFileDia.Filter = "*.pdf|*.pdf";
            saveFileDia.FileName = "设备故障报表.pdf";
            saveFileDia.AddExtension = true;

            if (!(bool)saveFileDia.ShowDialog())
            {
                return;
            }

            path = saveFileDia.FileName;

            //pdf文档格式 
            Document document2 = new Document(PageSize.A3);

            PdfWriter writer = PdfWriter.GetInstance(document2, new FileStream(path, FileMode.Create));
            BaseFont basefront = BaseFont.CreateFont("C:/Windows/Fonts/SIMHEI.TTF", BaseFont.IDENTITY_H, false);
            iTextSharp.text.Font font = new iTextSharp.text.Font(basefront, 10);


            document2.Open();

            string pdfitem = string.Empty;
            pdfitem = "报告类型                   ：设备故障";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "场站名称                   ：" + TcpProvider.Instance.PlantName;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "时间段                     ：" + QueryTime;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "报告生成时间               ：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));


            //这句就是重点，把图片添加进去就行了。

            string imageURL = FolderPath + "\\chartOneDevFltNum.png";
            iTextSharp.text.Image jpeg1 = iTextSharp.text.Image.GetInstance(imageURL);
            jpeg1.ScaleAbsolute(764, 240);
            jpeg1.SetAbsolutePosition(30, 750);
            writer.DirectContent.AddImage(jpeg1);

            document2.NewPage();
            //如果需要的话可以在这里再次添加数据
            pdfitem = "数据分析：";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "    1. " + QueryTime + OneDevName +" 发生次数最多的故障是： " + OneDevFltExpln;
            pdfitem = pdfitem.Replace("\r\n\r\n", "\r\n\r\n    ");
            pdfitem = pdfitem.Replace("\r\n      ", "\r\n    ");
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            document2.Close();

        }

        /// <summary>
        /// Uses the same wide-chart layout as CreateAllFltsReport with x offset 35. The external
        /// fault-type chart lands at y 600 for up to 50 fans, at 350 for 51–100, on a new page at
        /// 850 for 101–150, and on a new page at 600 under the fourth fan page above 150.
        /// </summary>
        private void CreateExtFltsReport(string FolderPath)
        {

            string path = string.Empty;
            Microsoft.Win32.SaveFileDialog saveFileDia = new Microsoft.Win32.SaveFileDialog();
            saveFileDia.Title = "生成报告";
            saveFileDia.Filter = "*.pdf|*.pdf";
            saveFileDia.FileName = "外部故障报表.pdf";
            saveFileDia.AddExtension = true;

            if (!(bool)saveFileDia.ShowDialog())
            {
                return;
            }

            path = saveFileDia.FileName;

            //pdf文档格式 
            Document document2 = new Document(PageSize.A3);

            PdfWriter writer = PdfWriter.GetInstance(document2, new FileStream(path, FileMode.Create));
            BaseFont basefront = BaseFont.CreateFont("C:/Windows/Fonts/SIMHEI.TTF", BaseFont.IDENTITY_H, false);
            iTextSharp.text.Font font = new iTextSharp.text.Font(basefront, 10);


            document2.Open();

            string pdfitem = string.Empty;
            pdfitem = "报告类型                   ：外部故障";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "场站名称                   ：" + TcpProvider.Instance.PlantName;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "时间段                     ：" + QueryTime;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "报告生成时间               ：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));


            //这句就是重点，把图片添加进去就行了。

            string imageURL = FolderPath + "\\chartDevExtFltNum.png";
            iTextSharp.text.Image jpeg1 = iTextSharp.text.Image.GetInstance(imageURL);
            jpeg1.ScaleAbsolute(764, 185);
            jpeg1.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg1);

            if (IsMore50)
            {
                string imageURL2 = FolderPath + "\\chartDevExtFltNum2.png";
                iTextSharp.text.Image jpeg2 = iTextSharp.text.Image.GetInstance(imageURL2);
                jpeg2.ScaleAbsolute(764, 185);
                jpeg2.SetAbsolutePosition(35, 600);
                writer.DirectContent.AddImage(jpeg2);
                if (IsMore100)
                {
                    string imageURL3 = FolderPath + "\\chartDevExtFltNum3.png";
                    iTextSharp.text.Image jpeg3 = iTextSharp.text.Image.GetInstance(imageURL3);
                    jpeg3.ScaleAbsolute(764, 185);
                    jpeg3.SetAbsolutePosition(35, 350);
                    writer.DirectContent.AddImage(jpeg3);

                    if (IsMore150)
                    {
                        document2.NewPage();

                        string imageURL4 = FolderPath + "\\chartDevExtFltNum4.png";
                        iTextSharp.text.Image jpeg4 = iTextSharp.text.Image.GetInstance(imageURL4);
                        jpeg4.ScaleAbsolute(764, 185);
                        jpeg4.SetAbsolutePosition(35, 850);
                        writer.DirectContent.AddImage(jpeg4);

                        string imageURL5 = FolderPath + "\\chartExtFltNum.png";
                        iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
                        jpeg5.ScaleAbsolute(764, 185);
                        jpeg5.SetAbsolutePosition(35, 600);
                        writer.DirectContent.AddImage(jpeg5);
                    }
                    else
                    {
                        document2.NewPage();

                        string imageURL5 = FolderPath + "\\chartExtFltNum.png";
                        iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
                        jpeg5.ScaleAbsolute(764, 185);
                        jpeg5.SetAbsolutePosition(35, 850);
                        writer.DirectContent.AddImage(jpeg5);
                    }

                }
                else
                {
                    string imageURL5 = FolderPath + "\\chartExtFltNum.png";
                    iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
                    jpeg5.ScaleAbsolute(764, 185);
                    jpeg5.SetAbsolutePosition(35, 350);
                    writer.DirectContent.AddImage(jpeg5);
                }

            }
            else
            {
                string imageURL5 = FolderPath + "\\chartExtFltNum.png";
                iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
                jpeg5.ScaleAbsolute(764, 185);
                jpeg5.SetAbsolutePosition(35, 600);
                writer.DirectContent.AddImage(jpeg5);
            }

            document2.NewPage();
            //如果需要的话可以在这里再次添加数据
            pdfitem = "数据分析：";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            int num = 1;
            pdfitem = "    " + num + ". " + QueryTime + " 发生外部故障次数最多的设备是： " + DevExtFltExpln;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            pdfitem = "\r\n\r\n\r\n\r\n";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            num++;
            pdfitem = "    " + num + ". " + QueryTime + " 发生外部故障次数最多的是： " + ExtFltsExpln;
            pdfitem = pdfitem.Replace("\r\n\r\n", "\r\n\r\n    ");
            pdfitem = pdfitem.Replace("\r\n      ", "\r\n    ");
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            document2.Close();

        }

        /// <summary>
        /// Places one to four per-fan internal pages, then hands the seven detail charts to the
        /// IntFltsReportless helper that matches the fan count, so each helper starts in the slot
        /// the per-fan pages left free. The analysis page lists the top-device and top-fault items
        /// only where their flags are set.
        /// </summary>
        private void CreateIntFltsReport(string FolderPath)
        {

            string path = string.Empty;
            Microsoft.Win32.SaveFileDialog saveFileDia = new Microsoft.Win32.SaveFileDialog();
            saveFileDia.Title = "生成报告";
            saveFileDia.Filter = "*.pdf|*.pdf";
            saveFileDia.FileName = "内部故障报表.pdf";
            saveFileDia.AddExtension = true;

            if (!(bool)saveFileDia.ShowDialog())
            {
                return;
            }

            path = saveFileDia.FileName;

            //pdf文档格式 
            Document document2 = new Document(PageSize.A3);

            PdfWriter writer = PdfWriter.GetInstance(document2, new FileStream(path, FileMode.Create));
            BaseFont basefront = BaseFont.CreateFont("C:/Windows/Fonts/SIMHEI.TTF", BaseFont.IDENTITY_H, false);
            iTextSharp.text.Font font = new iTextSharp.text.Font(basefront, 10);


            document2.Open();

            string pdfitem = string.Empty;
            pdfitem = "报告类型                   ：内部故障";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "场站名称                   ：" + TcpProvider.Instance.PlantName;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "时间段                     ：" + QueryTime;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            pdfitem = "报告生成时间               ：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));


            //这句就是重点，把图片添加进去就行了。

            string imageURL = FolderPath + "\\chartDevIntFltNum.png";
            iTextSharp.text.Image jpeg1 = iTextSharp.text.Image.GetInstance(imageURL);
            jpeg1.ScaleAbsolute(764, 185);
            jpeg1.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg1);

            if (IsMore50)
            {
                string imageURL2 = FolderPath + "\\chartDevIntFltNum2.png";
                iTextSharp.text.Image jpeg2 = iTextSharp.text.Image.GetInstance(imageURL2);
                jpeg2.ScaleAbsolute(764, 185);
                jpeg2.SetAbsolutePosition(35, 600);
                writer.DirectContent.AddImage(jpeg2);
                if (IsMore100)
                {
                    string imageURL3 = FolderPath + "\\chartDevIntFltNum3.png";
                    iTextSharp.text.Image jpeg3 = iTextSharp.text.Image.GetInstance(imageURL3);
                    jpeg3.ScaleAbsolute(764, 185);
                    jpeg3.SetAbsolutePosition(35, 350);
                    writer.DirectContent.AddImage(jpeg3);

                    if (IsMore150)
                    {
                        document2.NewPage();

                        string imageURL4 = FolderPath + "\\chartDevIntFltNum4.png";
                        iTextSharp.text.Image jpeg4 = iTextSharp.text.Image.GetInstance(imageURL4);
                        jpeg4.ScaleAbsolute(764, 185);
                        jpeg4.SetAbsolutePosition(35, 850);
                        writer.DirectContent.AddImage(jpeg4);

                        // Above 150 fans, the fourth per-fan chart took slot 850 of a fresh page,
                        // so this helper continues at slot 600.
                        IntFltsReportless200(FolderPath, document2, writer);

                    }
                    else
                    {
                        // With 101–150 fans all three slots are taken, so this helper opens a new
                        // page before placing anything.
                        IntFltsReportless150(FolderPath, document2, writer);

                    }

                }
                else
                {
                    // With 51–100 fans, slots 850 and 600 are used; this helper starts at 350.
                    IntFltsReportless100(FolderPath, document2, writer);

                }
            }
            else
            {
                // Up to 50 fans only slot 850 is used; this helper starts at 600.
                IntFltsReportless50(FolderPath, document2, writer);

            }

            document2.NewPage();
            //如果需要的话可以在这里再次添加数据
            pdfitem = "数据分析：";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            int num = 1;
            pdfitem = "    " + num + ". " + QueryTime + " 发生内部故障次数最多的设备是： " + DevIntFltExpln;
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            pdfitem = "\r\n\r\n\r\n\r\n";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            // num increases only when an item is printed. With two top devices, the items are
            // numbered 1, 2 and 3, and the overall internal fault item becomes 4.
            if (DevOneMore)
            {
                num++;
                pdfitem = "    " + num + ". " + QueryTime + " " + FstDevIntFltName + " 设备中内部故障次数最多的是： " + FstDevIntFltExpln;
                pdfitem = pdfitem.Replace("\r\n\r\n", "\r\n\r\n    ");
                pdfitem = pdfitem.Replace("\r\n      ", "\r\n    ");
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

                pdfitem = "\r\n\r\n\r\n\r\n";
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            }

            if (DevTwoMore)
            {
                num++;
                pdfitem = "    " + num + ". " + QueryTime + " " + SndDevIntFltName + " 设备中内部故障次数最多的是： " + SndDevIntFltExpln;
                pdfitem = pdfitem.Replace("\r\n\r\n", "\r\n\r\n    ");
                pdfitem = pdfitem.Replace("\r\n      ", "\r\n    ");
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

                pdfitem = "\r\n\r\n\r\n\r\n";
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            }

            if (DevThreeMore)
            {
                num++;
                pdfitem = "    " + num + ". " + QueryTime + " " + ThdDevIntFltName + " 设备中内部故障次数最多的是： " + ThdDevIntFltExpln;
                pdfitem = pdfitem.Replace("\r\n\r\n", "\r\n\r\n    ");
                pdfitem = pdfitem.Replace("\r\n      ", "\r\n    ");
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

                pdfitem = "\r\n\r\n\r\n\r\n";
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            }

            num++;
            pdfitem = "    " + num + ". " + QueryTime + " 发生内部故障次数最多的是： " + IntFltsExpln;
            pdfitem = pdfitem.Replace("\r\n\r\n", "\r\n\r\n    ");
            pdfitem = pdfitem.Replace("\r\n      ", "\r\n    ");
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            pdfitem = "\r\n\r\n\r\n\r\n";
            document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

            // The top-fault items get no indentation replacements, because FstIntFltExpln and its
            // siblings are single lines of fan counts with no line breaks.
            if (FltOneMore)
            {
                num++;
                pdfitem = "    " + num + ". " + QueryTime + " 发生 " + FstIntFltName + " 故障次数最多的设备是： " + FstIntFltExpln;
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

                pdfitem = "\r\n\r\n\r\n\r\n";
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            }

            if (FltTwoMore)
            {
                num++;
                pdfitem = "    " + num + ". " + QueryTime + " 发生 " + SndIntFltName + " 故障次数最多的设备是： " + SndIntFltExpln;
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));

                pdfitem = "\r\n\r\n\r\n\r\n";
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            }

            if (FltThreeMore)
            {
                num++;
                pdfitem = "    " + num + ". " + QueryTime + " 发生 " + ThdIntFltName + " 故障次数最多的设备是： " + ThdIntFltExpln;
                document2.Add(new iTextSharp.text.Paragraph(pdfitem, font));
            }

            document2.Close();
        }

        //50个设备以内
        private void IntFltsReportless50(string FolderPath, Document document, PdfWriter writer)
        {
            // The seven images always come in the same order: three top-device charts, the
            // internal fault-type chart, then the three top-fault charts. Here they fill slots 600
            // and 350 of the current page, then 850/600/350 on a new page, then 850/600.
            string imageURL5 = FolderPath + "\\chartFstDevIntFlt.png";
            iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
            jpeg5.ScaleAbsolute(764, 185);
            jpeg5.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg5);

            string imageURL6 = FolderPath + "\\chartSndDevIntFlt.png";
            iTextSharp.text.Image jpeg6 = iTextSharp.text.Image.GetInstance(imageURL6);
            jpeg6.ScaleAbsolute(764, 185);
            jpeg6.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg6);


            document.NewPage();

            string imageURL7 = FolderPath + "\\chartThdDevIntFlt.png";
            iTextSharp.text.Image jpeg7 = iTextSharp.text.Image.GetInstance(imageURL7);
            jpeg7.ScaleAbsolute(764, 185);
            jpeg7.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg7);

            string imageURL8 = FolderPath + "\\chartIntFltNum.png";
            iTextSharp.text.Image jpeg8 = iTextSharp.text.Image.GetInstance(imageURL8);
            jpeg8.ScaleAbsolute(764, 185);
            jpeg8.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg8);

            string imageURL9 = FolderPath + "\\chartFstIntFlt.png";
            iTextSharp.text.Image jpeg9 = iTextSharp.text.Image.GetInstance(imageURL9);
            jpeg9.ScaleAbsolute(764, 185);
            jpeg9.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg9);


            document.NewPage();

            string imageURL10 = FolderPath + "\\chartSndIntFlt.png";
            iTextSharp.text.Image jpeg10 = iTextSharp.text.Image.GetInstance(imageURL10);
            jpeg10.ScaleAbsolute(764, 185);
            jpeg10.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg10);

            string imageURL11 = FolderPath + "\\chartThdIntFlt.png";
            iTextSharp.text.Image jpeg11 = iTextSharp.text.Image.GetInstance(imageURL11);
            jpeg11.ScaleAbsolute(764, 185);
            jpeg11.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg11);
        }

        //100个设备以内
        private void IntFltsReportless100(string FolderPath, Document document, PdfWriter writer)
        {
            // Starts in slot 350 of the page that holds two per-fan charts, then fills 850/600/350
            // on the next two pages.
            string imageURL5 = FolderPath + "\\chartFstDevIntFlt.png";
            iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
            jpeg5.ScaleAbsolute(764, 185);
            jpeg5.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg5);

            document.NewPage();

            string imageURL6 = FolderPath + "\\chartSndDevIntFlt.png";
            iTextSharp.text.Image jpeg6 = iTextSharp.text.Image.GetInstance(imageURL6);
            jpeg6.ScaleAbsolute(764, 185);
            jpeg6.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg6);

            string imageURL7 = FolderPath + "\\chartThdDevIntFlt.png";
            iTextSharp.text.Image jpeg7 = iTextSharp.text.Image.GetInstance(imageURL7);
            jpeg7.ScaleAbsolute(764, 185);
            jpeg7.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg7);


            string imageURL8 = FolderPath + "\\chartIntFltNum.png";
            iTextSharp.text.Image jpeg8 = iTextSharp.text.Image.GetInstance(imageURL8);
            jpeg8.ScaleAbsolute(764, 185);
            jpeg8.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg8);


            document.NewPage();

            string imageURL9 = FolderPath + "\\chartFstIntFlt.png";
            iTextSharp.text.Image jpeg9 = iTextSharp.text.Image.GetInstance(imageURL9);
            jpeg9.ScaleAbsolute(764, 185);
            jpeg9.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg9);

            string imageURL10 = FolderPath + "\\chartSndIntFlt.png";
            iTextSharp.text.Image jpeg10 = iTextSharp.text.Image.GetInstance(imageURL10);
            jpeg10.ScaleAbsolute(764, 185);
            jpeg10.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg10);

            string imageURL11 = FolderPath + "\\chartThdIntFlt.png";
            iTextSharp.text.Image jpeg11 = iTextSharp.text.Image.GetInstance(imageURL11);
            jpeg11.ScaleAbsolute(764, 185);
            jpeg11.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg11);

        }

        //150个设备以内
        private void IntFltsReportless150(string FolderPath, Document document, PdfWriter writer)
        {
            // The current page is already full, so the seven charts go onto three new pages of
            // three, three and one.
            document.NewPage();

            string imageURL5 = FolderPath + "\\chartFstDevIntFlt.png";
            iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
            jpeg5.ScaleAbsolute(764, 185);
            jpeg5.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg5);

            string imageURL6 = FolderPath + "\\chartSndDevIntFlt.png";
            iTextSharp.text.Image jpeg6 = iTextSharp.text.Image.GetInstance(imageURL6);
            jpeg6.ScaleAbsolute(764, 185);
            jpeg6.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg6);

            string imageURL7 = FolderPath + "\\chartThdDevIntFlt.png";
            iTextSharp.text.Image jpeg7 = iTextSharp.text.Image.GetInstance(imageURL7);
            jpeg7.ScaleAbsolute(764, 185);
            jpeg7.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg7);


            document.NewPage();

            string imageURL8 = FolderPath + "\\chartIntFltNum.png";
            iTextSharp.text.Image jpeg8 = iTextSharp.text.Image.GetInstance(imageURL8);
            jpeg8.ScaleAbsolute(764, 185);
            jpeg8.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg8);

            string imageURL9 = FolderPath + "\\chartFstIntFlt.png";
            iTextSharp.text.Image jpeg9 = iTextSharp.text.Image.GetInstance(imageURL9);
            jpeg9.ScaleAbsolute(764, 185);
            jpeg9.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg9);

            string imageURL10 = FolderPath + "\\chartSndIntFlt.png";
            iTextSharp.text.Image jpeg10 = iTextSharp.text.Image.GetInstance(imageURL10);
            jpeg10.ScaleAbsolute(764, 185);
            jpeg10.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg10);


            document.NewPage();

            string imageURL11 = FolderPath + "\\chartThdIntFlt.png";
            iTextSharp.text.Image jpeg11 = iTextSharp.text.Image.GetInstance(imageURL11);
            jpeg11.ScaleAbsolute(764, 185);
            jpeg11.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg11);
        }

        //大于150个设备
        private void IntFltsReportless200(string FolderPath, Document document, PdfWriter writer)
        {
            // Starts at slot 600, under the fourth per-fan chart; from there the slot sequence is
            // the same as in IntFltsReportless50.
            string imageURL5 = FolderPath + "\\chartFstDevIntFlt.png";
            iTextSharp.text.Image jpeg5 = iTextSharp.text.Image.GetInstance(imageURL5);
            jpeg5.ScaleAbsolute(764, 185);
            jpeg5.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg5);

            string imageURL6 = FolderPath + "\\chartSndDevIntFlt.png";
            iTextSharp.text.Image jpeg6 = iTextSharp.text.Image.GetInstance(imageURL6);
            jpeg6.ScaleAbsolute(764, 185);
            jpeg6.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg6);

            document.NewPage();

            string imageURL7 = FolderPath + "\\chartThdDevIntFlt.png";
            iTextSharp.text.Image jpeg7 = iTextSharp.text.Image.GetInstance(imageURL7);
            jpeg7.ScaleAbsolute(764, 185);
            jpeg7.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg7);

            string imageURL8 = FolderPath + "\\chartIntFltNum.png";
            iTextSharp.text.Image jpeg8 = iTextSharp.text.Image.GetInstance(imageURL8);
            jpeg8.ScaleAbsolute(764, 185);
            jpeg8.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg8);

            string imageURL9 = FolderPath + "\\chartFstIntFlt.png";
            iTextSharp.text.Image jpeg9 = iTextSharp.text.Image.GetInstance(imageURL9);
            jpeg9.ScaleAbsolute(764, 185);
            jpeg9.SetAbsolutePosition(35, 350);
            writer.DirectContent.AddImage(jpeg9);

            document.NewPage();

            string imageURL10 = FolderPath + "\\chartSndIntFlt.png";
            iTextSharp.text.Image jpeg10 = iTextSharp.text.Image.GetInstance(imageURL10);
            jpeg10.ScaleAbsolute(764, 185);
            jpeg10.SetAbsolutePosition(35, 850);
            writer.DirectContent.AddImage(jpeg10);

            string imageURL11 = FolderPath + "\\chartThdIntFlt.png";
            iTextSharp.text.Image jpeg11 = iTextSharp.text.Image.GetInstance(imageURL11);
            jpeg11.ScaleAbsolute(764, 185);
            jpeg11.SetAbsolutePosition(35, 600);
            writer.DirectContent.AddImage(jpeg11);

        }

        #endregion 

        #endregion

        #region 装载一个报表

        //装载事件故障
        private void OnLoadFaults(object obj)
        {
            // Only the dialog and its own errors are handled here; format and read errors are
            // reported inside LoadFaults.
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Title = "打开";
                dlg.Filter = "*.csv|*.csv";
                dlg.AddExtension = true;
                if (!(bool)dlg.ShowDialog())
                {
                    return;
                }
                LoadFaults(dlg.FileName);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "装载故障报表失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 装载OnSaveFaultsCSV保存的报表
        /// </summary>
        public void LoadFaults(string fileName)
        {
            // Parses the CSV written by SaveFaultsCSV line by line. At the first mismatch it shows
            // the format tip and returns; values already assigned, such as QueryTime or
            // ExtFaultsNum, stay applied. On success it switches to loaded mode, rebuilds rows and
            // columns through SetRowColumn, and redraws every chart in the same order as
            // QueryComplete.
            FileStream fs = null;
            StreamReader sr = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open);
                sr = new StreamReader(fs, System.Text.Encoding.Default);
                // Each header check only tests that the label appears in the line; the value is
                // everything after the first comma, so '时间段,abc' gives QueryTime 'abc'. A file
                // shorter than expected makes ReadLine return null, which throws and ends in the
                // catch below.
                string line = sr.ReadLine();
                if (!line.Contains("时间段"))
                {
                    UIHelper.ShowTips("文件格式错误：该文件不是正确的故障统计报表文件！");
                    return;
                }
                QueryTime = line.Substring(line.IndexOf(',') + 1, line.Length - line.IndexOf(',') - 1);

                line = sr.ReadLine();
                if (!line.Contains("外部故障个数"))
                {
                    UIHelper.ShowTips("文件格式错误：该文件不是正确的故障统计报表文件！");
                    return;
                }
                string str = line.Substring(line.IndexOf(',') + 1, line.Length - line.IndexOf(',') - 1);
                int num = 0;
                if (!int.TryParse(str, out num))
                {
                    UIHelper.ShowTips("文件格式错误：该文件不是正确的故障统计报表文件！");
                    return;
                }
                ExtFaultsNum = num;
                line = sr.ReadLine();
                if (!line.Contains("外部故障百分比"))
                {
                    UIHelper.ShowTips("文件格式错误：该文件不是正确的故障统计报表文件！");
                    return;
                }
                string sr1 = line.Substring(line.IndexOf(',') + 1, line.Length - line.IndexOf(',') - 1);
                int num1 = 0;
                if (!int.TryParse(sr1, out num1))
                {
                    UIHelper.ShowTips("文件格式错误：该文件不是正确的故障统计报表文件！");
                    return;
                }
                ExtFaultsPercent = num1;

                // The internal count is not stored in the file, so it is derived from the count
                // and the truncated percentage: 10 external at 25% gives 10 × (100/25 − 1) = 30. A
                // percentage of 0 gives 0, which also avoids dividing by zero.
                InFaultsNum = ExtFaultsPercent == 0 ? 0 : (int)(ExtFaultsNum * (100.0 / ExtFaultsPercent - 1.0));
                sr.ReadLine(); //设备空行             
                string FanHeadLine = sr.ReadLine(); //风机ID
                // Both header lines have a label or an empty cell in column 0, so fan i sits at
                // index i+1. The name line's trailing 总计 and 故障等级 cells lie beyond DevIDs.Length−1
                // and are ignored.
                string[] DevIDs = FanHeadLine.Split(',');
                string FltHeadLine = sr.ReadLine();//风机名称
                string[] DevNames = FltHeadLine.Split(',');
                
                List<FanModel> fans = new List<FanModel>();

                for (int i = 0; i < DevIDs.Length - 1; i++)
                {
                    FanModel fan = new FanModel();
                    byte id;
                    // Each ID must parse as a byte (0–255). Any other text, including an empty
                    // cell, aborts with the format tip.
                    if (!byte.TryParse(DevIDs[i + 1], out id))
                    {
                        UIHelper.ShowTips("文件格式错误：该文件不是正确的故障统计报表文件！");
                        return;
                    }
                    fan.Fanid = id;
                    fan.Name = DevNames[i + 1];
                    fans.Add(fan);
                }

                List<FaultStatisticModel> TmpFaults = new List<FaultStatisticModel>();


                // Every remaining line is treated as a fault row. A row with fewer cells than
                // there are fans throws IndexOutOfRangeException, which the catch below reports.
                while (!sr.EndOfStream)
                {
                    string FltGroupline = sr.ReadLine();
                    string[] FltGroup = FltGroupline.Split(',');
                    // The saved 总计 row is skipped because SetRowColumn rebuilds it from the other
                    // rows.
                    if (FltGroup[0] == "总计")
                    {
                        continue;
                    }
                    FaultStatisticModel Flt = new FaultStatisticModel();
                    Flt.FaultName = FltGroup[0];
                    int fltLevel = 0;
                    // The level comes from the last cell. An unparsable level becomes 0, which
                    // SetRowColumn counts as internal because it is below 20.
                    if (!int.TryParse(FltGroup[FltGroup.Length - 1], out fltLevel))
                    {
                        Flt.Level = 0;
                    }
                    else
                    {
                        Flt.Level = fltLevel;
                    }

                    for (int i = 0; i < DevIDs.Length - 1; i++)
                    {
                        int temp;
                        if (!int.TryParse(FltGroup[i + 1], out temp))
                        {
                            UIHelper.ShowTips("文件格式错误：该文件不是正确的故障统计报表文件！");
                            return;
                        }
                        // Counts are keyed by the fan ID parsed again from the header. The row's
                        // saved total cell, just before the level, is not read.
                        Flt.FaultNum[Byte.Parse(DevIDs[i + 1])] = temp;
                    }
                    TmpFaults.Add(Flt);
                }

                sr.Close();
                fs.Close();

                // loadStatus must be true before SetRowColumn runs, so that columns come from the
                // file's fans and GetSumLoaded is used. In loaded mode the external count and
                // percentage read above are not recalculated.
                loadStatus = true;
                SetRowColumn(TmpFaults,fans);

                // Keeps only the part after the last backslash. A non-empty LoadFileName disables
                // saving through IsSaveBtnEnable.
                int idx = fileName.LastIndexOf('\\');
                string tmpname = fileName.Substring(idx + 1, fileName.Length - idx - 1);
                LoadFileName = tmpname;

                UIHelper.IfApplication(() => MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "装载故障报表成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk));

                // The draws follow their dependencies. The page-2 to page-4 draws set the IsMore
                // flags; DrawChartDevIntFltNum chooses the top internal devices before their
                // charts; DrawChartIntFltNum chooses the top faults before DrawChartFstIntFlt and
                // its siblings.
                UIHelper.IfApplication(DrawChartExtPercent);
                DrawChartDevFltNum();
                IsDevFlt2 = true;
                DrawChartDevFltNum2();
                DrawChartDevFltNum3();
                DrawChartDevFltNum4();
                IsDevFlt2 = false;
                DrawChartDevFltNumFst();
                DrawChartFltsNum();
                DrawChartFltsNumFst();

                // Loading does not change IsOneDev, so this branch follows the last live query's
                // device choice.
                if (IsOneDev)
                {
                    DrawChartOneDevFltNum();
                }

                DrawChartDevIntFltNum();
                IsDevFlt2 = true;
                DrawChartDevIntFltNum2();
                DrawChartDevIntFltNum3();
                DrawChartDevIntFltNum4();
                IsDevFlt2 = false;
                DrawChartFstDevIntFlt();
                DrawChartSndDevIntFlt();
                DrawChartThdDevIntFlt();
                DrawChartIntFltNum();
                DrawChartFstIntFlt();
                DrawChartSndIntFlt();
                DrawChartThdIntFlt();

                DrawChartDevExtFltNum();
                IsDevFlt2 = true;
                DrawChartDevExtFltNum2();
                DrawChartDevExtFltNum3();
                DrawChartDevExtFltNum4();
                DrawChartExtFltNum();
                IsDevFlt2 = false;

            }
            catch (Exception ex)
            {
                // This path closes the reader and stream only when an exception occurs; the
                // success path closes them before redrawing.
                if (sr != null)
                {
                    sr.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                UIHelper.ShowTips("装载故障报表失败！");
            }
        }

        #endregion

        #region 自定义时间段查询

        /// <summary>
        /// Uses the command parameter as the new period label. A parameter that is not a string
        /// becomes null, which OnQuery then rejects as a period error.
        /// </summary>
        public void OnUserDefine(object obj)
        {
            if (CancelUserDefine)
            {
                return;
            }

            string str = obj as string;

            DateTimeStr = str;

            canquerry = true; 
        }

        #endregion

        #region 近似时间段查询

        /// <summary>
        /// The parameter is a string index: 0 year, 1 half-year, 2 quarter, 3 month, and 4 or any
        /// other integer half-month. A non-integer parameter leaves the period unchanged.
        /// </summary>
        private void OnRecent(object obj)
        {
            int num = 0;
            if (!int.TryParse(obj as string, out num))
            {
                return;
            }
            switch (num)
            {
                case 0:
                    DateTimeStr = "按年度";
                    break;
                case 1:
                    DateTimeStr = "按半年";
                    break;
                case 2:
                    DateTimeStr = "按季度";
                    break;
                case 3:
                    DateTimeStr = "按月份";
                    break;
                case 4:
                    DateTimeStr = "按半月";
                    break;
                default:
                    DateTimeStr = "按半月";
                    break;
            }
            canquerry = true; 
        }

          #endregion

        /// <summary>
        /// Validates the device and period, builds the zero-based period index and QueryTime,
        /// leaves loaded mode and sends the request. The response wait runs on a thread-pool
        /// thread, and QueryComplete finishes the work on the UI thread. Any validation error
        /// returns before Faults is cleared, so the previous rows stay.
        /// </summary>
        public void OnQuery(object obj)
        {
            // With the connection closed, only ComFail is raised; the previous results stay on
            // screen.
            if (TcpProvider.Instance.IsOpen == false)
            {
                ComFail = true;
            }
            else
            {
                if (IsBusy)
                {
                    return;
                }
                //设置单台查询和总查询的标志
                string FanItemName = DevItem.Content.ToString();
                // If no provider fan matches the selected name, SelectFan and both device flags
                // keep their previous values.
                if (FanItemName == "全部")
                {
                    SelectFan = null;
                    IsAllDev = true;
                    IsOneDev = false;
                }
                else
                {
                    ObservableCollection<FanModel> fanmodel = new ObservableCollection<FanModel>(TcpProvider.Instance.Fans);
                    foreach (var p in fanmodel)
                    {
                        if (p.Name == FanItemName)
                        {
                            SelectFan = p;
                            IsAllDev = false;
                            IsOneDev = true;
                            ChartOneDevFltNumTitle = SelectFan.Name + "设备故障数统计";
                            OneDevName = " " + SelectFan.Name + "设备 ";
                            break;
                        }
                    }

                }

                // The counters are reset before the period is validated, so a rejected period
                // still leaves them at zero.
                ExtFaultsNum = 0;
                ExtFaultsPercent = 0;
                InFaultsNum = 0;

                int year = 0;
                if (!int.TryParse(YearItem.Content.ToString(), out year))
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "时间段设置错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                ftQueryYear = year;
                // ftQueryIndex is zero-based within the year. Half-year 上 gives 0, otherwise 1.
                // Quarter q gives q−1, and month m gives m−1. Half-month reads the month box and
                // gives (m−1)×2 for 上 and (m−1)×2+1 otherwise, so March 下 is 5 and December 下 is
                // 23.
                switch (DateTimeStr)
                {
                    case "按年度":
                        {
                            ftQueryType = FaultRecordType.Year;
                            ftQueryIndex = 0;

                            QueryTime = string.Format("{0}年",ftQueryYear);

                            break;
                        }
                    case "按半年":
                        {
                            ftQueryType = FaultRecordType.HalfYear;
                            ftQueryIndex = HalfYearItem.Content.ToString() == "上" ? 0 : 1;

                            QueryTime = string.Format("{0}年{1}半年",ftQueryYear,HalfYearItem.Content.ToString());
                         
                            break;
                        }
                    case "按季度":
                        {
                            ftQueryType = FaultRecordType.Quarter;
                            int qindex;
                            if (!int.TryParse(QuarterItem.Content.ToString(), out qindex))
                            {
                                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "时间段设置错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                            ftQueryIndex = qindex - 1;
    
                            QueryTime = string.Format("{0}年第{1}季度",ftQueryYear,QuarterItem.Content.ToString());

                            break;
                        }
                    case "按月份":
                        {
                            ftQueryType = FaultRecordType.Month;
                            int mindex;
                            if (!int.TryParse(MonthItem.Content.ToString(), out mindex))
                            {
                                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "时间段设置错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                            ftQueryIndex = mindex - 1;

                            QueryTime = string.Format("{0}年{1}月",ftQueryYear,MonthItem.Content.ToString());

                            break;
                        }
                    case "按半月":
                        {
                            ftQueryType = FaultRecordType.HalfMonth;
                            int hmindex;
                            if (!int.TryParse(MonthItem.Content.ToString(), out hmindex))
                            {
                                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "时间段设置错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                            ftQueryIndex = HalfMonthItem.Content.ToString() == "上" ? (hmindex - 1) * 2 : (hmindex - 1) * 2 + 1;

                            QueryTime = string.Format("{0}年{1}月{2}半月", ftQueryYear, MonthItem.Content.ToString(), HalfMonthItem.Content.ToString());

                            break;
                        }
                    default:
                        {
                            MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "时间段设置错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                }

                // Leaving loaded mode makes SetRowColumn use the provider's fans again. Clearing
                // LoadFileName lets saving be enabled again once results arrive.
                loadStatus = false;
                LoadFileName = string.Empty;

                ComFail = false;
                QuerryFail = false;
                Is2000 = false;

                // Clearing the rows also empties Fans, whose getter returns an empty list while
                // Faults is empty, so the table shows nothing while the request is pending.
                Faults.Clear();
                // The returned index identifies this request's replies in
                // CldTcpProvider.Instance.ResponseList. It is passed both as the argument and as
                // the async state, so QueryComplete can look the replies up.
                uint msgidx = (uint)CldTcpProvider.Instance.SendGetFaultStatisticMsg(TcpProvider.Instance.WindFieldID, ftQueryType, ftQueryYear, ftQueryIndex);
                Func<uint, bool> SearchRespAsyn = (msgid) => { return CldTcpProvider.Instance.SearchRespInList(msgid); };
                // Delegate BeginInvoke, a .NET Framework feature, runs SearchRespInList on a
                // thread-pool thread so the UI thread is not blocked during the wait.
                // QueryComplete is the callback.
                SearchRespAsyn.BeginInvoke(msgidx, new AsyncCallback(QueryComplete), msgidx);

                IsBusy = true;
            }

        }

        /// <summary>
        /// Runs on the thread-pool thread. EndInvoke returns whether a reply was found, and all
        /// view-model work is queued to the UI thread. On success every reply for the message is
        /// processed; on failure the table and every chart are cleared. Both paths then redraw all
        /// charts, take the listfans snapshot and release IsBusy. A notice of type 1 is the
        /// exception: it empties the table and returns at once.
        /// </summary>
        private void QueryComplete(IAsyncResult itfAR)
        {
            Func<uint, bool> asyn;
            // Casting to AsyncResult recovers the delegate, so EndInvoke is called on the same
            // instance that started the call.
            AsyncResult ar = (AsyncResult)(itfAR);
            asyn = (Func<uint, bool>)ar.AsyncDelegate;
            bool fts = asyn.EndInvoke(itfAR); //故障统计成功标识

            UIHelper.BeginInvoke(new Action(
                 () =>
                 {
                     List<FaultStatisticModel> tmp = new List<FaultStatisticModel>();
                     List<FaultStatisticModel> tmp2 = new List<FaultStatisticModel>();

                     if (fts)
                     {
                         // ar.AsyncState holds the message index that OnQuery passed in.
                         foreach (IResponse resp in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                         {
                             if (resp is ST_HWNTP_NEW_NOTICE_MSG)
                             {
                                 // A type-1 notice ends the handling at once: rows are emptied,
                                 // listfans is refreshed, IsBusy is released, and the chart redraw
                                 // and the requery call below are skipped.
                                 if ((resp as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                                 {
                                     SetRowColumn(new List<FaultStatisticModel>(), null);
                                     listfans = new List<FanModel>(Fans);
                                     IsBusy = false;
                                     return;
                                 }
                             }
                             else if (resp is HWNTP_GET_FAULTSTATISTICSDATA_RESPONSE)
                             {
                                 // Records are grouped by event code, then within each event by
                                 // cDevID. Each (event, cDevID) pair becomes one table row holding
                                 // a count per converter ID.
                                 HWNTP_GET_FAULTSTATISTICSDATA_RESPONSE resp2 = resp as HWNTP_GET_FAULTSTATISTICSDATA_RESPONSE;
                                 //按事件分组  
                                 var r = from p in resp2.stFaultStatisticsInfo
                                         group p by p.nEventCode into g
                                         select g;

                                 foreach (var g in r)
                                 {
                                     //按风机分组
                                     FanModel fan;
                                     // The fan is looked up from the first record of the event
                                     // group only. If that fan is unknown or disabled, the whole
                                     // event group is skipped, including records for other
                                     // converters.
                                     if (!TcpProvider.Instance.Fandic.TryGetValue((byte)g.ElementAt(0).nConvID, out fan))
                                     {
                                         continue;
                                     }
                                     if (!fan.IsEnbaled)
                                     {
                                         continue;
                                     }
                                     var g1 = from w in g
                                              group w by w.cDevID into ww
                                              select ww;

                                     foreach (var h in g1)
                                     {
                                         // Name, level and explanation come from
                                         // TcpProvider.Instance.GetEventFromCode, called with the
                                         // event code, the first record's converter ID and the
                                         // group's cDevID.
                                         FaultStatisticModel model = new FaultStatisticModel();

                                         //生成FaultStatisticModle
                                         EventDes ed = TcpProvider.Instance.GetEventFromCode(g.Key, (byte)g.ElementAt(0).nConvID, (sbyte)h.Key);
                                         model.FaultName = ed.EventName;
                                         model.Level = ed.Level;
                                         model.FaultExplanation = ed.EventExplanation;
                                         foreach (FAULTSTATISTICS_INFO item1 in h.AsEnumerable())
                                         {
                                             // Counts are assigned, not added: if two records in
                                             // one group share a converter ID, the later lTotalNum
                                             // is kept.
                                             model.FaultNum[(byte)item1.nConvID] = item1.lTotalNum;

                                         }
                                         tmp2.Add(model);
                                     }
                                 }

                                 //排序
                                 tmp = (from i in tmp2
                                        orderby i.Level descending
                                        select i).ToList();

                                 // nRecordResult 1 or 2 raises QuerryFail, which only the next
                                 // OnQuery clears. 3 sets Is2000, and any other value clears it.
                                 if (resp2.nRecordResult == 1 || resp2.nRecordResult == 2)
                                 {
                                     QuerryFail = true;
                                 }

                                 Is2000 = resp2.nRecordResult == 3;

                                 // tmp2 lives across all data replies of this message. Each reply
                                 // re-sorts the accumulated rows by Level, descending (equal
                                 // levels keep arrival order), and SetRowColumn rebuilds the table
                                 // from them.
                                 SetRowColumn(tmp);

                                 // IsFaultNull also drives IsSaveBtnEnable, so an empty result
                                 // disables saving.
                                 if(tmp.Count == 0)
                                 {
                                     IsFaultNull = true;
                                 }
                                 else
                                 {
                                     IsFaultNull = false; 
                                 }

                             }
                         }


                     }
                     else
                     {
                         // The Clear* methods use every chart field without a null check, so all
                         // charts must be registered through the Build* methods before a wait can
                         // fail.
                         ComFail = true;
                         SetRowColumn(new List<FaultStatisticModel>(), null);
                         ClearChartGraphAllFlt();
                         ClearChartGraphIntFlt();
                         ClearChartGraphExtFlt();
                         IsFaultNull = true;
                     }

                    //全部故障
                    UIHelper.IfApplication(DrawChartExtPercent);
                    // The remaining draws run directly and in dependency order: later ones read
                    // state set by earlier ones, such as the IsMore flags, IntFaults, the top
                    // devices and the top faults.
                    DrawChartDevFltNum();
                    IsDevFlt2 = true;
                    DrawChartDevFltNum2();
                    DrawChartDevFltNum3();
                    DrawChartDevFltNum4();
                    IsDevFlt2 = false;
                    DrawChartDevFltNumFst();
                    DrawChartFltsNum();
                    DrawChartFltsNumFst();
                         
                    if(IsOneDev)
                    {
                        DrawChartOneDevFltNum();
                    }

                    //内部故障
                    DrawChartDevIntFltNum(); 
                    IsDevFlt2 = true;
                    DrawChartDevIntFltNum2();
                    DrawChartDevIntFltNum3();
                    DrawChartDevIntFltNum4();
                    IsDevFlt2 = false;
                    DrawChartFstDevIntFlt();
                    DrawChartSndDevIntFlt();
                    DrawChartThdDevIntFlt();
                    DrawChartIntFltNum(); 
                    DrawChartFstIntFlt();
                    DrawChartSndIntFlt();
                    DrawChartThdIntFlt();


                    DrawChartDevExtFltNum();
                    IsDevFlt2 = true;
                    DrawChartDevExtFltNum2();
                    DrawChartDevExtFltNum3();
                    DrawChartDevExtFltNum4();
                    DrawChartExtFltNum();
                    IsDevFlt2 = false;
                     
                    // listfans is copied only here and in the type-1 notice branch, so a CSV
                    // always uses the columns of the last completed query.
                    listfans = new List<FanModel>(Fans);
                    IsBusy = false;
                    UIHelper.InvalidateRequerySuggested();
                }));
        }

        private bool CanQuery(object obj)
        {
            return !IsBusy;
        }

        /// <summary>
        /// 设置Fauls和行列对应关系
        /// </summary>
        /// <param name="faults">故障列表</param>
        private void SetRowColumn(List<FaultStatisticModel> faults, List<FanModel> fans = null)
        {
            // Rebuilds rows, columns and totals from one fault list. Columns come from the file's
            // fans in loaded mode (empty when none are given) and from the provider otherwise. For
            // each fan it sums every row into 总计, rows with Level below 20 into the internal
            // aggregate and the rest into the external one. 总计 gets Level 1000 and becomes the
            // last row. Only live mode recomputes the external count, percentage and internal
            // count.
            Faults = new ObservableCollection<FaultStatisticModel>(faults);
            ObservableCollection<FanModel> tmpFans;
            List<FanModel> FansWithZeroFaultCnt = new List<FanModel>();
            if (loadStatus)
            {
                if (fans == null)
                {
                    tmpFans = new ObservableCollection<FanModel>();
                }
                else
                {
                    tmpFans = new ObservableCollection<FanModel>(fans);
                }
            }
            else
            {
                tmpFans = new ObservableCollection<FanModel>(TcpProvider.Instance.Fans);
            }

            FaultStatisticModel intmodel = new FaultStatisticModel();
            FaultStatisticModel extmodel = new FaultStatisticModel();
            FaultStatisticModel summodel = new FaultStatisticModel();
            summodel.FaultName = "总计";
            summodel.Level = 1000;
            // Each aggregate entry is set to 0 before summing, so fans with no records still get a
            // count of 0.
            foreach (FanModel f in tmpFans)
            {
                summodel.FaultNum[f.Fanid] = 0;
                intmodel.FaultNum[f.Fanid] = 0;
                extmodel.FaultNum[f.Fanid] = 0;

                foreach (FaultStatisticModel fs in Faults)
                {
                    summodel.FaultNum[f.Fanid] += fs.FaultNum[f.Fanid];

                    // Level 20 is the split used throughout this class: below 20 is internal, 20
                    // and above is external.
                    if (fs.Level < 20)
                    {
                        intmodel.FaultNum[f.Fanid] += fs.FaultNum[f.Fanid];
                    }
                    else
                    {
                        extmodel.FaultNum[f.Fanid] += fs.FaultNum[f.Fanid];
                    }
                }

                if (summodel.FaultNum[f.Fanid] == 0)
                {
                    FansWithZeroFaultCnt.Add(f);
                }
            }

            this.DevAllFltNum = summodel;
            Faults.Add(summodel);
            this.DevExtFltNum = extmodel;
            this.DevIntFltNum = intmodel;

            // When the FrtStaColumnType setting equals Part (case-insensitive), fans whose 总计 is 0
            // are dropped from the columns. Their aggregate entries remain, so the totals do not
            // change. For fans A with 0 faults and B with 3, only column B is shown.
            var r_FrtStaColumnType = ConfigMgr.GetAppSetting("FrtStaColumnType");
            if (string.Compare(r_FrtStaColumnType, "Part", true) == 0)
            {
                foreach (var fanWithZeroFaultCnt in FansWithZeroFaultCnt)
                {
                    tmpFans.Remove(fanWithZeroFaultCnt);
                }
            }

            //生成行列集合;
            Fans = tmpFans;

            // Loaded rows use GetSumLoaded; live rows use GetSum and feed the counters below.
            if (loadStatus)
            {
                foreach (FaultStatisticModel item in Faults)
                {
                    item.GetSumLoaded();
                }
            }
            else
            {
                // count is the external total and count2 the overall total, both without the 总计
                // row. For 3 external of 7, ExtFaultsPercent is (int)(3/7×100) = 42 and
                // InFaultsNum is 4. With no faults both are 0.
                int count = 0;
                int count2 = 0;
                foreach (FaultStatisticModel item in Faults)
                {
                    item.GetSum();
                    if (item.FaultName == "总计")
                    {
                        continue;
                    }
                    //对所有故障做总计
                    count2 += item.Sum;

                    //对外部故障做总计
                    if (item.Level >= 20)
                    {
                        count += item.Sum;

                    }
                }
                ExtFaultsNum = count;

                if (count2 == 0)
                {
                    ExtFaultsPercent = 0;
                    InFaultsNum = 0;
                }
                else
                {
                    ExtFaultsPercent = (int)(((double)count / count2) * 100);
                    InFaultsNum = count2 - count;
                }
            }

        }

        public void ClearTableRowColumn()
        {
            // The current loadStatus is kept. In live mode the provider's fans stay as columns,
            // with a 总计 row of zeros, since Faults is no longer empty.
            SetRowColumn(new List<FaultStatisticModel>(), null);
        }

        /// <summary>
        /// 根据月份得到季度
        /// </summary>
        /// <param name="month"></param>
        /// <returns></returns>
        private int Month2Quarter(int month)
        {
            // Maps months 1–3 to 1, 4–6 to 2, 7–9 to 3 and 10–12 to 4; any other value gives −1.
            switch (month)
            {
                case 1:
                case 2:
                case 3:
                    return 1;
                case 4:
                case 5:
                case 6:
                    return 2;
                case 7:
                case 8:
                case 9:
                    return 3;
                case 10:
                case 11:
                case 12:
                    return 4;
                default:
                    return -1;
            }

        }

        #region 显示图形

        #region 全部故障的方法

        public void BuildChartExtPercent(Visifire.Charts.Chart chart)
        {
            // The Build* methods only store the view's chart; the Draw methods called by
            // QueryComplete and LoadFaults fill it later.
            chartExtPercent = chart;
        }

        public void BuildChartDevFltNum(Visifire.Charts.Chart chart)
        {
            chartDevFltNum = chart;
        }

        public void BuildChartDevFltNum2(Visifire.Charts.Chart chart)
        {
            chartDevFltNum2 = chart;
        }

        public void BuildChartDevFltNum3(Visifire.Charts.Chart chart)
        {
            chartDevFltNum3 = chart;
        }

        public void BuildChartDevFltNum4(Visifire.Charts.Chart chart)
        {
            chartDevFltNum4 = chart;
        }

        public void BuildChartDevFltNumFst(Visifire.Charts.Chart chart)
        {
            chartDevFltNumFst = chart;
        }

        public void BuildChartFltsNum(Visifire.Charts.Chart chart)
        {
            chartFltsNum = chart;
        }

        public void BuildChartFltsNumFst(Visifire.Charts.Chart chart)
        {
            chartFltsNumFst = chart;
        }

        public void BuildChartOneDevFltNum(Visifire.Charts.Chart chart)
        {
            chartOneDevFltNum = chart;
        }


        /// <summary>
        /// 清空图表对象的Series
        /// </summary>
        public void ClearChartGraphAllFlt()
        {
            // Unlike the Draw methods, none of these calls is null-checked, so every chart of this
            // group, including the one-device chart, must be registered.
            chartExtPercent.Series.Clear();
            chartDevFltNum.Series.Clear();
            chartDevFltNum2.Series.Clear();
            chartDevFltNum3.Series.Clear();
            chartDevFltNum4.Series.Clear();
            chartDevFltNumFst.Series.Clear();
            chartFltsNum.Series.Clear();
            chartFltsNumFst.Series.Clear();
            chartOneDevFltNum.Series.Clear();
        }

        /// <summary>
        /// Pie of InFaultsNum against ExtFaultsNum. Labels show name, value and percentage to two
        /// decimals, so 4 internal and 3 external label the external slice '外部故障,3(42.86%)'.
        /// </summary>
        public void DrawChartExtPercent()
        {
            if (chartExtPercent == null)
            {
                return;
            }
            chartExtPercent.View3D = false;
            chartExtPercent.Series.Clear();
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Pie;
            ds.Bevel = false;
            ds.ShadowEnabled = true;
            ds.PercentageFormatString = "#0.00";
            ds.LightingEnabled = true;
            ds.BorderColor = Brushes.WhiteSmoke;
            ds.BorderThickness = new Thickness(2);
            ds.LabelText = "#AxisXLabel,#YValue(#Percentage%)";
            for (int i = 0; i < 2; i++)
            {
                DataPoint dp = new DataPoint();
                switch (i)
                {
                    case 0:
                        {
                            dp.AxisXLabel = "内部故障";
                            dp.YValue = InFaultsNum;
                            // The slice colours come from BackgroundConverter.BrushArray entries 0
                            // and 2, so that array must hold at least three brushes.
                            dp.Color = (Zaltetec.Monitoring.View.Converters.BackgroundConverter.BrushArray)[0];
                            break;
                        }
                    case 1:
                        {
                            dp.AxisXLabel = "外部故障";
                            dp.YValue = ExtFaultsNum;
                            dp.Color = (Zaltetec.Monitoring.View.Converters.BackgroundConverter.BrushArray)[2];
                            break;
                        }
                }
                ds.DataPoints.Add(dp);
            }

            chartExtPercent.Series.Add(ds);
        }

        /// <summary>
        /// First page of per-fan totals, in the current column order; fans beyond index 49 go to
        /// the paging charts.
        /// </summary>
        public void DrawChartDevFltNum()
        {
            if (chartDevFltNum == null)
            {
                return;
            }
            chartDevFltNum.Series.Clear();
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 0; i < Math.Min(Fans.Count, 50); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevAllFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }
            
            chartDevFltNum.Series.Add(ds);
        }

        /// <summary>
        /// Also sets IsMore50: it is false, and no series is drawn, for 50 fans or fewer. The
        /// internal and external page-2 draws rewrite the flag from the same Fans.Count. If this
        /// chart is unregistered, the flag is left unchanged.
        /// </summary>
        public void DrawChartDevFltNum2()
        {
            if (chartDevFltNum2 == null)
            {
                return;
            }
            chartDevFltNum2.Series.Clear();
            if (Fans.Count <= 50)
            {
                IsMore50 = false;
                return;
            }
            IsMore50 = true;
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 50; i < Math.Min(Fans.Count, 100); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevAllFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevFltNum2.Series.Add(ds);
        }

        /// <summary>
        /// Fans at indices 100–149; sets IsMore100 the same way.
        /// </summary>
        public void DrawChartDevFltNum3()
        {
            if (chartDevFltNum3 == null)
            {
                return;
            }
            chartDevFltNum3.Series.Clear();

            if (Fans.Count <= 100)
            {
                IsMore100 = false;
                return;
            }
            IsMore100 = true;

            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 100; i < Math.Min(Fans.Count, 150); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevAllFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevFltNum3.Series.Add(ds);
        }

        /// <summary>
        /// Every fan from index 150 on, with no upper bound; sets IsMore150.
        /// </summary>
        public void DrawChartDevFltNum4()
        {
            if (chartDevFltNum4 == null)
            {
                return;
            }
            chartDevFltNum4.Series.Clear();
            if (Fans.Count <= 150)
            {
                IsMore150 = false;
                return;
            }
            IsMore150 = true;

            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 150; i < Fans.Count; i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevAllFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevFltNum4.Series.Add(ds);
        }

        /// <summary>
        /// Ranks a copy of Fans by total, descending. Swapping only on a strictly smaller key keeps
        /// equal fans in column order. A 5, B 9, C 2, D 9 sort to B, D, A, C, so the chart shows B,
        /// D, A and DevFltExpln becomes 'B（9次）、D（9次）、A（5次）。'.
        /// </summary>
        public void DrawChartDevFltNumFst()
        {
            if (chartDevFltNumFst == null)
            {
                return;
            }
            chartDevFltNumFst.Series.Clear();

            ObservableCollection<FanModel> TmpFans = new ObservableCollection<FanModel>(Fans);
            if (TmpFans.Count == 0)
            {
                // An empty fan list returns before DevFltExpln is rewritten, so the previous text
                // remains.
                return;
            }

            int x = 0;
            int y = 0;
            FanModel tmp = new FanModel();
            for (int i = 0; i < TmpFans.Count - 1; i++)
            {
                for (int j = 0; j < TmpFans.Count - 1 - i; j++)
                {
                    FanModel a = TmpFans[j];
                    FanModel b = TmpFans[j + 1];
                    x = DevAllFltNum.FaultNum[a.Fanid];
                    y = DevAllFltNum.FaultNum[b.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFans[j];
                        TmpFans[j] = TmpFans[j + 1];
                        TmpFans[j + 1] = tmp;
                    }

                }
            }
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            string expln = string.Empty;
            if (TmpFans.Count <= 3)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = fan.Name;
                    dp.YValue = DevAllFltNum.FaultNum[fan.Fanid];
                    ds.DataPoints.Add(dp);
                    expln += fan.Name + "（" + DevAllFltNum.FaultNum[fan.Fanid] + "次）" + "、";
                }

                chartDevFltNumFst.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    FanModel fan = TmpFans[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = fan.Name;
                    dp.YValue = DevAllFltNum.FaultNum[fan.Fanid];
                    ds.DataPoints.Add(dp);
                    expln += fan.Name + "（" + DevAllFltNum.FaultNum[fan.Fanid] + "次）" + "、";
                }
                chartDevFltNumFst.Series.Add(ds);
            }

            // The trailing 、 becomes 。; with no fans the text stays an empty string.
            if (expln != string.Empty)
            {
                expln = expln.Remove(expln.Length - 1);
                expln += "。";
            }
            DevFltExpln = expln;
        }

        /// <summary>
        /// Ranks a copy of Faults, including 总计, by the sum across fans. It charts at most 40 fault
        /// types and writes FltsExpln from the top rows.
        /// </summary>
        public void DrawChartFltsNum()
        {
            if (chartFltsNum == null)
            {
                return;
            }
            chartFltsNum.Series.Clear();
            ObservableCollection<FaultStatisticModel> TmpFaults = new ObservableCollection<FaultStatisticModel>(Faults);
            //气泡排序
            if (TmpFaults.Count == 0)
            {
                return;
            }

            int x = 0;
            int y = 0;
            FaultStatisticModel tmp = new FaultStatisticModel();
            for (int i = 0; i < TmpFaults.Count - 1; i++)
            {
                for (int j = 0; j < TmpFaults.Count - 1 - i; j++)
                {
                    FaultStatisticModel a = TmpFaults[j];
                    FaultStatisticModel b = TmpFaults[j + 1];
                    a.GetSum();
                    b.GetSum();
                    x = a.Sum;
                    y = b.Sum;
                    if (x < y)
                    {
                        tmp = TmpFaults[j];
                        TmpFaults[j] = TmpFaults[j + 1];
                        TmpFaults[j + 1] = tmp;
                    }

                }
            }
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFaults.Count <= 41)
            {

                foreach (FaultStatisticModel flt in TmpFaults)
                {
                    flt.GetSum();
                    if (flt.FaultName == "总计")
                    {
                        continue;
                    }
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.Sum;
                    ds.DataPoints.Add(dp);
                }
                chartFltsNum.Series.Add(ds);
            }
            else
            {
                for (int i = 1; i < 41; i++)
                {
                    FaultStatisticModel flt = TmpFaults[i];
                    flt.GetSum();
                    if (flt.FaultName == "总计")
                    {
                        continue;
                    }
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.Sum;
                    ds.DataPoints.Add(dp);
                }
                chartFltsNum.Series.Add(ds);
            }

            //更改说明标签
            string explanationstr = string.Empty;
            // With AllFltFlg true, DisplayFltsExpln reads the first four sorted rows, so that
            // three faults are named alongside the 总计 row.
            DisplayFltsExpln(TmpFaults, out explanationstr, true);
            // Every run of five spaces becomes a newline followed by six spaces; the PDF code
            // later turns those into four-space indents.
            explanationstr = explanationstr.Replace("     ", "\r\n      ");
            FltsExpln = explanationstr;
        }

        /// <summary>
        /// 显示前3故障或前4故障标签
        /// </summary>
        /// <param name="Faults"></param>
        public void DisplayFltsExpln(ObservableCollection<FaultStatisticModel> Faults, out string explanationstr, bool AllFltFlg = true)
        {
            
            // Builds a one-line list of up to fltscnt names ('A、B、C。'), then, for the same rows, a
            // blank line and 'name：explanation' for each. Four rows are read when AllFltFlg is
            // true (for lists that still hold 总计) and three otherwise. 总计 is skipped in both
            // passes, so one fewer name than fltscnt can appear.
            int fltscnt = 4;
            if (!AllFltFlg)
            {
                fltscnt = 3;
            }

            string explanation1 = string.Empty;
            if (Faults.Count <= fltscnt)
            {

                foreach (FaultStatisticModel item in Faults)
                {
                    if (item.FaultName == "总计")
                    {
                        continue;
                    }
                    explanation1 = explanation1 + item.FaultName + "、";
                }
            }
            else
            {
                for (int i = 0; i < fltscnt; i++)
                {
                    FaultStatisticModel item = Faults[i];
                    if (item.FaultName == "总计")
                    {
                        continue;
                    }
                    explanation1 = explanation1 + item.FaultName + "、";

                }

            }
            if (explanation1 != string.Empty)
            {
                explanation1 = explanation1.Remove(explanation1.Length - 1);
                explanation1 += "。";
            }
            if (Faults.Count <= fltscnt)
            {

                foreach (FaultStatisticModel item in Faults)
                {
                    if (item.FaultName == "总计")
                    {
                        continue;
                    }
                    if (!AllFltFlg)
                    {
                        explanation1 += "\r\n\r\n" + item.FaultName + "：" + item.FaultExplanation;
                    }
                    else
                    {
                        explanation1 += "\r\n\r\n" + item.FaultName + "：" + item.FaultExplanation;
                    }
                            
                }
            }
            else
            {
                for (int i = 0; i < fltscnt; i++)
                {
                    FaultStatisticModel item = Faults[i];
                    if (item.FaultName == "总计")
                    {
                        continue;
                    }
                    
                    if (!AllFltFlg)
                    {
                        explanation1 += "\r\n\r\n" + item.FaultName + "：" + item.FaultExplanation;
                    }
                    else
                    {
                        explanation1 += "\r\n\r\n" + item.FaultName + "：" + item.FaultExplanation;
                    }
                }
            }
            explanationstr = explanation1;
        }

        /// <summary>
        /// Same ranking as DrawChartFltsNum, but at most three faults are charted: every non-总计 row
        /// when there are four rows or fewer, otherwise sorted indices 1 to 3.
        /// </summary>
        public void DrawChartFltsNumFst()
        {
            if (chartFltsNumFst == null)
            {
                return;
            }
            chartFltsNumFst.Series.Clear();
            ObservableCollection<FaultStatisticModel> TmpFaults = new ObservableCollection<FaultStatisticModel>(Faults);
            //气泡排序
            if (TmpFaults.Count == 0)
            {
                return;
            }

            int x = 0;
            int y = 0;
            FaultStatisticModel tmp = new FaultStatisticModel();
            for (int i = 0; i < TmpFaults.Count - 1; i++)
            {
                for (int j = 0; j < TmpFaults.Count - 1 - i; j++)
                {
                    FaultStatisticModel a = TmpFaults[j];
                    FaultStatisticModel b = TmpFaults[j + 1];
                    a.GetSum();
                    b.GetSum();
                    x = a.Sum;
                    y = b.Sum;
                    if (x < y)
                    {
                        tmp = TmpFaults[j];
                        TmpFaults[j] = TmpFaults[j + 1];
                        TmpFaults[j + 1] = tmp;
                    }

                }
            }
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFaults.Count <= 4)
            {

                foreach (FaultStatisticModel flt in TmpFaults)
                {
                    flt.GetSum();
                    if (flt.FaultName == "总计")
                    {
                        continue;
                    }
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.Sum;
                    ds.DataPoints.Add(dp);
                }
                chartFltsNumFst.Series.Add(ds);
            }
            else
            {
                for (int i = 1; i < 4; i++)
                {
                    FaultStatisticModel flt = TmpFaults[i];
                    flt.GetSum();
                    if (flt.FaultName == "总计")
                    {
                        continue;
                    }
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.Sum;
                    ds.DataPoints.Add(dp);
                }
                chartFltsNumFst.Series.Add(ds);
            }
        }

        /// <summary>
        /// Ranks the rows by the selected fan's count and charts up to 40 of them, with the same
        /// 41-row rule as DrawChartFltsNum. OneDevFltExpln comes from DisplayFltsExpln with the
        /// four-row window. SelectFan must be set; callers run this only while IsOneDev is true.
        /// </summary>
        public void DrawChartOneDevFltNum()
        {
            if (chartOneDevFltNum == null)
            {
                return;
            }
            chartOneDevFltNum.Series.Clear();
            ObservableCollection<FaultStatisticModel> TmpFaults = new ObservableCollection<FaultStatisticModel>(Faults);
            //气泡排序
            if (TmpFaults.Count == 0)
            {
                return;
            }

            int x = 0;
            int y = 0;
            FaultStatisticModel tmp = new FaultStatisticModel();
            for (int i = 0; i < TmpFaults.Count - 1; i++)
            {
                for (int j = 0; j < TmpFaults.Count - 1 - i; j++)
                {
                    FaultStatisticModel a = TmpFaults[j];
                    FaultStatisticModel b = TmpFaults[j + 1];
                    x = a.FaultNum[SelectFan.Fanid];
                    y = b.FaultNum[SelectFan.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFaults[j];
                        TmpFaults[j] = TmpFaults[j + 1];
                        TmpFaults[j + 1] = tmp;
                    }
                }
            }
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFaults.Count <= 41)
            {
                //生成dataPoints序列;;
                foreach (FaultStatisticModel flt in TmpFaults)
                {
                    if (flt.FaultName == "总计")
                    {
                        continue;
                    }
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.FaultNum[SelectFan.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartOneDevFltNum.Series.Add(ds);
            }
            else
            {
                for (int i = 1; i < 41; i++)
                {
                    FaultStatisticModel flt = TmpFaults[i];
                    if (flt.FaultName == "总计")
                    {
                        continue;
                    }
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.FaultNum[SelectFan.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartOneDevFltNum.Series.Add(ds);
            }

            //更改说明标签
            string explanationstr = string.Empty;
            DisplayFltsExpln(TmpFaults,out explanationstr,true);
            explanationstr = explanationstr.Replace("     ", "\r\n      ");
            OneDevFltExpln = explanationstr;
        }

        /// <summary>
        /// 单台设备故障图表标题
        /// </summary>
        public string ChartOneDevFltNumTitle
        {
            // OnQuery sets this to '<fan name>设备故障数统计' when a single device is selected; the
            // setter raises a change only when the text differs.
            get
            {
                return chartonedevfltnumtitle;
            }

            set
            {
                if (chartonedevfltnumtitle != value)
                {
                    chartonedevfltnumtitle = value;
                    NotifyPropertyChanged(() => ChartOneDevFltNumTitle);
                }
            }
        }

        #endregion


        #region 内部故障的方法

        public void BuildChartDevIntFltNum(Visifire.Charts.Chart chart)
        {
            // Registration for the internal charts; same contract as the Build methods of the
            // total charts.
            chartDevIntFltNum = chart;
        }

        public void BuildChartDevIntFltNum2(Visifire.Charts.Chart chart)
        {
            chartDevIntFltNum2 = chart;
        }

        public void BuildChartDevIntFltNum3(Visifire.Charts.Chart chart)
        {
            chartDevIntFltNum3 = chart;
        }

        public void BuildChartDevIntFltNum4(Visifire.Charts.Chart chart)
        {
            chartDevIntFltNum4 = chart;
        }

        public void BuildChartFstDevIntFlt(Visifire.Charts.Chart chart)
        {
            chartFstDevIntFlt = chart;
        }

        public void BuildChartSndDevIntFlt(Visifire.Charts.Chart chart)
        {
            chartSndDevIntFlt = chart;
        }

        public void BuildChartThdDevIntFlt(Visifire.Charts.Chart chart)
        {
            chartThdDevIntFlt = chart;
        }

        public void BuildChartIntFltNum(Visifire.Charts.Chart chart)
        {
            chartIntFltNum = chart;
        }

        public void BuildChartFstIntFlt(Visifire.Charts.Chart chart)
        {
            chartFstIntFlt = chart;
        }

        public void BuildChartSndIntFlt(Visifire.Charts.Chart chart)
        {
            chartSndIntFlt = chart;
        }

        public void BuildChartThdIntFlt(Visifire.Charts.Chart chart)
        {
            chartThdIntFlt = chart;
        }


        public void ClearChartGraphIntFlt()
        {
            // Besides clearing the series, this drops the three top-device references, restores
            // the default device titles and empties the fault titles. None of the eleven charts is
            // null-checked.
            chartDevIntFltNum.Series.Clear();
            chartDevIntFltNum2.Series.Clear();
            chartDevIntFltNum3.Series.Clear();
            chartDevIntFltNum4.Series.Clear();
            chartFstDevIntFlt.Series.Clear();
            chartSndDevIntFlt.Series.Clear();
            chartThdDevIntFlt.Series.Clear();
            chartIntFltNum.Series.Clear();
            chartFstIntFlt.Series.Clear();
            chartSndIntFlt.Series.Clear();
            chartThdIntFlt.Series.Clear();

            FstDevIntFlt = null;
            SndDevIntFlt = null;
            ThdDevIntFlt = null;

            this.ChartFstDevIntFltTitle = "内部故障数第一设备内部故障数统计";
            this.ChartSndDevIntFltTitle = "内部故障数第二设备内部故障数统计";
            this.ChartThdDevIntFltTitle = "内部故障数第三设备内部故障数统计";
            this.ChartFstIntFltTitle = string.Empty;
            this.ChartSndIntFltTitle = string.Empty;
            this.ChartThdIntFltTitle = string.Empty;
        }

        //按内部故障次数排序设备
        public void DrawChartDevIntFltNum()
        {
            // Draws the first page of per-fan internal counts, then calls DevIntFltNumInvert,
            // which every later internal chart depends on. With no fans it returns before that
            // call.
            if (chartDevIntFltNum == null)
            {
                return;
            }
            chartDevIntFltNum.Series.Clear();
            if (Fans.Count == 0)
            {
                return;
            }
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 0; i < Math.Min(Fans.Count, 50); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevIntFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }
            
            chartDevIntFltNum.Series.Add(ds);
            
            DevIntFltNumInvert();
        }

        //按内部故障次数排序设备
        public void DrawChartDevIntFltNum2()
        {
            // Rewrites IsMore50 exactly as DrawChartDevFltNum2 does, from the same Fans.Count.
            if (chartDevIntFltNum2 == null)
            {
                return;
            }
            chartDevIntFltNum2.Series.Clear();
            if (Fans.Count <= 50)
            {
                IsMore50 = false;
                return;
            }
            IsMore50 = true;
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 50; i < Math.Min(Fans.Count, 100); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevIntFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevIntFltNum2.Series.Add(ds);
        }

        //按内部故障次数排序设备
        public void DrawChartDevIntFltNum3()
        {
            // Same rule for IsMore100: false, with no series, for 100 fans or fewer.
            if (chartDevIntFltNum3 == null)
            {
                return;
            }
            chartDevIntFltNum3.Series.Clear();
            if (Fans.Count <= 100)
            {
                IsMore100 = false;
                return;
            }
            IsMore100 = true;
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 100; i < Math.Min(Fans.Count, 150); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevIntFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevIntFltNum3.Series.Add(ds);
        }

        //按内部故障次数排序设备
        public void DrawChartDevIntFltNum4()
        {
            // Same rule for IsMore150; this page has no upper bound on the fan index.
            if (chartDevIntFltNum4 == null)
            {
                return;
            }
            chartDevIntFltNum4.Series.Clear();
            if (Fans.Count <= 150)
            {
                IsMore150 = false;
                return;
            }
            IsMore150 = true;
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 150; i < Fans.Count; i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevIntFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevIntFltNum4.Series.Add(ds);
        }
        
        //重排内部故障
        public void DevIntFltNumInvert()
        {
            // Rebuilds IntFaults from Faults without rows of Level 20 or above, which also removes
            // 总计 (Level 1000). It ranks a copy of Fans by internal count and publishes the top
            // three fans with titles, names and the DevOneMore, DevTwoMore and DevThreeMore flags.
            ObservableCollection<FaultStatisticModel> removeFaults = new ObservableCollection<FaultStatisticModel>();
            //IntFaults的成员在Faults里面，去掉外部故障和总计
            IntFaults = new ObservableCollection<FaultStatisticModel>(Faults);
            foreach (var p in IntFaults)
            {
                if (!(p.Level < 20))
                {
                    removeFaults.Add(p);
                }
            }
            foreach (var p in removeFaults)
            {
                IntFaults.Remove(p);
            }

            ObservableCollection<FanModel> tmpFans = new ObservableCollection<FanModel>(Fans);

            int x = 0;
            int y = 0;
            FanModel tmpfan = new FanModel();

            for (int i = 0; i < tmpFans.Count - 1; i++)
            {
                for (int j = 0; j < tmpFans.Count - 1 - i; j++)
                {
                    FanModel a = tmpFans[j];
                    FanModel b = tmpFans[j + 1];
                    x = DevIntFltNum.FaultNum[a.Fanid];
                    y = DevIntFltNum.FaultNum[b.Fanid];
                    if (x < y)
                    {
                        tmpfan = tmpFans[j];
                        tmpFans[j] = tmpFans[j + 1];
                        tmpFans[j + 1] = tmpfan;
                    }
                }
            }


            //返回故障最多的设备
            if (tmpFans.Count >= 1)
            {
                // Fans are ranked whether or not they have faults, so a fan with zero internal
                // faults can still be first, second or third.
                DevOneMore = true;
                FstDevIntFlt = tmpFans[0];
                ChartFstDevIntFltTitle = FstDevIntFlt.Name + "设备内部故障数统计";
                FstDevIntFltName = FstDevIntFlt.Name;
            }
            else
            {
                // With too few fans the flag turns false, but the old FanModel reference and title
                // are kept; readers check the flag first.
                DevOneMore = false;
            }

            //返回故障第二
            if (tmpFans.Count >= 2)
            {
                DevTwoMore = true;
                SndDevIntFlt = tmpFans[1];
                ChartSndDevIntFltTitle = SndDevIntFlt.Name + "设备内部故障数统计";
                SndDevIntFltName = SndDevIntFlt.Name;
            }
            else
            {
                DevTwoMore = false;
            }

            //返回故障第三
            if (tmpFans.Count >= 3)
            {
                DevThreeMore = true;
                ThdDevIntFlt = tmpFans[2];
                ChartThdDevIntFltTitle = ThdDevIntFlt.Name + "设备内部故障数统计";
                ThdDevIntFltName = ThdDevIntFlt.Name;
            }
            else
            {
                DevThreeMore = false;
            }

            DisplayIntFltsExpln(tmpFans);
        }

        /// <summary>
        /// 显示内部故障排序前3设备说明
        /// </summary>
        /// <param name="TmpFans"></param>
        public void DisplayIntFltsExpln(ObservableCollection<FanModel> TmpFans)
        {

            // Text for the top three fans of an already sorted list, such as 'B（4次）、A（1次）。'. An
            // empty list gives an empty string.
            string explanation = string.Empty;
            if (TmpFans.Count <= 3)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    explanation += fan.Name + "（" + DevIntFltNum.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    FanModel fan = TmpFans[i];
                    explanation += fan.Name + "（" + DevIntFltNum.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            if (explanation != string.Empty)
            {
                explanation = explanation.Remove(explanation.Length - 1);
                explanation += "。";
            }

            this.DevIntFltExpln = explanation;
        }

        //画内部故障第一设备图
        public void DrawChartFstDevIntFlt()
        {
            // Ranks a copy of IntFaults by the first-ranked fan's count and charts up to 40 fault
            // types. FstDevIntFltExpln names only the single top fault with its explanation. It is
            // written only when that fault occurred at least once on this fan; otherwise the
            // previous text stays.
            if (chartFstDevIntFlt == null)
            {
                return;
            }
            chartFstDevIntFlt.Series.Clear();

            if (!DevOneMore)
            {
                return;
            }
            if (FstDevIntFlt == null || IntFaults == null)
            {
                return;
            }

            ObservableCollection<FaultStatisticModel> TmpFaults = new ObservableCollection<FaultStatisticModel>(IntFaults);

            int x = 0;
            int y = 0;
            FaultStatisticModel tmp = new FaultStatisticModel();
            for (int i = 0; i < TmpFaults.Count - 1; i++)
            {
                for (int j = 0; j < TmpFaults.Count - 1 - i; j++)
                {
                    FaultStatisticModel a = TmpFaults[j];
                    FaultStatisticModel b = TmpFaults[j + 1];
                    x = a.FaultNum[FstDevIntFlt.Fanid];
                    y = b.FaultNum[FstDevIntFlt.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFaults[j];
                        TmpFaults[j] = TmpFaults[j + 1];
                        TmpFaults[j + 1] = tmp;
                    }
                }
            }
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFaults.Count <= 40)
            {
                
                foreach (FaultStatisticModel flt in TmpFaults)
                {
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.FaultNum[FstDevIntFlt.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartFstDevIntFlt.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 40; i++)
                {
                    FaultStatisticModel flt = TmpFaults[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.FaultNum[FstDevIntFlt.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartFstDevIntFlt.Series.Add(ds);
            }

            //更改说明标签前
            string explanationstr = string.Empty;
            if (TmpFaults.Count > 0 && TmpFaults[0].FaultNum[FstDevIntFlt.Fanid] > 0)
            {
                explanationstr = explanationstr + TmpFaults[0].FaultName + "。";
                explanationstr += "\r\n\r\n" + TmpFaults[0].FaultName + "：" + TmpFaults[0].FaultExplanation;
                explanationstr = explanationstr.Replace("     ", "\r\n      ");
                FstDevIntFltExpln = explanationstr;
            }
        }

        //画内部故障第二设备图
        public void DrawChartSndDevIntFlt()
        {
            // Same steps as DrawChartFstDevIntFlt for the second-ranked fan, gated by DevTwoMore
            // and SndDevIntFlt.
            if (chartSndDevIntFlt == null)
            {
                return;
            }

            chartSndDevIntFlt.Series.Clear();

            if (!DevTwoMore)
            {
                return;
            }

            if (SndDevIntFlt == null || IntFaults == null)
            {
                return;
            }

            ObservableCollection<FaultStatisticModel> TmpFaults = new ObservableCollection<FaultStatisticModel>(IntFaults);

            int x = 0;
            int y = 0;
            FaultStatisticModel tmp = new FaultStatisticModel();
            for (int i = 0; i < TmpFaults.Count - 1; i++)
            {
                for (int j = 0; j < TmpFaults.Count - 1 - i; j++)
                {
                    FaultStatisticModel a = TmpFaults[j];
                    FaultStatisticModel b = TmpFaults[j + 1];
                    x = a.FaultNum[SndDevIntFlt.Fanid];
                    y = b.FaultNum[SndDevIntFlt.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFaults[j];
                        TmpFaults[j] = TmpFaults[j + 1];
                        TmpFaults[j + 1] = tmp;
                    }
                }
            }
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFaults.Count <= 40)
            {

                foreach (FaultStatisticModel flt in TmpFaults)
                {
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.FaultNum[SndDevIntFlt.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartSndDevIntFlt.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 40; i++)
                {
                    FaultStatisticModel flt = TmpFaults[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.FaultNum[SndDevIntFlt.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartSndDevIntFlt.Series.Add(ds);
            }

            //更改说明标签前
            string explanationstr = string.Empty;
            if (TmpFaults.Count > 0 && TmpFaults[0].FaultNum[SndDevIntFlt.Fanid] > 0)
            {
                explanationstr = explanationstr + TmpFaults[0].FaultName + "。";
                explanationstr += "\r\n\r\n" + TmpFaults[0].FaultName + "：" + TmpFaults[0].FaultExplanation;
                explanationstr = explanationstr.Replace("     ", "\r\n      ");
                SndDevIntFltExpln = explanationstr;
            }
        }

        //画内部故障第三设备图
        public void DrawChartThdDevIntFlt()
        {
            // Same steps for the third-ranked fan, gated by DevThreeMore and ThdDevIntFlt.
            if (chartThdDevIntFlt == null)
            {
                return;
            }

            chartThdDevIntFlt.Series.Clear();

            if (!DevThreeMore)
            {
                return;
            }

            if (ThdDevIntFlt == null || IntFaults == null)
            {
                return;
            }

            ObservableCollection<FaultStatisticModel> TmpFaults = new ObservableCollection<FaultStatisticModel>(IntFaults);

            int x = 0;
            int y = 0;
            FaultStatisticModel tmp = new FaultStatisticModel();
            for (int i = 0; i < TmpFaults.Count - 1; i++)
            {
                for (int j = 0; j < TmpFaults.Count - 1 - i; j++)
                {
                    FaultStatisticModel a = TmpFaults[j];
                    FaultStatisticModel b = TmpFaults[j + 1];
                    x = a.FaultNum[ThdDevIntFlt.Fanid];
                    y = b.FaultNum[ThdDevIntFlt.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFaults[j];
                        TmpFaults[j] = TmpFaults[j + 1];
                        TmpFaults[j + 1] = tmp;
                    }
                }
            }
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFaults.Count <= 40)
            {

                foreach (FaultStatisticModel flt in TmpFaults)
                {
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.FaultNum[ThdDevIntFlt.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartThdDevIntFlt.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 40; i++)
                {
                    FaultStatisticModel flt = TmpFaults[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.FaultNum[ThdDevIntFlt.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartThdDevIntFlt.Series.Add(ds);
            }

            //更改说明标签前
            string explanationstr = string.Empty;
            if (TmpFaults.Count > 0 && TmpFaults[0].FaultNum[ThdDevIntFlt.Fanid] > 0)
            {
                explanationstr = explanationstr + TmpFaults[0].FaultName + "。";
                explanationstr += "\r\n\r\n" + TmpFaults[0].FaultName + "：" + TmpFaults[0].FaultExplanation;
                explanationstr = explanationstr.Replace("     ", "\r\n      ");
                ThdDevIntFltExpln = explanationstr;
            }
        }

        /// <summary>
        /// Ranks IntFaults by Sum and publishes the top three rows as FstIntFlt, SndIntFlt and
        /// ThdIntFlt, with titles, names and flags. It charts up to 40 types and writes
        /// IntFltsExpln with a three-row window, since IntFaults holds no 总计 row.
        /// DrawChartDevIntFltNum must run first to refresh IntFaults.
        /// </summary>
        public void DrawChartIntFltNum()
        {
            if (chartIntFltNum == null)
            {
                return;
            }
            chartIntFltNum.Series.Clear();
            if (IntFaults == null)
            {
                return;
            }
            ObservableCollection<FaultStatisticModel> TmpFaults = new ObservableCollection<FaultStatisticModel>(IntFaults);
            //气泡排序
            int x = 0;
            int y = 0;
            FaultStatisticModel tmp = new FaultStatisticModel();
            for (int i = 0; i < TmpFaults.Count - 1; i++)
            {
                for (int j = 0; j < TmpFaults.Count - 1 - i; j++)
                {
                    FaultStatisticModel a = TmpFaults[j];
                    FaultStatisticModel b = TmpFaults[j + 1];
                    a.GetSum();
                    b.GetSum();
                    x = a.Sum;
                    y = b.Sum;
                    if (x < y)
                    {
                        tmp = TmpFaults[j];
                        TmpFaults[j] = TmpFaults[j + 1];
                        TmpFaults[j + 1] = tmp;
                    }

                }
            }

            // With fewer than three rows the missing flags turn false, while the older model
            // references and titles remain.
            if (TmpFaults.Count >= 1)
            {
                FltOneMore = true;
                FstIntFlt = TmpFaults[0];
                ChartFstIntFltTitle = FstIntFlt.FaultName;
                FstIntFltName = FstIntFlt.FaultName;
            }
            else
            {
                FltOneMore = false;
            }

            if (TmpFaults.Count >= 2)
            {
                FltTwoMore = true;
                SndIntFlt = TmpFaults[1];
                ChartSndIntFltTitle = SndIntFlt.FaultName;
                SndIntFltName = SndIntFlt.FaultName;
            }
            else
            {
                FltTwoMore = false;
            }

            if (TmpFaults.Count >= 3)
            {
                FltThreeMore = true;
                ThdIntFlt = TmpFaults[2];
                ChartThdIntFltTitle = ThdIntFlt.FaultName;
                ThdIntFltName = ThdIntFlt.FaultName;
            }
            else
            {
                FltThreeMore = false;
            }
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFaults.Count <= 40)
            {
                foreach (FaultStatisticModel flt in TmpFaults)
                {
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.Sum;
                    ds.DataPoints.Add(dp);
                }
                chartIntFltNum.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 40; i++)
                {
                    FaultStatisticModel flt = TmpFaults[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.Sum;
                    ds.DataPoints.Add(dp);
                }
                chartIntFltNum.Series.Add(ds);
            }

            //更改说明标签前
            string explanationstr = string.Empty;

            DisplayFltsExpln(TmpFaults, out explanationstr, false);
            explanationstr = explanationstr.Replace("     ", "\r\n      ");
            IntFltsExpln = explanationstr;
        }

        /// <summary>
        /// For the top internal fault, ranks a copy of Fans by that fault's count and charts up to
        /// 40 fans. FstIntFltExpln lists the top three, such as 'C（6次）、A（2次）、B（0次）。', so fans with
        /// zero counts are still listed.
        /// </summary>
        public void DrawChartFstIntFlt()
        {
            if (chartFstIntFlt == null)
            {
                return;
            }
            chartFstIntFlt.Series.Clear();
            if (FstIntFlt == null || !FltOneMore)
            {
                return;
            }
            //获取风机列表;
            ObservableCollection<FanModel> TmpFans = new ObservableCollection<FanModel>(Fans);

            //#1.将风机列表气泡排序
            int x = 0;
            int y = 0;
            FanModel tmp = new FanModel();
            for (int i = 0; i < TmpFans.Count - 1; i++)
            {
                for (int j = 0; j < TmpFans.Count - 1 - i; j++)
                {
                    FanModel a = TmpFans[j];
                    FanModel b = TmpFans[j + 1];
                    x = FstIntFlt.FaultNum[a.Fanid];
                    y = FstIntFlt.FaultNum[b.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFans[j];
                        TmpFans[j] = TmpFans[j + 1];
                        TmpFans[j + 1] = tmp;
                    }

                }
            }
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFans.Count <= 40)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = fan.Name;
                    dp.YValue = FstIntFlt.FaultNum[fan.Fanid];
                    ds.DataPoints.Add(dp);
                }

                chartFstIntFlt.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 40; i++)
                {
                    FanModel fan = TmpFans[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = fan.Name;
                    dp.YValue = FstIntFlt.FaultNum[fan.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartFstIntFlt.Series.Add(ds);
            }
            string expln = string.Empty;
            if (TmpFans.Count <= 3)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    expln += fan.Name + "（" + FstIntFlt.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    FanModel fan = TmpFans[i];
                    expln += fan.Name + "（" + FstIntFlt.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            if (expln != string.Empty)
            {
                expln = expln.Remove(expln.Length - 1);
                expln += "。";
            }

            FstIntFltExpln = expln;
        }

        /// <summary>
        /// Same steps as DrawChartFstIntFlt for the second-ranked fault, gated by FltTwoMore.
        /// </summary>
        public void DrawChartSndIntFlt()
        {
            if (chartSndIntFlt == null)
            {
                return;
            }
            chartSndIntFlt.Series.Clear();

            if (SndIntFlt == null || !FltTwoMore)
            {
                return;
            }

            //获取风机列表;;
            ObservableCollection<FanModel> TmpFans = new ObservableCollection<FanModel>(Fans);

            //#1.将风机列表气泡排序
            int x = 0;
            int y = 0;
            FanModel tmp = new FanModel();
            for (int i = 0; i < TmpFans.Count - 1; i++)
            {
                for (int j = 0; j < TmpFans.Count - 1 - i; j++)
                {
                    FanModel a = TmpFans[j];
                    FanModel b = TmpFans[j + 1];
                    x = SndIntFlt.FaultNum[a.Fanid];
                    y = SndIntFlt.FaultNum[b.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFans[j];
                        TmpFans[j] = TmpFans[j + 1];
                        TmpFans[j + 1] = tmp;
                    }

                }
            }
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFans.Count <= 40)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = fan.Name;
                    dp.YValue = SndIntFlt.FaultNum[fan.Fanid];
                    ds.DataPoints.Add(dp);
                }

                chartSndIntFlt.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 40; i++)
                {
                    FanModel fan = TmpFans[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = fan.Name;
                    dp.YValue = SndIntFlt.FaultNum[fan.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartSndIntFlt.Series.Add(ds);
            }
            string expln = string.Empty;
            if (TmpFans.Count <= 3)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    expln += fan.Name + "（" + SndIntFlt.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    FanModel fan = TmpFans[i];
                    expln += fan.Name + "（" + SndIntFlt.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            if (expln != string.Empty)
            {
                expln = expln.Remove(expln.Length - 1);
                expln += "。";
            }

            SndIntFltExpln = expln;
        }

        /// <summary>
        /// Same steps for the third-ranked fault, gated by FltThreeMore.
        /// </summary>
        public void DrawChartThdIntFlt()
        {
            if (chartThdIntFlt == null)
            {
                return;
            }
            chartThdIntFlt.Series.Clear();

            if (ThdIntFlt == null || !FltThreeMore)
            {
                return;
            }

            //获取风机列表;;
            ObservableCollection<FanModel> TmpFans = new ObservableCollection<FanModel>(Fans);

            //#1.将风机列表气泡排序
            int x = 0;
            int y = 0;
            FanModel tmp = new FanModel();
            for (int i = 0; i < TmpFans.Count - 1; i++)
            {
                for (int j = 0; j < TmpFans.Count - 1 - i; j++)
                {
                    FanModel a = TmpFans[j];
                    FanModel b = TmpFans[j + 1];
                    x = ThdIntFlt.FaultNum[a.Fanid];
                    y = ThdIntFlt.FaultNum[b.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFans[j];
                        TmpFans[j] = TmpFans[j + 1];
                        TmpFans[j + 1] = tmp;
                    }

                }
            }
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFans.Count <= 40)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = fan.Name;
                    dp.YValue = ThdIntFlt.FaultNum[fan.Fanid];
                    ds.DataPoints.Add(dp);
                }

                chartThdIntFlt.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 40; i++)
                {
                    FanModel fan = TmpFans[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = fan.Name;
                    dp.YValue = ThdIntFlt.FaultNum[fan.Fanid];
                    ds.DataPoints.Add(dp);
                }
                chartThdIntFlt.Series.Add(ds);
            }
            string expln = string.Empty;
            if (TmpFans.Count <= 3)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    expln += fan.Name + "（" + ThdIntFlt.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    FanModel fan = TmpFans[i];
                    expln += fan.Name + "（" + ThdIntFlt.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            if (expln != string.Empty)
            {
                expln = expln.Remove(expln.Length - 1);
                expln += "。";
            }

            ThdIntFltExpln = expln;
        }

        /// <summary>
        /// 内部故障第一设备故障图表标题
        /// </summary>
        public string ChartFstDevIntFltTitle
        {
            get
            {
                return chartfstdevintflttitle;
            }

            set
            {
                // Each title setter raises a change only when the text actually differs.
                if (chartfstdevintflttitle != value)
                {
                    chartfstdevintflttitle = value;
                    NotifyPropertyChanged(() => ChartFstDevIntFltTitle);
                }
            }
        }

        /// <summary>
        /// 内部故障第二设备故障图表标题
        /// </summary>
        public string ChartSndDevIntFltTitle
        {
            get
            {
                return chartsnddevintflttitle;
            }

            set
            {
                if (chartsnddevintflttitle != value)
                {
                    chartsnddevintflttitle = value;
                    NotifyPropertyChanged(() => ChartSndDevIntFltTitle);
                }
            }
        }

        /// <summary>
        /// 内部故障第三设备故障图表标题
        /// </summary>
        public string ChartThdDevIntFltTitle
        {
            get
            {
                return chartthddevintflttitle;
            }

            set
            {
                if (chartthddevintflttitle != value)
                {
                    chartthddevintflttitle = value;
                    NotifyPropertyChanged(() => ChartThdDevIntFltTitle);
                }
            }
        }

        /// <summary>
        /// 内部故障第一故障图表标题
        /// </summary>
        public string ChartFstIntFltTitle
        {
            get
            {
                return chartfstintflttitle;
            }

            set
            {
                if (chartfstintflttitle != value)
                {
                    chartfstintflttitle = value;
                    NotifyPropertyChanged(() => ChartFstIntFltTitle);
                }
            }
        }

        /// <summary>
        /// 内部故障第二故障图表标题
        /// </summary>
        public string ChartSndIntFltTitle
        {
            get
            {
                return chartsndintflttitle;
            }

            set
            {
                if (chartsndintflttitle != value)
                {
                    chartsndintflttitle = value;
                    NotifyPropertyChanged(() => ChartSndIntFltTitle);
                }
            }
        }

        /// <summary>
        /// 内部故障第三故障图表标题
        /// </summary>
        public string ChartThdIntFltTitle
        {
            get
            {
                return chartthdintflttitle;
            }

            set
            {
                if (chartthdintflttitle != value)
                {
                    chartthdintflttitle = value;
                    NotifyPropertyChanged(() => ChartThdIntFltTitle);
                }
            }
        }
        #endregion


        #region 外部故障的方法
        public void BuildChartDevExtFltNum(Visifire.Charts.Chart chart)
        {
            // Registration for the external charts; same contract as the other Build methods.
            chartDevExtFltNum = chart;
        }

        public void BuildChartDevExtFltNum2(Visifire.Charts.Chart chart)
        {
            chartDevExtFltNum2 = chart;
        }

        public void BuildChartDevExtFltNum3(Visifire.Charts.Chart chart)
        {
            chartDevExtFltNum3 = chart;
        }

        public void BuildChartDevExtFltNum4(Visifire.Charts.Chart chart)
        {
            chartDevExtFltNum4 = chart;
        }

        public void BuildChartExtFltNum(Visifire.Charts.Chart chart)
        {
            chartExtFltNum = chart;
        }

        public void ClearChartGraphExtFlt()
        {
            // None of the five external charts is null-checked here, so all must be registered.
            chartDevExtFltNum.Series.Clear();
            chartDevExtFltNum2.Series.Clear();
            chartDevExtFltNum3.Series.Clear();
            chartDevExtFltNum4.Series.Clear();
            chartExtFltNum.Series.Clear();
        }

        //按外部故障次数排序设备
        public void DrawChartDevExtFltNum()
        {
            // First page of per-fan external counts. DisplayExtFltsExpln is then called from here
            // to refresh DevExtFltExpln.
            if (chartDevExtFltNum == null)
            {
                return;
            }

            chartDevExtFltNum.Series.Clear();

            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 0; i < Math.Min(Fans.Count, 50); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevExtFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }
            

            chartDevExtFltNum.Series.Add(ds);

            DisplayExtFltsExpln();
        }

        //显示排序前3的外部故障
        public void DisplayExtFltsExpln()
        {
            // Ranks a copy of Fans by external count, with the same stable swap rule, and lists
            // the top three with their counts. With no fans the text becomes empty.
            ObservableCollection<FanModel> TmpFans = new ObservableCollection<FanModel>(Fans);

            //#1.将风机列表气泡排序
            int x = 0;
            int y = 0;
            FanModel tmp = new FanModel();
            for (int i = 0; i < TmpFans.Count - 1; i++)
            {
                for (int j = 0; j < TmpFans.Count - 1 - i; j++)
                {
                    FanModel a = TmpFans[j];
                    FanModel b = TmpFans[j + 1];
                    x = DevExtFltNum.FaultNum[a.Fanid];
                    y = DevExtFltNum.FaultNum[b.Fanid];
                    if (x < y)
                    {
                        tmp = TmpFans[j];
                        TmpFans[j] = TmpFans[j + 1];
                        TmpFans[j + 1] = tmp;
                    }

                }
            }
            string explanation = string.Empty;
            if (TmpFans.Count <= 3)
            {
                for (int i = 0; i < TmpFans.Count; i++)
                {
                    FanModel fan = TmpFans[i];
                    explanation += fan.Name + "（" + DevExtFltNum.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    FanModel fan = TmpFans[i];
                    explanation += fan.Name + "（" + DevExtFltNum.FaultNum[fan.Fanid] + "次）" + "、";
                }
            }
            if (explanation != string.Empty)
            {
                explanation = explanation.Remove(explanation.Length - 1);
                explanation += "。";
            }

            DevExtFltExpln = explanation;
        }

        /// <summary>
        /// Of the three page-2 draws, this one runs last in QueryComplete and LoadFaults, so its
        /// IsMore50 value is the one the save and PDF code see.
        /// </summary>
        public void DrawChartDevExtFltNum2()
        {
            if (chartDevExtFltNum2 == null)
            {
                return;
            }

            chartDevExtFltNum2.Series.Clear();

            if (Fans.Count <= 50)
            {
                IsMore50 = false;
                return;
            }
            IsMore50 = true;

            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 50; i < Math.Min(Fans.Count, 100); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevExtFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevExtFltNum2.Series.Add(ds);
        }

        /// <summary>
        /// Runs last among the page-3 draws, so its IsMore100 value is the final one.
        /// </summary>
        public void DrawChartDevExtFltNum3()
        {
            if (chartDevExtFltNum3 == null)
            {
                return;
            }

            chartDevExtFltNum3.Series.Clear();

            if (Fans.Count <= 100)
            {
                IsMore100 = false;
                return;
            }
            IsMore100 = true;

            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 100; i < Math.Min(Fans.Count, 150); i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevExtFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevExtFltNum3.Series.Add(ds);
        }

        /// <summary>
        /// Runs last among the page-4 draws, so its IsMore150 value is the final one.
        /// </summary>
        public void DrawChartDevExtFltNum4()
        {
            if (chartDevExtFltNum4 == null)
            {
                return;
            }

            chartDevExtFltNum4.Series.Clear();

            if (Fans.Count <= 150)
            {
                IsMore150 = false;
                return;
            }
            IsMore150 = true;

            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            for (int i = 150; i < Fans.Count; i++)
            {
                FanModel fan = Fans[i];
                DataPoint dp = new DataPoint();
                dp.AxisXLabel = fan.Name;
                dp.YValue = DevExtFltNum.FaultNum[fan.Fanid];
                ds.DataPoints.Add(dp);
            }


            chartDevExtFltNum4.Series.Add(ds);
        }

        //重排外部故障
        public void DevExtFltNumInvert()
        {
            // ExtFaults keeps rows with Level 20 or above, except Level 1000, the level
            // SetRowColumn gives the 总计 row. The two checks cannot both match one row, so no row
            // is queued for removal twice.
            ObservableCollection<FaultStatisticModel> removeFaults = new ObservableCollection<FaultStatisticModel>();
            //ExtFaults的成员在Faults里面，去掉内部故障和总计
            ExtFaults = new ObservableCollection<FaultStatisticModel>(Faults);

            foreach (var p in ExtFaults)
            {
                if (p.Level == 1000)
                {
                    removeFaults.Add(p);
                }
                if (p.Level < 20)
                {
                    removeFaults.Add(p);
                }
            }
            foreach (var p in removeFaults)
            {
                ExtFaults.Remove(p);
            }
        }

        //按外部故障次数排序故障
        public void DrawChartExtFltNum()
        {
            //重排故障
            DevExtFltNumInvert();

            // DevExtFltNumInvert runs before this null check, so ExtFaults is refreshed even when
            // the chart is not registered. The ranking, the 40-type limit and the three-row
            // explanation window match DrawChartIntFltNum.
            if (chartExtFltNum == null)
            {
                return;
            }
            chartExtFltNum.Series.Clear();
            if (ExtFaults == null)
            {
                return;
            }
            ObservableCollection<FaultStatisticModel> TmpFaults = new ObservableCollection<FaultStatisticModel>(ExtFaults);
            //气泡排序
            int x = 0;
            int y = 0;
            FaultStatisticModel tmp = new FaultStatisticModel();
            for (int i = 0; i < TmpFaults.Count - 1; i++)
            {
                for (int j = 0; j < TmpFaults.Count - 1 - i; j++)
                {
                    FaultStatisticModel a = TmpFaults[j];
                    FaultStatisticModel b = TmpFaults[j + 1];
                    a.GetSum();
                    b.GetSum();
                    x = a.Sum;
                    y = b.Sum;
                    if (x < y)
                    {
                        tmp = TmpFaults[j];
                        TmpFaults[j] = TmpFaults[j + 1];
                        TmpFaults[j + 1] = tmp;
                    }

                }
            }
            //生成dataPoints序列
            DataSeries ds = new DataSeries();
            ds.RenderAs = RenderAs.Column;
            ds.LabelEnabled = true;
            //生成dataPoints序列;;
            if (TmpFaults.Count <= 40)
            {

                foreach (FaultStatisticModel flt in TmpFaults)
                {
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.Sum;
                    ds.DataPoints.Add(dp);
                }
                chartExtFltNum.Series.Add(ds);
            }
            else
            {
                for (int i = 0; i < 40; i++)
                {
                    FaultStatisticModel flt = TmpFaults[i];
                    DataPoint dp = new DataPoint();
                    dp.AxisXLabel = flt.FaultName;
                    dp.YValue = flt.Sum;
                    ds.DataPoints.Add(dp);
                }
                chartExtFltNum.Series.Add(ds);
            }

            //更改说明标签前
            string explanationstr = string.Empty;
            DisplayFltsExpln(TmpFaults, out explanationstr, false);
            explanationstr = explanationstr.Replace("     ", "\r\n      ");
            ExtFltsExpln = explanationstr;
        }
        #endregion

        //导出图片方法
        public void ExportToPng(Uri path, Visifire.Charts.Chart surface)
        {
            // Renders the chart into a 96-DPI Pbgra32 bitmap the size of its Width and Height, so
            // the chart needs explicit, positive values for both. The PNG overwrites any existing
            // file at path.LocalPath. A null path writes nothing; a null chart throws.
            if (path == null) return;
            Transform transform = surface.LayoutTransform;
            //reset current transform (in case it is scaled or rotated)
            surface.LayoutTransform = null;
            //Create RenderTargetBitmap 
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(
            (int)surface.Width,
            (int)surface.Height,
            96d,
            96d,
            PixelFormats.Pbgra32);
            renderBitmap.Render(surface);

            using (FileStream outStream = new FileStream(path.LocalPath, FileMode.Create))
            {
                //use png encorder for png output
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // push the rendered bitmap to it
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                // save the data to the stream
                encoder.Save(outStream);
            }
            //restore previous transform (if any)
            surface.LayoutTransform = transform;
        }

        #endregion
    }
}
