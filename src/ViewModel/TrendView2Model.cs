/*
 * Backs the trend screens of a WPF monitoring client: a live trend chart with an optional second
 * chart, a live column chart, and a history chart fetched from a server. The live views share one
 * Mode field. Thread-pool timers tick every 300 ms and append points to TrendModel2 or
 * RTColumnTrendModel, while the Play, Pause, Stop, Left and Right commands move a 40-point window
 * over the recorded data. Each chart's channels are lists of fan id and point index pairs, loaded
 * lazily from app settings and saved back whenever a list is replaced. A history query parses a
 * "start 到 end" string, picks a precision gear from the span length and sends the request. It then
 * waits for the reply on a background delegate and draws one spline series per channel on the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows;
using System.Threading;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Media;
using Zaltetec.Monitoring.View.Converters;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using Visifire.Charts;
using System.Windows.Media.Effects;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Model;
using System.Runtime.Remoting.Messaging;


namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// View model for the live trend, live column and history chart views; views reach the one
    /// shared object through the static Instance field.
    /// </summary>
    public class TrendView2Model : HWViewModelBase
    {
        /// <summary>
        /// Raw sample value that GetRealValue maps to 0 instead of scaling it.
        /// </summary>
        public const uint ILLEGALVALUE = 0x80000000;
        /// <summary>
        /// Drives the live trend chart; it is created stopped, started by OnPlay with a 300 ms
        /// period and stopped by OnStop.
        /// </summary>
        private Timer _timer;
        private ICommand playCmd;
        private ICommand pauseCmd;
        private ICommand stopCmd;
        private ICommand leftCmd;
        private ICommand rightCmd;
        /// <summary>
        /// Holds the live point lists, the chart-2 flag and the data series that BuildChart and
        /// BuildChart2 hand to the charts.
        /// </summary>
        private TrendModel2 trendmode;
        /// <summary>
        /// Timer whose single tick adds the history chart to its grid on the UI thread, because the
        /// tick disables the timer itself.
        /// </summary>
        private Timer ChartTimer;

        public TrendView2Model(Provider.IFanProvider provider)
            : base(provider)
        {
            // Timer(callback) creates each timer without a due time, so none fires until Change is
            // called.
            _timer = new Timer(timer_Tick);
            _timerRTColumn = new Timer(timerRTColumn_Tick);
            trendmode = new TrendModel2(this);
            // Field initializers have already run here, so span is 3 s and maxpointperscreen is
            // 40; a screen of 40 intervals needs 41 points.
            trendmode.SpanPerPoint = span;
            trendmode.TotalPoints = maxpointperscreen + 1;
            // Dividing and multiplying Ticks by 10,000,000 drops the sub-second part, so the
            // window ends on a whole second; the start is 40 × 3 s = 120 s earlier.
            displayEndTime = new DateTime(DateTime.Now.Ticks / 10000000 * 10000000);
            displayStartTime = displayEndTime - new TimeSpan(span.Ticks * maxpointperscreen);
            RTColumntrendmode = new RTColumnTrendModel(this);
            Historytrendmodel = new HistoryTrendModel(this);
            ChartTimer = new Timer(ChartTimer_Tick);
        }

        /// <summary>
        /// Time between consecutive trend points; every window width below is span ×
        /// maxpointperscreen, which is 120 s with the defaults.
        /// </summary>
        private TimeSpan span = new TimeSpan(0, 0, 0, 3, 0);
        private int interval = 20;
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
                NotifyPropertyChanged(() => Interval);
            }
        }

        /// <summary>
        /// Shared by the live trend commands and the live column commands; starts as Stop.
        /// </summary>
        private RealtimeTrendMode mode = RealtimeTrendMode.Stop;

        /// <summary>
        /// The indicator is shown in every mode except Play.
        /// </summary>
        public bool ShowIndicator
        {
            get
            {
                if (Mode == RealtimeTrendMode.Play)
                    return false;
                return true;
            }
        }
        public RealtimeTrendMode Mode
        {
            get
            {
                return mode;
            }

            set
            {
                // Every visibility and enable flag below is derived from Mode, so each one is
                // re-announced here, and only on a real change.
                if (mode != value)
                {
                    mode = value;
                    NotifyPropertyChanged(() => PlayVisible);
                    NotifyPropertyChanged(() => PauseVisible);
                    NotifyPropertyChanged(() => StopEnable);
                    NotifyPropertyChanged(() => SettingEnable);
                    NotifyPropertyChanged(() => CanLeft);
                    NotifyPropertyChanged(() => CanRight);
                    NotifyPropertyChanged(() => ShowIndicator);
                    NotifyPropertyChanged(() => RTCPlayEnable);
                    NotifyPropertyChanged(() => RTCStopEnable);
                }
            }
        }

        /// <summary>
        /// Button flags: Play shows outside Play, Pause shows only in Play, Stop is enabled outside
        /// Stop, and settings are enabled only in Stop.
        /// </summary>
        public bool PlayVisible
        {
            get
            {
                return Mode != RealtimeTrendMode.Play;
            }
        }

        public bool PauseVisible
        {
            get
            {
                return Mode == RealtimeTrendMode.Play;
            }
        }

        public bool StopEnable
        {
            get
            {
                return Mode != RealtimeTrendMode.Stop;
            }
        }

        public bool SettingEnable
        {
            get
            {
                return Mode == RealtimeTrendMode.Stop;
            }
        }

        /// <summary>
        /// Points per screen; together with span it sets the 120 s width used by DisplayEndTime,
        /// OnLeft, OnRight and CanLeft.
        /// </summary>
        private int maxpointperscreen = 40;

        public int Maxpointperscreen
        {
            get { return maxpointperscreen; }
        }

        /// <summary>
        /// Number of points recorded since play began; OnStop resets it and OnPause copies it into
        /// endcount.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// When true, each accepted tick moves DisplayEndTime to the newest point so the view
        /// follows live data.
        /// </summary>
        private bool trace = true;

        /// <summary>
        /// Parses a setting such as "3:5,7:2," into points. The trailing empty entry, and any entry
        /// without exactly one colon, is skipped. An entry is kept only when its fan id parses as a
        /// byte (0 to 255) and its index as an int, and the fan exists in
        /// TcpProvider.Instance.Fandic and is enabled. An exception anywhere ends parsing and
        /// returns the points gathered so far.
        /// </summary>
        private List<TrendPoint> GetTrendPointsFromCfg(string listname)
        {
            List<TrendPoint> list = new List<TrendPoint>();
            try
            {
                string p = ConfigMgr.GetAppSetting(listname);
                string[] ss = p.Split(',');
                foreach (string s in ss)
                {
                    string[] vs = s.Split(':');
                    if (vs.Length == 2)
                    {
                        byte fanid;
                        if (byte.TryParse(vs[0], out fanid))
                        {
                            int idx;
                            if (int.TryParse(vs[1], out idx))
                            {
                                TrendPoint point = new TrendPoint();
                                FanModel fan;
                                if (TcpProvider.Instance.Fandic.TryGetValue(fanid, out fan))
                                {
                                    if (fan.IsEnbaled)
                                    {
                                        point.Fan = fan;
                                        point.PointIdx = idx;
                                        list.Add(point);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return list;
        }
        public bool Trend2Enable
        {
            get
            {
                // The setting is read once and cached in trendmode.Chart2Enable; a missing or
                // unparsable value counts as false.
                if (!trendmode.Chart2Enable.HasValue)
                {
                    string p = ConfigMgr.GetAppSetting("EnbleChart2");
                    bool v = false;
                    if (!string.IsNullOrEmpty(p))
                    {
                        bool.TryParse(p, out v);
                    }
                    trendmode.Chart2Enable = v;
                }
                return trendmode.Chart2Enable.HasValue ? trendmode.Chart2Enable.Value : false;
            }
            set
            {
                trendmode.Chart2Enable = value;
                ConfigMgr.SetAppSetting("EnbleChart2", value.ToString());
                NotifyPropertyChanged(() => Pointlist2);
            }
        }
        /// <summary>
        /// Whenever the provider changes, each chosen point is re-linked to the current fan object
        /// by Fanid. If a fan is missing, the point keeps its previous fan object.
        /// </summary>
        protected override void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first, and both lists are re-linked in every mode, including
            // while a chart is running.
            base.Instance_PropertyChanged(sender, e);
            foreach (var point in Pointlist1)
            {
                point.Fan = TcpProvider.Instance.Allfans.FirstOrDefault(fm => fm.Fanid.Equals(point.Fan.Fanid)) ?? point.Fan;
            }
            foreach (var point in Pointlist2)
            {
                point.Fan = TcpProvider.Instance.Allfans.FirstOrDefault(fm => fm.Fanid.Equals(point.Fan.Fanid)) ?? point.Fan;
            }
            // Points of disabled fans are dropped only while stopped, so a running chart's lists
            // are not shortened here.
            if (Mode == RealtimeTrendMode.Stop)
            {
                if ("Fans".Equals(e.PropertyName))
                {
                    // pl and p2 are deferred queries that ToList evaluates inside the dispatched
                    // actions; each assignment goes through the property setter and so also saves
                    // the list to settings.
                    var pl = Pointlist1.Where(point => point.Fan.IsEnbaled);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => Pointlist1 = pl.ToList()));

                    var p2 = Pointlist2.Where(point => point.Fan.IsEnbaled);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => Pointlist2 = p2.ToList()));
                }
            }
        }

        public List<TrendPoint> Pointlist1
        {
            get
            {
                // Loaded lazily from the "TrendList1" setting on first read; an empty result also
                // counts as loaded, so the setting is not read again.
                if (trendmode.Points1 == null)
                {
                    List<TrendPoint> list = GetTrendPointsFromCfg("TrendList1");
                    trendmode.Points1 = list;
                }
                return trendmode.Points1;
            }
            set
            {
                // Replacing the list persists it at once through SaveList(1), which reads the list
                // back through this getter.
                trendmode.Points1 = value;
                SaveList(1);
                NotifyPropertyChanged(() => Pointlist1);
            }
        }

        /*历史实时趋势图*/
        public void OnPlay(object obj)
        {
            // From Stop a new session starts. The database is prepared, and the start time is
            // truncated to whole seconds. Default points are built from it with trendmode's 3 s
            // spacing and 41-point total, and the timer starts at once with a 300 ms period.
            if (Mode == RealtimeTrendMode.Stop)
            {
                trendmode.PrepareDatabase();
                time = new DateTime(DateTime.Now.Ticks / 10000000 * 10000000);
                Starttime = time;
                trendmode.BuildDefaultPoints(time, trendmode.SpanPerPoint, trendmode.TotalPoints, "yyyy/MM/dd HH:mm:ss");
                trace = true;
                Mode = RealtimeTrendMode.Play;
                // Resets the last accepted second so the previous session's value does not carry
                // into the new throttle check.
                lastDateTime = System.DateTime.MinValue;
                _timer.Change(0, 300);
            }
            else
            {
                // Outside Stop the timer is still running and recording, so only the view is
                // rebuilt from the database, and trace resumes following the newest point.
                DisplayEndTime = trendmode.BuildRecentPointsFromDB();
                trace = true;
                Mode = RealtimeTrendMode.Play;
            }
        }

        /// <summary>
        /// Time of the newest recorded point in whole seconds; it is the right-hand limit for
        /// OnRight when not paused.
        /// </summary>
        DateTime time;
        public DateTime Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
                NotifyPropertyChanged(() => CanLeft);
                NotifyPropertyChanged(() => CanRight);
            }
        }

        /// <summary>
        /// Snapshot taken by OnPause; endcount is passed to every BuildDisplayPointsFromDB call,
        /// and pausetime stays fixed while Endtime moves during browsing.
        /// </summary>
        private int endcount;
        DateTime endtime;
        private DateTime pausetime;
        /// <summary>
        /// Right edge of the browsed window; each change re-evaluates both scroll flags.
        /// </summary>
        public DateTime Endtime
        {
            get
            {
                return endtime;
            }
            set
            {
                endtime = value;
                NotifyPropertyChanged(() => CanLeft);
                NotifyPropertyChanged(() => CanRight);
            }
        }

        DateTime starttime;
        public DateTime Starttime
        {
            get
            {
                return starttime;
            }
            set
            {
                starttime = value;
                NotifyPropertyChanged(() => CanLeft);
            }
        }

        private DateTime displayEndTime;
        public DateTime DisplayEndTime
        {
            get
            {
                return displayEndTime;
            }
            set
            {
                displayEndTime = value;
                // The start is always derived from the end, 120 s earlier with the defaults, which
                // is why DisplayStartTime has no setter.
                displayStartTime = displayEndTime - new TimeSpan(span.Ticks * maxpointperscreen);
                NotifyPropertyChanged(() => DisplayStartTime);
                NotifyPropertyChanged(() => DisplayEndTime);
            }
        }

        private DateTime displayStartTime;
        public DateTime DisplayStartTime
        {
            get
            {
                return displayStartTime;
            }
        }

        private DateTime lastDateTime;

        /// <summary>
        /// Runs on a thread-pool thread every 300 ms while the timer is active. Each accepted tick
        /// records one point per enabled chart at the current whole second and increments count.
        /// While trace is on it also scrolls the display to that point, so in Pause recording
        /// continues without scrolling.
        /// </summary>
        private void timer_Tick(object state)
        {
            try
            {
                if (Mode == RealtimeTrendMode.Stop)
                {
                    return;
                }
                DateTime system = DateTime.Now;
                DateTime temp = new DateTime(system.Year, system.Month, system.Day, system.Hour, system.Minute, system.Second);
                // Only ticks whose elapsed Seconds since the last accepted second reach 3 go on;
                // with 300 ms ticks this gives about one point per 3 s, matching span.
                if ((temp - lastDateTime).Seconds < 3)
                {
                    return;
                }
                lastDateTime = temp;
                Time = new DateTime(system.Year, system.Month, system.Day, system.Hour, system.Minute, system.Second);
                trendmode.AddPoint1(time, count, trace);
                // Chart 2 is fed only when it is enabled and its list has been loaded.
                if (Trend2Enable && trendmode.Points2 != null)
                {
                    trendmode.AddPoint2(time, count, trace);
                }
                count++;
                if (trace)
                {
                    DisplayEndTime = Time;
                }
            }
            finally
            {
            }
        }

        private bool CanPlay(object obj)
        {
            return true;
        }

        /// <summary>
        /// Freezes the browsing bounds at the latest point through endcount, Endtime and pausetime;
        /// the timer keeps running, so recording continues during the pause.
        /// </summary>
        private void OnPause(object obj)
        { 
            Mode = RealtimeTrendMode.Pause;
            trace = false;
            endcount = count;
            Endtime = Time;
            pausetime = Endtime;
        }

        private bool CanPause(object obj)
        {
            return true;
        }
        /// <summary>
        /// Change(-1, -1) disables the timer. From Play, the window ends at the last point. From
        /// Pause, the view is rebuilt from the database, and the returned time becomes both the
        /// display end and the browse end. Mode is set last, so the flags it re-announces already
        /// see the new Endtime.
        /// </summary>
        public void OnStop(object obj)
        {
            count = 0;
            trace = false;
            _timer.Change(-1, -1);
            if (Mode == RealtimeTrendMode.Play)
            {
                Endtime = Time;
            }
            if (Mode == RealtimeTrendMode.Pause)
            {
                DateTime dt=trendmode.BuildRecentPointsFromDB();
                DisplayEndTime = dt;
                Endtime=dt;        
            }
            Mode = RealtimeTrendMode.Stop;
        }

        private bool CanStop(object obj)
        {
            return true;
        }

        /// <summary>
        /// Moves the window back one screen of 120 s, but never so far that it would start before
        /// Starttime. Example: with Endtime at Starttime + 200 s, it would go to Starttime + 80 s
        /// and is clamped to Starttime + 120 s.
        /// </summary>
        private void OnLeft(object obj)
        {
            Endtime = Endtime - new TimeSpan(span.Ticks * maxpointperscreen);
            if (Endtime < Starttime + new TimeSpan(span.Ticks * maxpointperscreen))
                Endtime = Starttime + new TimeSpan(span.Ticks * maxpointperscreen);
            DisplayEndTime = Endtime;
            trendmode.BuildDisplayPointsFromDB(endcount, endtime, 1);
        }

        /// <summary>
        /// Enabled outside Play only when more than one full screen lies between Starttime and
        /// Endtime.
        /// </summary>
        public bool CanLeft
        {
            get
            {
                return Mode != RealtimeTrendMode.Play 
                    && Endtime > Starttime + new TimeSpan(span.Ticks * maxpointperscreen);
            }
        }

        /// <summary>
        /// Moves forward one screen, clamped to the newest point: Time normally, pausetime in
        /// Pause. Example: paused at P with Endtime at P - 50 s, adding 120 s gives P + 70 s, which
        /// is clamped to P.
        /// </summary>
        private void OnRight(object obj)
        {
            Endtime = Endtime + new TimeSpan(span.Ticks * maxpointperscreen);
            DateTime maxEndDateTime = Time;
            if (Mode == RealtimeTrendMode.Pause)
            {
                maxEndDateTime = pausetime;
            }
            if (Endtime > maxEndDateTime)
            {
                Endtime = maxEndDateTime;
            }
            else if (Endtime < Starttime + new TimeSpan(span.Ticks * maxpointperscreen))
            {
                Endtime = Starttime + new TimeSpan(span.Ticks * maxpointperscreen);
            }
            DisplayEndTime = Endtime;
            trendmode.BuildDisplayPointsFromDB(endcount, Endtime, 1);

        }

        /// <summary>
        /// In Pause, browsing right is allowed up to pausetime; otherwise only in Stop, while
        /// Endtime is behind the newest point.
        /// </summary>
        public bool CanRight
        {
            get
            {
                if (Mode == RealtimeTrendMode.Pause)
                {
                    return Endtime < pausetime;
                }
                else
                {
                    return Endtime < Time && Mode != RealtimeTrendMode.Play;
                }
            }
        }

        /// <summary>
        /// Each command is created on first access and cached, so bindings always see the same
        /// instance.
        /// </summary>
        public ICommand PlayCmd
        {
            get
            {
                if (playCmd == null)
                {
                    playCmd = new RelayCommand(OnPlay, CanPlay);
                }
                return playCmd;
            }
        }

        public ICommand PauseCmd
        {
            get
            {
                if (pauseCmd == null)
                {
                    pauseCmd = new RelayCommand(OnPause, CanPause);
                }
                return pauseCmd;
            }
        }

        public ICommand LeftCmd
        {
            get
            {
                if (leftCmd == null)
                {
                    // Left and right have no can-execute predicate; their availability is exposed
                    // separately through CanLeft and CanRight.
                    leftCmd = new RelayCommand(OnLeft);
                }
                return leftCmd;
            }
        }

        public ICommand RightCmd
        {
            get
            {
                if (rightCmd == null)
                {
                    rightCmd = new RelayCommand(OnRight);
                }
                return rightCmd;
            }
        }

        public ICommand StopCmd
        {
            get
            {
                if (stopCmd == null)
                {
                    stopCmd = new RelayCommand(OnStop, CanStop);
                }
                return stopCmd;
            }
        }

        /// <summary>
        /// Serializes list idx (1 to 4) as "fanid:index," entries under its setting key, the format
        /// GetTrendPointsFromCfg reads back; any other idx saves nothing. Reading the list through
        /// its property may first load it from settings.
        /// </summary>
        public void SaveList(int idx)
        {
            List<TrendPoint> points = null;
            string key = string.Empty;
            switch (idx)
            {
                case 1:
                    points = Pointlist1;
                    key = "TrendList1";
                    break;
                case 2:
                    points = Pointlist2;
                    key = "TrendList2";
                    break;
                case 3:
                    points = RTColumnPointlist;
                    key = "TrendListRTColumn";
                    break;
                case 4:
                    points = HistoryPointlist;
                    key = "TrendListHistory";
                    break;
            }
            if (points == null)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            foreach (var point in points)
            {
                // Every entry ends with a comma, leaving an empty last item that the reader skips.
                sb.AppendFormat("{0}:{1},", point.Fan.Fanid, point.PointIdx);
            }
            ConfigMgr.SetAppSetting(key, sb.ToString());
        }

        #region BuildChart
        /// <summary>
        /// Empty spline placeholder with a date-time X value type, so a chart with no data still
        /// holds one series.
        /// </summary>
        private DataSeries BuildDefaultDataSeries()
        {
            DataSeries ds = new DataSeries()
            {
                RenderAs = RenderAs.Spline,
                LineThickness = 2,
                XValueType = ChartValueTypes.DateTime,
                ShowInLegend = false,
                DataPoints = new DataPointCollection()
            };
            return ds;
        }

        /// <summary>
        /// Replaces the chart's series with trendmode's first-chart series. If that collection is
        /// null, the chart is left with no series at all; if it is empty, the placeholder is added.
        /// Tooltip font size is set to 20 on each call.
        /// </summary>
        public void BuildChart(Chart chart)
        {
            chart.Series.Clear();
            if (trendmode.DataSeriesReal1 == null)
                return;
            foreach (var ds in trendmode.DataSeriesReal1)
            {
                chart.Series.Add(ds);
            }
            foreach (var tooltip in chart.ToolTips)
            {
                tooltip.FontSize = 20;
            }
            if (chart.Series.Count == 0)
            {
                chart.Series.Add(BuildDefaultDataSeries());
            }
        }

        /// <summary>
        /// Same steps as BuildChart, using the second chart's series.
        /// </summary>
        public void BuildChart2(Chart chart)
        {
            chart.Series.Clear();
            if (trendmode.DataSeriesReal2 == null)
                return;
            foreach (var ds in trendmode.DataSeriesReal2)
            {
                chart.Series.Add(ds);
            }
            foreach (var tooltip in chart.ToolTips)
            {
                tooltip.FontSize = 20;
            }
            if (chart.Series.Count == 0)
            {
                chart.Series.Add(BuildDefaultDataSeries());
            }
        }


        public List<TrendPoint> Pointlist2
        {
            get
            {
                // Loaded lazily from "TrendList2"; the setter saves it through SaveList(2).
                if (trendmode.Points2 == null)
                {
                    List<TrendPoint> list = GetTrendPointsFromCfg("TrendList2");
                    trendmode.Points2 = list;
                }
                return trendmode.Points2;
            }
            set
            {
                trendmode.Points2 = value;
                SaveList(2);
                NotifyPropertyChanged(() => Pointlist2);
            }
        }

        /// <summary>
        /// Model of the live column chart, fed by _timerRTColumn.
        /// </summary>
        private RTColumnTrendModel RTColumntrendmode;

        public List<TrendPoint> RTColumnPointlist
        {
            get
            {
                // Loading and saving go through the static Instance rather than this object; they
                // are the same object when the view uses Instance.
                if (RTColumntrendmode.RTColumnPoints == null)
                {
                    List<TrendPoint> list = TrendView2Model.Instance.GetTrendPointsFromCfg("TrendListRTColumn");
                    RTColumntrendmode.RTColumnPoints = list;
                }
                return RTColumntrendmode.RTColumnPoints;
            }
            set
            {
                RTColumntrendmode.RTColumnPoints = value;
                TrendView2Model.Instance.SaveList(3);
                NotifyPropertyChanged(() => RTColumnPointlist);
            }
        }
        /// <summary>
        /// Like BuildChart, but the placeholder is a column series and tooltips are left unchanged.
        /// </summary>
        public void BuildChartRTColumn(Chart chart)
        {
            chart.Series.Clear();
            if (RTColumntrendmode.DataSeriesReal == null)
                return;
            foreach (var ds in RTColumntrendmode.DataSeriesReal)
            {
                chart.Series.Add(ds);
            }
            if (chart.Series.Count == 0)
            {
                chart.Series.Add(BuildDefaultRTColDataSeries());
            }
        }
        private DataSeries BuildDefaultRTColDataSeries()
        {
            DataSeries ds = new DataSeries()
            {
                RenderAs = RenderAs.Column,
                ShowInLegend = false,
                DataPoints = new DataPointCollection()
            };
            return ds;
        }
        /// <summary>
        /// Starts the live column chart with default points, Mode Play and a 300 ms timer that
        /// fires at once. Mode is the same field the trend chart uses, so this also changes the
        /// trend buttons' state.
        /// </summary>
        public void OnPlayRTColumn(object obj)
        {
            RTColumntrendmode.BuildDefaultPoints();
            Mode = RealtimeTrendMode.Play;
            RTClastDateTime = System.DateTime.MinValue;
            _timerRTColumn.Change(0, 300);
        }

        DateTime RTClastDateTime;

        private Timer _timerRTColumn;

        /// <summary>
        /// Uses the same throttle as timer_Tick but only appends the current whole second to the
        /// column model; it returns early while Mode is Stop.
        /// </summary>
        private void timerRTColumn_Tick(object state)
        {
            try
            {
                if (Mode == RealtimeTrendMode.Stop)
                {
                    return;
                }
                DateTime system = DateTime.Now;
                DateTime temp = new DateTime(system.Year, system.Month, system.Day, system.Hour, system.Minute, system.Second);
                if ((temp - RTClastDateTime).Seconds < 3)
                {
                    return;
                }
                RTClastDateTime = temp;
                RTColumntrendmode.AddPoint(temp);
            }
            finally
            {
            }
        }

        public bool RTCPlayEnable
        {
            get
            {
                return Mode != RealtimeTrendMode.Play;
            }
        }
        public bool RTCStopEnable
        {
            get
            {
                return Mode != RealtimeTrendMode.Stop;
            }
        }

        private ICommand rtcstopCmd;

        public ICommand RTCStopCmd
        {
            get
            {
                if (rtcstopCmd == null)
                {
                    rtcstopCmd = new RelayCommand(OnRTCStop);
                }
                return rtcstopCmd;
            }
        }

        /// <summary>
        /// Stops only the column timer; setting Mode to Stop also makes timer_Tick return on any
        /// later tick.
        /// </summary>
        public void OnRTCStop(object obj)
        {
            _timerRTColumn.Change(-1, -1);
            Mode = RealtimeTrendMode.Stop;
        }
        #endregion


        #region 时间查询处理
        /// <summary>
        /// Query period text in the "start 到 end" form that OnQuery parses; OnDefineTime and
        /// AfreshQuery set it.
        /// </summary>
        private string datetimestr;

        public void OnDefineTime(object obj)
        {
            // A non-string argument becomes null, which OnQuery rejects with a prompt to choose a
            // time.
            string timestr = obj as string;
            DateTimeStr = timestr;
        }

        public string DateTimeStr
        {
            get
            {
                return datetimestr;
            }
            set
            {
                if (datetimestr != value)
                {
                    datetimestr = value;
                    NotifyPropertyChanged(() => DateTimeStr);
                }
            }
        }

        private ICommand querryCmd;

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
        /// Blocks a second query while one is in flight; OnQuery sets IsBusy after sending and
        /// QueryComplete clears it.
        /// </summary>
        private bool CanQuery(object obj)
        {
            return !IsBusy;
        }
        /// <summary>
        /// Last accepted query range; OnQuery restores it whenever new input is rejected.
        /// </summary>
        private DateTime startDateTime;
        private DateTime endDateTime;

        private bool isBusy = false;

        /// <summary>
        /// Precision gear that OnQuery chooses from the span length and sends with the request.
        /// </summary>
        public HistoryQueryGear TimeGear = HistoryQueryGear.HourGear;

        /// <summary>
        /// The setter copies the value to the main window's busy flag before storing it here.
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
        /// Validates the query, picks a gear and record limit from the span length, sends the
        /// request and waits for the reply on a background delegate. It does nothing while
        /// disconnected or busy, and it needs 1 to 12 history channels. Each rejection shows a tip
        /// and leaves the previous range in place.
        /// </summary>
        public void OnQuery(object obj)
        {
            if (!TcpProvider.Instance.IsOpen)
                return;
            if (IsBusy)
                return;
            if (HistoryPointlist.Count == 0)
            {
                UIHelper.ShowTips("请选择趋势图的通道信息。");
                return;
            }
            else if (HistoryPointlist.Count > 12)
            {
                UIHelper.ShowTips("通道数不能大于12。");
                return;
            }
            // TryParse writes its out argument even on failure, so the fields are copied first and
            // restored on every rejected input.
            DateTime TempStartDateTime = startDateTime;
            DateTime TempEndDateTime = endDateTime;
            if (DateTimeStr == null)
            {
                UIHelper.ShowTips("请选择查询时间！");
                return;
            }
            // The period string is expected as "start 到 end" with one space on each side of the
            // separator, as built by AfreshQuery. Substring(0, index - 1) drops the space before
            // it and index + 2 skips the separator plus the space after it. If the separator is
            // missing or comes first, the entry is rejected as a bad format.
            int index = DateTimeStr.IndexOf('到');
            if (index < 1)
            {
                UIHelper.ShowTips("时间格式不正确！");
                return;
            }
            string startDataTimeStr = DateTimeStr.Substring(0, index - 1);
            string endDataTimeStr = DateTimeStr.Substring(index + 2, DateTimeStr.Length - index - 2);

            if (!DateTime.TryParse(startDataTimeStr, out startDateTime))
            {
                startDateTime = TempStartDateTime;
                endDateTime = TempEndDateTime;
                UIHelper.ShowTips("时间格式不正确！");
                return;
            }
            // This end text is taken as DateTime.Now instead of being parsed.
            if (endDataTimeStr == "当前时间")
            {
                endDateTime = System.DateTime.Now;
            }
            else if (!DateTime.TryParse(endDataTimeStr, out endDateTime))
            {
                startDateTime = TempStartDateTime;
                endDateTime = TempEndDateTime;
                UIHelper.ShowTips("时间格式不正确！");
                return;
            }
            // Equal start and end are rejected too, so the spans tested below are always positive.
            if (startDateTime >= endDateTime)
            {
                startDateTime = TempStartDateTime;
                endDateTime = TempEndDateTime;
                UIHelper.ShowTips("开始时间必须早于结束时间！");
                return;
            }
            var timeSpan = endDateTime - startDateTime;
            var gatheringTimeSpan = System.DateTime.Now - startDateTime;
            Double hours = timeSpan.TotalHours;
            Double days = timeSpan.TotalDays;
            Double gatheringdays = gatheringTimeSpan.TotalDays;

            // With start before end, only gatheringdays can be negative here, which happens when
            // the start lies in the future.
            if (hours < 0 || days < 0 || gatheringdays < 0)
            {
                startDateTime = TempStartDateTime;
                endDateTime = TempEndDateTime;
                UIHelper.ShowTips("开始时间必须早于结束时间！");
                return;
            }

            // Bands run from finest to coarsest by span, each with a maximum start age in days and
            // a record limit. Up to 1 hour: 31 days, 360. Up to 24 hours: 366, 144. Up to 15 days:
            // 732, 360. Up to 31 days: 732, 372. Up to 92 days: 1830, 368. Up to 366 days: 3660,
            // 366. Example: a 6-hour span starting 400 days ago falls in the 24-hour band but is
            // older than 366 days, so it is rejected.
            if (hours <= 1 && hours > 0)
            {
                if (gatheringdays > 31)
                {
                    startDateTime = TempStartDateTime;
                    endDateTime = TempEndDateTime;
                    UIHelper.ShowTips("您所指定时间段长度小于1小时，但“小时”时间精度，仅提供最近一个月范围内的数据查询，请调整时间段。");
                    return;
                }
                else
                {
                    TimeGear = HistoryQueryGear.HourGear;
                    LimitNum = 360;
                }
            }
            else if (hours > 1 && hours <= 24)
            {
                if (gatheringdays > 366)
                {
                    startDateTime = TempStartDateTime;
                    endDateTime = TempEndDateTime;
                    UIHelper.ShowTips("您所指定时间段长度小于24小时，但“日”时间精度，仅提供最近一年范围内的数据查询，请调整时间段。");
                    return;
                }
                else
                {
                    TimeGear = HistoryQueryGear.DayGear;
                    LimitNum = 144;
                }
            }
            else if (hours > 24 && days <= 15)
            {
                if (gatheringdays > 732)
                {
                    startDateTime = TempStartDateTime;
                    endDateTime = TempEndDateTime;
                    UIHelper.ShowTips("您所指定时间段长度小于15天，但“半月”时间精度，仅提供最近两年范围内的数据查询，请调整时间段。");
                    return;
                }
                else
                {
                    TimeGear = HistoryQueryGear.HalfMonthGear;
                    LimitNum = 360;
                }
            }
            else if (days > 15 && days <= 31)
            {
                if (gatheringdays > 732)
                {
                    startDateTime = TempStartDateTime;
                    endDateTime = TempEndDateTime;
                    UIHelper.ShowTips("您所指定时间段长度小于31天，但“月”时间精度，仅提供最近两年范围内的数据查询，请调整时间段。");
                    return;
                }
                else
                {
                    TimeGear = HistoryQueryGear.MonthGear;
                    LimitNum = 372;
                }
            }
            else if (days > 31 && days <= 92)
            {
                if (gatheringdays > 1830)
                {
                    startDateTime = TempStartDateTime;
                    endDateTime = TempEndDateTime;
                    UIHelper.ShowTips("您所指定时间段长度小于92天，但“季度”时间精度，仅提供最近五年范围内的数据查询，请调整时间段。");
                    return;
                }
                else
                {
                    TimeGear = HistoryQueryGear.SeasonGear;
                    LimitNum = 368;
                }
            }
            else if (days > 92 && days <= 366)
            {
                if (gatheringdays > 3660)
                {
                    startDateTime = TempStartDateTime;
                    endDateTime = TempEndDateTime;
                    UIHelper.ShowTips("您所指定时间段长度小于366天，但“年”时间精度，仅提供最近十年范围内的数据查询，请调整时间段。");
                    return;
                }
                else
                {
                    TimeGear = HistoryQueryGear.YearGear;
                    LimitNum = 366;
                }
            }
            else
            {
                startDateTime = TempStartDateTime;
                endDateTime = TempEndDateTime;
                UIHelper.ShowTips("请缩小查询时间段长度。");
                return;
            }
            // The returned message index identifies the request. SearchRespInList waits on a
            // thread-pool thread through the delegate's BeginInvoke. The index is passed again as
            // AsyncState so QueryComplete can look up the responses.
            uint msgIndex = (uint)CldTcpProvider.Instance.SendGetChartHistory(startDateTime, endDateTime, TimeGear, HistoryPointlist, TcpProvider.Instance.WindFieldID, LimitNum);
            Func<uint, bool> asyncTask = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);
            asyncTask.BeginInvoke(msgIndex, new AsyncCallback(QueryComplete), msgIndex);
            // IsBusy is raised only after sending, so rejected input never leaves the screen busy.
            IsBusy = true;
        }

        /// <summary>
        /// Values from the last chart response, handed on to DrawHistoryChart.
        /// </summary>
        private DateTime StartTime;
        private DateTime EndTime;
        private short ChannelNum;
        private short ChannelPointNum;
        private short timegear;

        /// <summary>
        /// Runs on the thread pool when the wait ends; EndInvoke yields the wait result, and all
        /// further work is queued to the dispatcher. On success, the responses stored for the
        /// message index are walked in order. A notice of type 1 clears IsBusy and ends the walk,
        /// and a chart response is converted and drawn.
        /// </summary>
        private void QueryComplete(IAsyncResult itfAR)
        {
            AsyncResult ar = (AsyncResult)itfAR;
            Func<uint, bool> asyncTask = (Func<uint, bool>)ar.AsyncDelegate;
            bool result = asyncTask.EndInvoke(itfAR);
            Dispatcher.BeginInvoke(new Action(
           () =>
           {
               if (result)
               {
                   foreach (var resp in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                   {
                        if (resp is ST_HWNTP_NEW_NOTICE_MSG)
                        {
                            if ((resp as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                            {
                                IsBusy = false;
                                return;
                            }
                        }
                        else if (resp is HISTORYSERVER_GET_HIST_TENDENCY_CHART_RESPONSE)
                        {
                            HISTORYSERVER_GET_HIST_TENDENCY_CHART_RESPONSE respone = resp as HISTORYSERVER_GET_HIST_TENDENCY_CHART_RESPONSE;
                            timegear = respone.nParamFreq;
                            // Response times are seconds since the Unix epoch, added to a DateTime
                            // of unspecified kind without time-zone conversion.
                            DateTime ChartDate = new DateTime(1970, 1, 1);
                            StartTime = ChartDate + TimeSpan.FromSeconds(respone.lStartTime);
                            EndTime = ChartDate + TimeSpan.FromSeconds(respone.lEndTime);
                            ChannelNum = respone.nChannelNum;
                            ChannelPointNum = respone.nChannelPointNum;
                            // Each channel's data array is copied into ChannelPoint under its
                            // index; channel 0 supplies the timestamps that DrawHistoryChart uses
                            // as X values.
                            ChannelPoint = new Dictionary<int, List<uint>>();
                            for (int i = 0; i < ChannelNum; i++)
                            {
                                List<uint> list = new List<uint>();
                                list = respone.stParamChannelPointInfo[i].alData.ToList();
                                ChannelPoint.Add(i, list);
                            }
                            DrawHistoryChart(timegear, StartTime, EndTime, ChannelNum, ChannelPointNum, ChannelPoint);
                        }
                   }
               }
               // Reached when the wait fails or after all responses are handled; the requery lets
               // QuerryCmd re-evaluate CanQuery.
               IsBusy = false;
               CommandManager.InvalidateRequerySuggested();
           }
            ));
        }
        #endregion

        #region 趋势图右键菜单
        // WPF类型的成员按object保存，第一次用到时才建：测试在没有WPF程序集的Mono下运行，WPF类型的字段会使本类无法加载
        private object menuitemObj;
        private MenuItem menuitem { get { return (MenuItem)(menuitemObj ?? (menuitemObj = new MenuItem())); } set { menuitemObj = value; } }
        /// <summary>
        /// Toggles value tooltips on the current history chart and keeps the menu check mark in
        /// step with them.
        /// </summary>
        private void menuitem_Click(object sender, RoutedEventArgs e)
        {
            if (chartHistory.ToolTipEnabled == true)
            {
                chartHistory.ToolTipEnabled = false;
                menuitem.IsChecked = false;
            }
            else
            {
                chartHistory.ToolTipEnabled = true;
                menuitem.IsChecked = true;
            }
        }
        #endregion

        #region 绘制历史趋势图
        /// <summary>
        /// Point spacing for the received gear, set in DrawHistoryChart.
        /// </summary>
        TimeSpan gearspan = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Record limit chosen with the gear in OnQuery and sent with the request.
        /// </summary>
        private int LimitNum = 0;
        private Dictionary<int, List<uint>> ChannelPoint = new Dictionary<int, List<uint>>();
        /// <summary>
        /// Builds a new chart for the query result and adds it to grid; earlier charts stay in the
        /// grid until ClearHistoryChart. Channel 0 holds each point's time in seconds since the
        /// epoch. Channels 1 to ChannelNum - 1 hold the values of HistoryPointlist[i - 1], each
        /// drawn as one spline in its own brush. Example: ChannelNum 3 and ChannelPointNum 100 give
        /// two series of 100 points.
        /// </summary>
        private void DrawHistoryChart(short timeGear, DateTime StartTime, DateTime EndTime, short ChannelNum, short ChannelPointNum, Dictionary<int, List<uint>> ChannelPoint)
        {
            // Replacing chartHistory also makes menuitem_Click act on this new chart.
            chartHistory = new Chart();
            Axis axis_x = new Axis();

            chartHistory.Margin = new Thickness(10, 10, 10, 10);
            chartHistory.Padding = new Thickness(10, 5, 30, 50);
            chartHistory.ZoomOutText = "返回";
            chartHistory.ShowAllText = "退出";
            chartHistory.IndicatorEnabled = true;
            ContextMenu cm = new ContextMenu();
            menuitem = new MenuItem()
            {
                Header = "显示参数值",
                Name = "chartHistoryHideToolTip",
            };
            menuitem.IsChecked = true;
            menuitem.Click += new RoutedEventHandler(menuitem_Click);
            cm.Items.Add(menuitem);
            chartHistory.SetValue(ContextMenuService.ContextMenuProperty, cm);
            // Each gear sets the point spacing and label format and subscribes axis_OnZoom; a gear
            // outside 0 to 5 leaves the axis with defaults, no zoom handler and the previous
            // gearspan.
            switch (timeGear)
            {
                case 0:
                    gearspan = new TimeSpan(0, 0, 10);
                    axis_x.ValueFormatString = "yyyy-MM-dd HH:mm:ss";
                    axis_x.AxisLabels = new AxisLabels() { Angle = -90 };
                    axis_x.OnZoom += new EventHandler<AxisZoomEventArgs>(axis_OnZoom);
                    break;
                case 1:
                    gearspan = new TimeSpan(0, 10, 0);
                    axis_x.ValueFormatString = "yyyy-MM-dd HH:mm";
                    axis_x.AxisLabels = new AxisLabels() { Angle = -90 };
                    axis_x.OnZoom += new EventHandler<AxisZoomEventArgs>(axis_OnZoom);
                    break;
                case 2:
                    gearspan = new TimeSpan(1, 0, 0);
                    axis_x.ValueFormatString = "yyyy-MM-dd HH:mm";
                    axis_x.AxisLabels = new AxisLabels() { Angle = -90 };
                    axis_x.OnZoom += new EventHandler<AxisZoomEventArgs>(axis_OnZoom);
                    break;
                case 3:
                    gearspan = new TimeSpan(2, 0, 0);
                    axis_x.ValueFormatString = "yyyy-MM-dd HH:mm";
                    axis_x.AxisLabels = new AxisLabels() { Angle = -90 };
                    axis_x.OnZoom += new EventHandler<AxisZoomEventArgs>(axis_OnZoom);
                    break;
                case 4:
                    gearspan = new TimeSpan(6, 0, 0);
                    axis_x.ValueFormatString = "yyyy-MM-dd HH:mm";
                    axis_x.AxisLabels = new AxisLabels() { Angle = -90 };
                    axis_x.OnZoom += new EventHandler<AxisZoomEventArgs>(axis_OnZoom);
                    break;
                case 5:
                    gearspan = new TimeSpan(24, 0, 0);
                    axis_x.ValueFormatString = "yyyy-MM-dd";
                    axis_x.AxisLabels = new AxisLabels() { Angle = -90 };
                    axis_x.OnZoom += new EventHandler<AxisZoomEventArgs>(axis_OnZoom);
                    break;
            }
            DateTime startdatetime = new DateTime(1970, 1, 1);
            for (int i = 1; i < ChannelNum; i++)
            {
                DataSeries ds = new DataSeries()
                {
                    RenderAs = RenderAs.Spline,
                    LineThickness = 2,
                    Color = BackgroundConverter.BrushArray[i - 1],
                    Opacity = 1.0,
                    ShadowEnabled = false,
                    ShowInLegend = false,
                    LabelEnabled = false,
                    Bevel = false,
                    XValueType = ChartValueTypes.DateTime,
                    ToolTipText = i + ": #YValue"
                };
                for (int j = 0; j < ChannelPointNum; j++)
                {
                    DataPoint datapointtemp = new DataPoint();
                    datapointtemp.XValue = startdatetime + TimeSpan.FromSeconds(ChannelPoint[0][j]);
                    // Series i uses history channel i - 1 for scaling and colour, so
                    // HistoryPointlist and BrushArray need at least ChannelNum - 1 entries.
                    datapointtemp.YValue = GetRealValue(ChannelPoint[i][j], i - 1);
                    ds.DataPoints.Add(datapointtemp);
                }
                chartHistory.Series.Add(ds);
            }
            chartHistory.AxesX.Add(axis_x);


            chartHistory.ZoomingEnabled = true;

            grid.Children.Add(chartHistory);
        }
        /// <summary>
        /// 得到系数使用后的实际值
        /// </summary>
        /// <param name="value">数据片体的值</param>
        /// <param name="index">查询的第几个点</param>
        /// <returns></returns>
        private double GetRealValue(uint value, int index)
        {
            // Both ILLEGALVALUE and a zero Scale give 0. When FanType shifted right by 26 is 1 and
            // ProtocolVer shifted right by 20 is below 540, the low 16 bits are read as signed, so
            // 0x0000FFFE becomes -2 instead of 65534. The scaled value is rounded by formatting
            // with Precision decimals and parsing back, and the unscaled value is returned if that
            // parse fails.
            double result = 0;
            if (value != ILLEGALVALUE)
            {
                int realvalue = (int)value;
                int fanType = HistoryPointlist[index].Fan.FanType >> 26;
                if (fanType == 1)
                {
                    if ((HistoryPointlist[index].Fan.ProtocolVer >> 20) < 540)
                    {
                        unchecked
                        {
                            realvalue = (short)value;
                        }
                    }
                }
                if (HistoryPointlist[index].Fan.Points[HistoryPointlist[index].PointIdx].Scale == 0)
                {
                    return result;
                }
                Double doublevalue = realvalue / HistoryPointlist[index].Fan.Points[HistoryPointlist[index].PointIdx].Scale;
                string str = string.Format("F{0}", HistoryPointlist[index].Fan.Points[HistoryPointlist[index].PointIdx].Precision);
                string str1 = doublevalue.ToString(str);
                if (!double.TryParse(str1, out result))
                {
                    result = realvalue;
                }
            }
            return result;
        }
        #endregion
        /// <summary>
        /// 所有按时间查询按钮效果（缩放效果和刷新效果）的统一方法
        /// </summary>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        public void AfreshQuery(DateTime starttime, DateTime endtime)
        {
            // Builds the period text with minute precision, dropping the seconds of both times,
            // then runs OnQuery as if the user had asked.
            DateTimeStr = starttime.ToString("yyyy-MM-dd HH:mm") + " 到 " + endtime.ToString("yyyy-MM-dd HH:mm");
            OnQuery(null);
        }

        /// <summary>
        /// Widest span seen by axis_OnZoom since the last re-query; a narrower span means the user
        /// zoomed in.
        /// </summary>
        TimeSpan lastTimeSpan = new TimeSpan(0);

        /// <summary>
        /// Zooming out, or zooming to the same width, only records the span. Zooming in offers a
        /// re-query when the new span fits a band whose age limit still covers its start, using the
        /// same bands as OnQuery; spans over 366 days offer nothing. Accepting runs AfreshQuery on
        /// the zoomed range and resets lastTimeSpan to zero.
        /// </summary>
        public void axis_OnZoom(object sender, AxisZoomEventArgs e)
        { 
            DateTime dtmin = (DateTime)e.MinValue;
            DateTime dtmax = (DateTime)e.MaxValue;
            TimeSpan timeSpan = dtmax - dtmin;
            Double hours = timeSpan.TotalHours;
            Double days = timeSpan.TotalDays;
            var gatheringTimeSpan = System.DateTime.Now - dtmin;
            Double gatheringdays = gatheringTimeSpan.TotalDays;
            if (timeSpan >= lastTimeSpan)
            {
                lastTimeSpan = timeSpan;
            }
            else
            {
                lastTimeSpan = dtmax - dtmin;
                if (hours < 0 || days < 0 || gatheringdays < 0)
                {
                    return;
                }
                // Stays false when no band's age limit is met, so no prompt appears and no
                // re-query runs.
                bool? resultMessage = false;
                if (hours <= 1)
                {
                    if (gatheringdays <= 31)
                    {
                        resultMessage = MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "您所指定时间段长度可在“小时”精度内进行更详细数据显示,是否重新查询？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }
                else if (hours > 1 && hours <= 24)
                {
                    if (gatheringdays <= 366)
                    {
                        resultMessage = MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "您所指定时间段长度可在“日”精度内进行更详细数据显示,是否重新查询？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }
                else if (hours > 24 && days <= 15)
                {
                    if (gatheringdays <= 732)
                    {
                        resultMessage = MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "您所指定时间段长度可在“半月”精度内进行更详细数据显示,是否重新查询？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }
                else if (days > 15 && days <= 31)
                {
                    if (gatheringdays <= 732)
                    {
                        resultMessage = MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "您所指定时间段长度可在“月”精度内进行更详细数据显示,是否重新查询？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }
                else if (days > 31 && days <= 92)
                {
                    if (gatheringdays <= 1830)
                    {
                        resultMessage = MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "您所指定时间段长度可在“季”精度内进行更详细数据显示,是否重新查询？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }
                else if (days > 92 && days <= 366)
                {
                    if (gatheringdays <= 3660)
                    {
                        resultMessage = MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "您所指定时间段长度可在“年”精度内进行更详细数据显示,是否重新查询？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    return;
                }
                if (resultMessage == true)
                {
                    AfreshQuery(dtmin, dtmax);
                    lastTimeSpan = new TimeSpan(0);
                }
            }
        }

        #region 建立历史趋势图
        object chartHistoryObj, gridObj;
        /// <summary>
        /// Kept as object and created on first use in the same way as menuitem; BuildChartHistory
        /// supplies the real grid.
        /// </summary>
        Chart chartHistory { get { return (Chart)(chartHistoryObj ?? (chartHistoryObj = new Chart())); } set { chartHistoryObj = value; } }
        Grid grid { get { return (Grid)(gridObj ?? (gridObj = new Grid())); } set { gridObj = value; } }
        public void ClearHistoryChart()
        {
            grid.Children.Clear();
        }
        /// <summary>
        /// Shows the busy state and fires ChartTimer at once; its tick adds the chart to the grid.
        /// </summary>
        public void StartHistoryChartTimer()
        {
            IsBusy = true;
            ChartTimer.Change(0, 1000);
        }
        bool charttimerstart = false;
        private void ChartTimer_Tick(object state)
        {
            // The timer disables itself first, so each StartHistoryChartTimer call yields a single
            // tick.
            ChartTimer.Change(-1, -1);
            if (charttimerstart == false)
            {
                charttimerstart = true;
                // BeginInvoke only queues the add, so charttimerstart is cleared and IsBusy
                // dropped before the chart is actually in the grid.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => 
                {
                    grid.Children.Add(chartHistory);
                }
                ));
                charttimerstart = false;
                IsBusy = false;
            }
        }
        /// <summary>
        /// Adopts the view's grid for all later history charts and places the current chart in it
        /// with the same margin and padding that DrawHistoryChart uses.
        /// </summary>
        public void BuildChartHistory(Grid grid)
        {
            this.grid = grid;
            chartHistory.Margin = new Thickness(10, 10, 10, 10);
            chartHistory.Padding = new Thickness(10, 5, 30, 50);
            this.grid.Children.Add(chartHistory);
        }
        #endregion

        private HistoryTrendModel Historytrendmodel;

        /// <summary>
        /// 历史趋势图 赋值HistoryTrendPoints
        /// </summary>
        public List<TrendPoint> HistoryPointlist
        {
            get
            {
                // Loaded lazily from "TrendListHistory", and the setter saves it through
                // SaveList(4); its entries also drive GetRealValue's scaling in series order.
                if (Historytrendmodel.HistoryPoints == null)
                {
                    List<TrendPoint> list = GetTrendPointsFromCfg("TrendListHistory");
                    Historytrendmodel.HistoryPoints = list;
                }
                return Historytrendmodel.HistoryPoints;
            }
            set
            {
                Historytrendmodel.HistoryPoints = value;
                SaveList(4);
                NotifyPropertyChanged(() => HistoryPointlist);
            }
        }

        /// <summary>
        /// Created during type initialization with TcpProvider.Instance as its provider;
        /// RTColumnPointlist calls back through this field.
        /// </summary>
        public static TrendView2Model Instance = new TrendView2Model(TcpProvider.Instance);
    }
}
