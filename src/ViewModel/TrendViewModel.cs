/*
 * View model for the trend chart, which has a realtime mode and a day/month/year history mode.
 * Setting SelectedFans rebuilds one TrendModel per fan, and all of them share the channel list
 * from SelectedPoints through the static TrendModel.ChannelIDs. In realtime mode, a
 * DispatcherTimer ticking every 3 seconds appends a timestamped point to each model. History
 * requests run asynchronously through a delegate's BeginInvoke, and the result is handed back on
 * the dispatcher to each model's BuildHistPoints. TrendModels stays null until SelectedFans is
 * first set, so applying, querying and ticking all rely on that having happened. The busy state is
 * forwarded to MainWindowViewModel.
 */
using System;
using System.Collections.Generic;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Threading;


namespace Zaltetec.Monitoring.View.ViewModel
{
    public class TrendViewModel : HWViewModelBase
    {
        // 是否是实时模式
        private bool isRealTime = false;
        // 历史趋势 的 工况模式：近一天、近30天、近一年
        private HistMode histMode;
        /// <summary>
        /// Raises no notification. It decides which step OnNext and OnPrev take and which data they
        /// request.
        /// </summary>
        public HistMode HistMode
        {
            get { return histMode; }
            set 
            { 
                histMode = value;
            }
        }

        // 是否忙碌中？（正在访问服务器...）
        public bool IsBusy
        {
            // Write-only. It forwards to the shared MainWindowViewModel flag, which also clears
            // the wait tips when set to false.
            set
            {
                MainWindowViewModel.Instance.IsBusy = value;
            }
        }

        /// <summary>
        /// Defaults to one day before construction. History queries send the full value, but
        /// BuildTrendModels uses only its date to lay out the day grid.
        /// </summary>
        private DateTime startDateTime = DateTime.Now.AddDays(-1.0);
        // 趋势历史模式，开始时间
        public DateTime StartDateTime
        {
            get { return startDateTime; }
            set
            {
                if (startDateTime != value)
                {
                    startDateTime = value;
                    NotifyPropertyChanged(() => StartDateTime);
                }
            }
        }

        private List<int> selectedPoints = null;
        // 选中要显示的监测点
        public List<int> SelectedPoints
        {
            get
            {
                // Parsed once, on first read, from the comma-separated TrendPoints setting.
                // Entries that do not parse as a byte (0–255) are dropped; for example,
                // "1,2,x,300" gives [1, 2].
                if (selectedPoints == null)
                {
                    selectedPoints = new List<int>();
                    string trend = Util.ConfigMgr.GetAppSetting("TrendPoints");
                    string[] vs = trend.Split(',');
                    byte v = 0;
                    foreach (string s in vs)
                    {
                        if (Byte.TryParse(s, out v))
                        {
                            selectedPoints.Add(v);
                        }
                    }
                }
                return selectedPoints;
            }
            set
            {
                selectedPoints = value;
            }
        }

        public List<string> PointNames
        {
            get
            {
                return TcpProvider.Instance.PointNameList;
            }
        }

        private string title1;
        public string Title1
        {
            get { return title1; }
            set
            {
                if (title1 != value)
                {
                    title1 = value;
                    NotifyPropertyChanged(() => Title1);
                }
            }
        }

        private string title2;
        public string Title2
        {
            get { return title2; }
            set
            {
                if (title2 != value)
                {
                    title2 = value;
                    NotifyPropertyChanged(() => Title2);
                }
            }
        }


        private DateTime endDateTime = DateTime.Now;
        // 趋势显示模式，结束时间
        public DateTime EndDateTime
        {
            get { return endDateTime; }
            set
            {
                if (endDateTime != value)
                {
                    endDateTime = value;
                    NotifyPropertyChanged(() => EndDateTime);
                }

            }
        }


        /// <summary>
        /// IsRealTime's setter assigns 20 in both branches. The realtime timer's period comes from
        /// span, not from this value.
        /// </summary>
        private int interval = 2;
        public int Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                NotifyPropertyChanged(() => Interval);
            }
        }

        public ICommand ApplyCmd
        {
            get
            {
                if (applyCmd == null)
                {
                    applyCmd = new RelayCommand(OnApply);
                }
                return applyCmd;
            }
        }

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

        private ICommand recentCmd;
        private ICommand applyCmd;

        /// <summary>
        /// The timer is wired here but not started. OnApply starts it in realtime mode, and Stop
        /// halts it. Field initialisers run first, so span already holds 3 seconds.
        /// </summary>
        public TrendViewModel(IFanProvider provider) :
            base(provider)
        {
            _timer.Tick += new EventHandler(timer_Tick);
            _timer.Interval = span;
        }

        public void Stop()
        {
            _timer.Stop();
        }

        /// <summary>
        /// Moves the history window one period forward and queries again. Day adds 24 hours, while
        /// Month and Year use AddMonths and AddYears, which clamp to the month's end: 31 Jan plus
        /// one month gives 28 or 29 Feb. Any other HistMode does nothing.
        /// </summary>
        public void OnNext(object obj)
        {
            switch (HistMode)
            {
                case HistMode.Day:
                    StartDateTime += TimeSpan.FromDays(1);  // 向后推一天
                    GetDataFormServer();
                    break;
                case HistMode.Month:
                    StartDateTime = StartDateTime.AddMonths(1);
                    GetDataFromServerMonth();
                    break;
                case HistMode.Year:
                    StartDateTime = StartDateTime.AddYears(1);
                    GetDataFromServerYear();
                    break;
            }
        }

        /// <summary>
        /// Mirror of OnNext going backwards. Because of clamping, the steps are not exact inverses:
        /// 31 Mar back one month gives 28 or 29 Feb, and forward again gives 28 or 29 Mar, not 31
        /// Mar.
        /// </summary>
        public void OnPrev(object obj)
        {
            switch (HistMode)
            {
                case HistMode.Day:
                    StartDateTime -= TimeSpan.FromDays(1);  // 向前推一天
                    GetDataFormServer();
                    break;
                case HistMode.Month:
                    StartDateTime = StartDateTime.AddMonths(-1);
                    GetDataFromServerMonth();
                    break;
                case HistMode.Year:
                    StartDateTime = StartDateTime.AddYears(-1);
                    GetDataFromServerYear(); 
                    break;
            }
        }

        /// <summary>
        /// Stopping first means repeated applies never leave two tick sources. In realtime mode, it
        /// resets the sequence counter, draws the first point at once instead of waiting 3 seconds,
        /// and then starts the timer. In history mode, it only stops the timer.
        /// </summary>
        public void OnApply(object obj)
        {
            _timer.Stop();
            displayFan = SelectedFan;

            if (IsRealTime)
            {
                count = 0;
                timer_Tick(this, new EventArgs());
                _timer.Start();
            }
        }


        public void OnMonth(object obj)
        {
            GetDataFromServerMonth();
        }

        public void OnYear(object obj)
        {
            GetDataFromServerYear();
        }

        public void OnDay(object obj)
        {
            GetDataFormServer();
        }

        /// <summary>
        /// Requests every shared channel for every fan model, ordered by fan. With 2 fans and
        /// channels [1, 2, 5], the list holds 6 definitions. Each channel int is cast to a byte.
        /// </summary>
        public void GetDataFromServerYear()
        {
            List<HistPointDef> hds = new List<HistPointDef>();
            foreach (var item in TrendModels)
            {
                foreach (int point in TrendModel.ChannelIDs)
                {
                    byte b = (byte)point;
                    HistPointDef hd = new HistPointDef()
                    {
                        InvID = item.Device.Fanid,
                        PointID = b
                    };
                    hds.Add(hd);
                }
            }
            BeginQuerry(HistMode.Year, hds);
        }


        /// <summary>
        /// Picks the provider call for the mode and runs it through the delegate's BeginInvoke. The
        /// mode is passed as the async state so QueryComplete knows how to build the points.
        /// StartDateTime is read when the call is queued, so later changes do not affect a query
        /// already running.
        /// </summary>
        private void BeginQuerry(HistMode mode, List<HistPointDef> histpoints)
        {
            Func<DateTime, List<HistPointDef>, HistData> func = null;
            switch (mode)
            {
                case HistMode.Day:
                    func = (startime, points) => provider.GetHistDayData(startime, points);
                    break;
                case HistMode.Month:
                    func = (startime, points) => provider.GetHistMonthData(startime, points);
                    break;
                case HistMode.Year:
                    func = (startime, points) => provider.GetHistYearData(startime, points);
                    break;
            }

            func.BeginInvoke(StartDateTime, histpoints, new AsyncCallback(QueryComplete), mode);
            IsBusy = true;
        }

        /// <summary>
        /// Runs on the callback's thread, not the UI thread. EndInvoke returns the provider's
        /// result and rethrows any exception the provider threw. A null result is shown as a
        /// communication failure. Otherwise, every model receives the whole HistData and the mode
        /// from AsyncState, on the UI through Dispatcher.
        /// </summary>
        private void QueryComplete(IAsyncResult itfAR)
        {
            AsyncResult ar = (AsyncResult)itfAR;
            System.Func<DateTime, List<HistPointDef>, HistData> func 
                = (System.Func<DateTime, List<HistPointDef>, HistData>)ar.AsyncDelegate;

            HistData hd = func.EndInvoke(itfAR);
            if (hd != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in TrendModels)
                    {
                        item.BuildHistPoints(hd, (HistMode)itfAR.AsyncState);
                    }
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow,
                        "通信失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }));
            }

            // Cleared as soon as the UI work is queued, not when BuildHistPoints finishes.
            IsBusy = false;
        }
        

        /// <summary>
        /// Same request list as the year query, sent as a month query.
        /// </summary>
        public void GetDataFromServerMonth()
        {
            List<HistPointDef> hds = new List<HistPointDef>();
            foreach (var item in TrendModels)
            {
                foreach (int point in TrendModel.ChannelIDs)
                {
                    byte b = (byte)point;
                    HistPointDef hd = new HistPointDef()
                    {
                        InvID = item.Device.Fanid,
                        PointID = b
                    };
                    hds.Add(hd);
                }
            }
            BeginQuerry(HistMode.Month, hds);
        }


        /// <summary>
        /// Same request list as the year query, sent as a day query; used by OnDay, OnNext and
        /// OnPrev.
        /// </summary>
        private void GetDataFormServer()
        {
            List<HistPointDef> hds = new List<HistPointDef>();
            foreach (var item in TrendModels)
            {
                foreach (int point in TrendModel.ChannelIDs)
                {
                    byte b = (byte)point;
                    HistPointDef hd = new HistPointDef()
                    {
                        InvID = item.Device.Fanid,
                        PointID = b
                    };
                    hds.Add(hd);
                }
            }
            BeginQuerry(HistMode.Day, hds);
        }

        private List<TrendModel> trendModels;
        public List<TrendModel> TrendModels
        {
            get { return trendModels; }
            set { trendModels = value; }
        }

        /// <summary>
        /// Replaces TrendModels entirely, so points built earlier are discarded. ChannelIDs is
        /// static, so every model shares the same channel list. All models get one start time so
        /// their timelines line up.
        /// </summary>
        private void BuildTrendModels()
        {
            TrendModels = new List<TrendModel>();

            // 遍历选中风机列表
            DateTime dt = DateTime.Now;
            TrendModel.ChannelIDs = SelectedPoints;


            foreach (FanModel item in SelectedFans)
            {
                TrendModel trendModel = new TrendModel();
                trendModel.Device = item;
                trendModel.SpanPerPoint = span;
                trendModel.TotalPoints = maxpointperscreen;
                trendModel.StartTime = dt;
                trendModel.MaxPointsInFile = Maxpoint;

                trendModel.Init();

                // Chosen by IsRealTime, not by SelectedMode. Realtime gets 100 placeholder points,
                // 3 seconds apart, starting now. History gets a fixed day grid from midnight of
                // StartDateTime: 144 points 10 minutes apart, which is 144 × 10 min = 24 h.
                if (IsRealTime)
                {
                    trendModel.BuildDefaultPoints(dt, trendModel.SpanPerPoint, trendModel.TotalPoints, "yyyy/MM/dd HH:mm:ss");
                }
                else
                {
                    DateTime startTime = new DateTime(StartDateTime.Year, StartDateTime.Month, StartDateTime.Day, 0, 0, 0);
                    trendModel.BuildDefaultPoints(startTime, TimeSpan.FromMinutes(10), 144, "yyyy/MM/dd HH:mm");
                }

                TrendModels.Add(trendModel);
            }

        }

        /// <summary>
        /// 28800 is handed to each model as MaxPointsInFile and caps Endcount in timer_Tick. At one
        /// point every 3 seconds, 28800 points cover 24 hours.
        /// </summary>
        public int Maxpoint
        {
            get { return maxpoint; }
        }

        public int Maxpointperscreen
        {
            get { return maxpointperscreen; }
        }

        public double Startvalue
        {
            get { return startvalue; }
            set
            {
                startvalue = value;
                NotifyPropertyChanged(() => Startvalue);
            }
        }

        private bool tracelatest = true;
        public bool Tracelatest
        {
            get { return tracelatest; }
            set { tracelatest = value; }
        }

        /// <summary>
        /// The command parameter is a preset index as a string: "0" means one day, "1" seven days
        /// and "2" thirty days. Other numbers fall back to one day, and non-numbers do nothing.
        /// Only the range fields change; no query is sent.
        /// </summary>
        private void OnRecent(object obj)
        {
            int x = 0;
            if (!Int32.TryParse(obj as string, out x))
            {
                return;
            }

            EndDateTime = DateTime.Now;

            double dd = 1.0;// 1 day before;
            switch (x)
            {
                case 0:
                    dd = 1.0;
                    break;
                case 1:
                    dd = 7.0;
                    break;
                case 2:
                    dd = 30.0;
                    break;
                default:
                    dd = 1.0;
                    break;
            }

            StartDateTime = EndDateTime - TimeSpan.FromDays(dd);
        }


        private int maxpoint = 28800;
        private int maxpointperscreen = 100;
        private double startvalue = 0.0;

        /// <summary>
        /// Reading the list also selects the provider's first fan when none is selected yet, so a
        /// bound selector starts with a choice. It returns null while the provider has no list.
        /// </summary>
        public ObservableCollection<FanModel> Devices
        {
            get
            {
                if (selectedFan == null && TcpProvider.Instance.Fans != null)
                {
                    if (TcpProvider.Instance.Fans.Count > 0)
                    {
                        this.SelectedFan = TcpProvider.Instance.Fans[0];
                    }
                }
                return TcpProvider.Instance.Fans;
            }
        }

        DateTime minTime = DateTime.Now;
        double endcount = 0.0;
        public double Endcount
        {
            get { return endcount; }
            set
            {
                endcount = value;
                NotifyPropertyChanged(() => Endcount);
            }
        }

        private FanModel selectedFan;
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
                    NotifyPropertyChanged(() => SelectedFan);
                }
            }
        }

        private List<FanModel> selectedFans = new List<FanModel>();
        /// <summary>
        /// The setter rebuilds all trend models immediately, using IsRealTime, SelectedPoints and
        /// StartDateTime as they are at that moment, so those values need to be set first.
        /// </summary>
        public List<FanModel> SelectedFans
        {
            get { return selectedFans; }
            set
            {
                selectedFans = value;
                // build trends moodels
                BuildTrendModels();

                NotifyPropertyChanged(() => SelectedFans);
            }
        }

        // 刷新
        TimeSpan span = new TimeSpan(0, 0, 0, 3, 00);
        Random _rand = new Random(DateTime.Now.Millisecond);

        FanModel displayFan = null;

        DispatcherTimer _timer = new DispatcherTimer();
        int count = 0;

        /// <summary>
        /// Each tick appends the current time and sequence number to every model. count keeps
        /// growing, but Endcount stops moving once count passes 28800. With Tracelatest on, the
        /// visible start follows the newest point once more than 100 exist; for example, at count
        /// 250 Startvalue becomes 150.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            DateTime dt = DateTime.Now;

            string timestr = dt.ToString("yyyy/MM/dd HH:mm:ss");
            foreach (var item in TrendModels)
            {
                item.AddPoint(timestr, count, tracelatest);
            }

            if (count <= Maxpoint)
            {
                Endcount = count;

                // 最大显示点数 default = 100
                if (Tracelatest)
                {
                    if (count > maxpointperscreen)
                    {
                        Startvalue = count - maxpointperscreen;
                    }
                }
            }

            count++;
        }


        private List<string> modes;

        private string selectedMode;
        public string SelectedMode
        {
            get { return selectedMode; }
            set
            {
                if (selectedMode != value)
                {
                    selectedMode = value;
                    NotifyPropertyChanged(() => SelectedMode);
                    NotifyPropertyChanged(() => IsHistory);
                    NotifyPropertyChanged(() => IsReal);
                }
            }
        }


        /// <summary>
        /// Created on first read with realtime as the default. Assigning SelectedMode there raises
        /// the IsHistory and IsReal notifications.
        /// </summary>
        public List<string> Modes
        {
            get
            {
                if (modes == null)
                {
                    modes = new List<string> { "实时模式", "历史模式" };
                    SelectedMode = modes[0];
                }
                return modes;
            }
        }

        /// <summary>
        /// Both checks compare against the exact strings built in Modes, so the two places must
        /// change together.
        /// </summary>
        public bool IsHistory
        {
            get { return selectedMode == "历史模式"; }
        }

        public bool IsReal
        {
            get { return selectedMode == "实时模式"; }
        }

        /// <summary>
        /// Separate from SelectedMode: BuildTrendModels and OnApply read this flag, not the
        /// selected mode text.
        /// </summary>
        public bool IsRealTime
        {
            get { return isRealTime; }
            set
            {
                isRealTime = value;

                if (isRealTime)
                {
                    this.Interval = 20;
                }
                else
                {
                    this.Interval = 20;
                }
            }
        }

        /// <summary>
        /// start is truncated toward zero to an int index (149.8 becomes 149), and each model
        /// rebuilds its display points from there.
        /// </summary>
        public void DisplayFromDB(double start)
        {
            foreach (var item in TrendModels)
            {
                item.BuildDisplayPointsFromDB((int)start);
            }
        }
    }
}
