/*
 * Backs a monitoring screen with chart series and figures built from fan data read through
 * TcpProvider.Instance, plus power curves requested through CldTcpProvider.Instance. The view
 * calls the Build* methods first, handing over each chart so its Series collection can be held and
 * refilled later. OnPlay then starts a one-second timer whose tick runs FirstShow, repeating each
 * second until the connection is open and devices are known, and starts the one-minute column
 * timer and the three-second power timer. Timer ticks compute values on pool threads and marshal
 * chart changes through the captured dispatcher. The alarm list for the active fan is refreshed by
 * its own timer under a lock on that timer, and SeriesStop halts all timers.
 */
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.HWChannel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using Visifire.Charts;
using Zaltetec.Monitoring.Log;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// The methods read TcpProvider.Instance directly rather than the provider given to the
    /// constructor, so the shared Instance and any other object see the same fan data.
    /// </summary>
    public class ProductControlViewModel : HWViewModelBase
    {


        /// <summary>
        /// 图表的数据序列：只持有Series，不持有图表控件
        /// </summary>
        ObservableCollection<DataSeries> charPlantGeneratCapacity;
        /// <summary>
        /// Series collection of the plant power chart, set by BuildChartPlantPower;
        /// UpdataSeriesPlantPower writes its index 0, so that build must run before the power timer
        /// ticks with an open connection.
        /// </summary>
        ObservableCollection<DataSeries> charPlantPower;
        /// <summary>
        /// Series collection of the adapter power chart, set by BuildChartAdapterPower and refilled
        /// at index 0 by UpdataSeriesAdapterPower.
        /// </summary>
        ObservableCollection<DataSeries> charAdapterPower;

        /// <summary>
        /// Dispatcher of the thread that ran the constructor; for Instance that is whichever thread
        /// first touches the type, and all chart changes from timer threads go through it.
        /// </summary>
        System.Windows.Threading.Dispatcher dispatcher;
        /// <summary>
        /// One-minute timer that refreshes only the two column charts through productcontrolmodel.
        /// </summary>
        System.Timers.Timer _timer;
        /// <summary>
        /// Three-second timer that refreshes the stacked capacity chart, both power curves and the
        /// energy figures.
        /// </summary>
        System.Timers.Timer _timerPower;

        /// <summary>
        /// Built during type initialization, so the dispatcher it captures belongs to the first
        /// thread that uses ProductControlViewModel.
        /// </summary>
        public static readonly ProductControlViewModel Instance = new ProductControlViewModel(TcpProvider.Instance);
        /// <summary>
        /// Owns the column point lists and column series; it receives this view model so it can
        /// read back from it.
        /// </summary>
        private ProductControlModel productcontrolmodel;

        /// <summary>
        /// Start timer that is replaced on every OnPlay; its tick stops it and restarts it only
        /// while FirstShow fails.
        /// </summary>
        private System.Timers.Timer ChartTimer;
        /// <summary>
        /// Backing field for ActiveAdapter; null until a fan is chosen or the getter falls back to
        /// fan 1.
        /// </summary>
        private FanModel activeadapter;

        private const int SECTION_COUNT = 144;

        /// <summary>
        /// Timers are created and wired here but none are started; OnPlay and OnStart start them.
        /// The timerAlarms field initializer has already run, so its handler can be attached here.
        /// </summary>
        public ProductControlViewModel(IFanProvider provider):base(provider)
        {
            _timer = new System.Timers.Timer(1 * 60 * 1000);
            _timerPower = new System.Timers.Timer(3 * 1000);
            _timer.Elapsed += new ElapsedEventHandler(timer_Tick);
            _timerPower.Elapsed += new ElapsedEventHandler(timerPower_Tick);
            productcontrolmodel = new ProductControlModel(this);

            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            timerAlarms.Elapsed += TimerAlarms_Elapsed;
        }

        /// <summary>
        /// Builds two index-aligned lists over fan ids 1 to count, one point per enabled fan in
        /// each, with PointIdx 4 in the first list and 0 in the second. A count of zero or less
        /// gives two empty lists that still replace the model's lists.
        /// </summary>
        public void InitFansDetail(int count)
        {
            List<TrendPoint> pointscolm1 = new List<TrendPoint>();
            List<TrendPoint> pointscolm2 = new List<TrendPoint>();
            for (int i = 1; i <= count; i++)
            {
                byte fanId;
                // For i above 255 the parse fails and fanId is 0, so each such i looks up key 0.
                byte.TryParse(i.ToString(), out fanId);
                int idx1 = 4;
                int idx2 = 0;
                // Missing and disabled fans are skipped in both lists together, so the lists may
                // be shorter than count but their entries stay paired by position.
                if (TcpProvider.Instance.Fandic.TryGetValue(fanId, out FanModel _temp))
                {
                    if (_temp.IsEnbaled)
                    {
                        TrendPoint _p1 = new TrendPoint();
                        _p1.Fan = _temp;
                        _p1.PointIdx = idx1;
                        pointscolm1.Add(_p1);

                        TrendPoint _p2 = new TrendPoint();
                        _p2.Fan = _temp;
                        _p2.PointIdx = idx2;
                        pointscolm2.Add(_p2);
                    }
                }
            }
            productcontrolmodel.PointsColm1 = pointscolm1;
            productcontrolmodel.PointsColm2 = pointscolm2;
        }

        /// <summary>
        /// Read through on every access, so the figures always come from the provider's current
        /// statistics object.
        /// </summary>
        public StatisticModel Statistic
        {
            get
            {
                return TcpProvider.Instance.Statistic;
            }
        }

        /// <summary>
        /// Returns a one-point list for fan 1 when it exists and is enabled, otherwise an empty
        /// list.
        /// </summary>
        private List<TrendPoint> InitialPointStackedColumn()
        {
            List<TrendPoint> res = new List<TrendPoint>();
            int fanId = 1;
            byte fanKey;
            byte.TryParse(fanId.ToString(), out fanKey);
            int idx = 1;
            if (TcpProvider.Instance.Fandic.TryGetValue(fanKey, out FanModel _temp))
            {
                if (_temp.IsEnbaled)
                {
                    TrendPoint _p = new TrendPoint();
                    _p.Fan = _temp;
                    _p.PointIdx = idx;
                    res.Add(_p);
                }
            }
            return res;
        }


        /// <summary>
        /// Unlike InitFansDetail, every fan in Fans is taken, enabled or not, each with PointIdx 4.
        /// </summary>
        private List<TrendPoint> InitialPointColm1()
        {
            var res = new List<TrendPoint>();
            int PointIndex = 4;
            TrendPoint tp;
            foreach (FanModel item in TcpProvider.Instance.Fans)
            {
                tp = new TrendPoint();
                tp.Fan = item as FanModel;
                tp.PointIdx = PointIndex;
                res.Add(tp);
            }
            return res;
        }

        /// <summary>
        /// Same as InitialPointColm1 but with PointIdx 0, feeding the second column chart.
        /// </summary>
        private List<TrendPoint> InitialPointColm2()
        {
            var res = new List<TrendPoint>();
            int PointIndex = 0;
            TrendPoint tp;
            foreach (FanModel item in TcpProvider.Instance.Fans)
            {
                tp = new TrendPoint();
                tp.Fan = item as FanModel;
                tp.PointIdx = PointIndex;
                res.Add(tp);
            }
            return res;
        }

        /// <summary>
        /// Holds the chart's own Series collection, so later updates change the live chart, then
        /// fills it with the three stacked series the capacity update indexes by 0 to 2.
        /// </summary>
        public void BuildChartPlantGeneratCapacity(Chart chart)
        {
            charPlantGeneratCapacity = chart.Series;
            this.charPlantGeneratCapacity.Clear();
            BuildDefaultPointsPlantGeneratCapacity();
        }

        /// <summary>
        /// Leaves exactly one empty line series in the chart, which UpdataSeriesPlantPower
        /// addresses as index 0.
        /// </summary>
        public void BuildChartPlantPower(Chart chart)
        {
            charPlantPower = chart.Series;
            this.charPlantPower.Clear();
            if (charPlantPower.Count == 0)
            {
                charPlantPower.Add(BuildPowerDataSeries());
            }
        }

        /// <summary>
        /// Leaves exactly one empty line series, which UpdataSeriesAdapterPower addresses as index
        /// 0.
        /// </summary>
        public void BuildChartAdapterPower(Chart chart)
        {
            charAdapterPower = chart.Series;
            this.charAdapterPower.Clear();
            if (charAdapterPower.Count == 0)
            {
                charAdapterPower.Add(BuildPowerDataSeries());
            }
        }

        /// <summary>
        /// Sets PointsColm1 from all fans, then copies the model's first column series into the
        /// chart. Clicks on X axis labels select the active fan.
        /// </summary>
        public void BuildChartAdapterRealGeneration(Chart chart)
        {
            chart.Series.Clear();
            chart.AxesX[0].MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(ChartColumn_MouseLeftButtonUp);
            
            List<TrendPoint> listpoints= InitialPointColm1();
            productcontrolmodel.PointsColm1 = listpoints;
            // When the model has no series list, the chart is left with no series at all.
            if(productcontrolmodel.DataSeriesRealColm1 == null) { return; }
            foreach (DataSeries item in productcontrolmodel.DataSeriesRealColm1)
            {
                chart.Series.Add(item);
            }
            // An empty model list still gives the chart one blank column series.
            if (chart.Series.Count == 0)
            {
                chart.Series.Add(BuildDefaultDataSeriesColm1());
            }
        }
        /// <summary>
        /// Matches the clicked axis label text against fan names and makes the first match the
        /// active fan. A click that is not on a TextBlock, or matches no name, changes nothing.
        /// </summary>
        public void ChartColumn_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.TextBlock label = e.Source as System.Windows.Controls.TextBlock;
            if (label == null)
            {
                return;
            }
            string stackedColumnName = label.Text;
            foreach (FanModel fan in TcpProvider.Instance.Fans)
            {
                if (fan.Name == stackedColumnName)
                {
                    SetActiveAdapter(fan);
                    return;
                }
            }
        }

        /// <summary>
        /// Counterpart of BuildChartAdapterRealGeneration for the second column chart, PointsColm2
        /// and DataSeriesRealColm2.
        /// </summary>
        public void BuildChartAdapterGeneratCapacity(Chart chart)
        {
            chart.Series.Clear();
            chart.AxesX[0].MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(ChartColumn_MouseLeftButtonUp);
            List<TrendPoint> listpoints = InitialPointColm2();
            productcontrolmodel.PointsColm2 = listpoints;
            if (productcontrolmodel.DataSeriesRealColm2 == null) { return; }
            foreach (DataSeries item in productcontrolmodel.DataSeriesRealColm2)
            {
                chart.Series.Add(item);
            }
            if (chart.Series.Count == 0)
            {
                chart.Series.Add(BuildDefaultDataSeriesColm2());
            }
        }
        

        /// <summary>
        /// Empty, legend-less column series used when the model supplies none for the first column
        /// chart.
        /// </summary>
        private DataSeries BuildDefaultDataSeriesColm1()
        {
            DataSeries dataSeries = new DataSeries();
            dataSeries.RenderAs = RenderAs.Column;
            dataSeries.DataPoints = new DataPointCollection();
            dataSeries.ShowInLegend = false;
            return dataSeries;
        }

        private DataSeries BuildDefaultDataSeriesColm2()
        {
            DataSeries dataSeries = new DataSeries();
            dataSeries.RenderAs = RenderAs.Column;
            dataSeries.DataPoints = new DataPointCollection();
            dataSeries.ShowInLegend = false;
            return dataSeries;
        }

        /// <summary>
        /// Empty, legend-less line series used as index 0 of both power charts.
        /// </summary>
        private DataSeries BuildPowerDataSeries()
        {
            DataSeries dataSeries = new DataSeries();
            dataSeries.RenderAs = RenderAs.Line;
            dataSeries.DataPoints = new DataPointCollection();
            dataSeries.ShowInLegend = false;
            return dataSeries;
        }

        /// <summary>
        /// Resets both column charts to their default points, then schedules the first full refresh
        /// one second later.
        /// </summary>
        public void OnPlay(object obj)
        {
            productcontrolmodel.BuildDefaultPointsColm1();
            productcontrolmodel.BuildDefaultPointsColm2();
            // A new timer and handler are created on every call; the previous start timer is
            // stopped first.
            ChartTimer?.Stop();
            ChartTimer = new System.Timers.Timer(1 * 1000);
            ChartTimer.Elapsed += new ElapsedEventHandler(ChartTimer_Tick);
            ChartTimer.Start();
        }

        /// <summary>
        /// This is a one-shot delay: the first full refresh runs about a second after OnPlay, then
        /// the periodic timers take over and this timer stops itself once the connection is open
        /// and devices are known.
        /// </summary>
        private void ChartTimer_Tick(object sender, EventArgs e)
        {
            // Taking the timer from sender makes the tick act on the timer that raised it, which
            // is the one OnPlay created last.
            System.Timers.Timer oneShot = (System.Timers.Timer)sender;
            oneShot.Stop();
            bool ready = FirstShow();
            // The periodic timers start even when the first refresh did not happen; their own
            // ticks skip work until the connection is open and devices are known.
            _timer.Start();
            _timerPower.Start();
            // Retries once a second until FirstShow succeeds; after that this timer stays stopped
            // until the next OnPlay.
            if (!ready)
            {
                oneShot.Start();
            }
        }

        /// <summary>
        /// Creates the three stacked series in the order UpdataSeriesPlantGeneratCapacity fills
        /// them: index 0 actual output, 1 remaining up to rating, 2 output above rating.
        /// </summary>
        private void BuildDefaultPointsPlantGeneratCapacity()
        {
            this.charPlantGeneratCapacity.Clear();
            //电场发电功率柱状数据初始化
            for (int i = 0; i < 3; i++)
            {
                DataSeries ds = new DataSeries();
                ds.RenderAs = RenderAs.StackedColumn;
                ds.Bevel = false;
                ds.DataPoints = new DataPointCollection();
                ds.DataPoints.Clear();
                ds.ShowInLegend = true;
                ds.ToolTipText = "#YValue";
                if (i == 0)
                {
                    ds.Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(58, 117, 189));   //#3A75BD 实发
                    ds.LegendText = "实发";
                }
                else if (i == 1)
                {
                    ds.Color = System.Windows.Media.Brushes.PowderBlue; //#B0E0E6 额定
                    ds.LegendText = "额定";
                }
                else
                {
                    ds.Color = System.Windows.Media.Brushes.Blue;  //#0000FF 超发
                    ds.LegendText = "超发";
                }
                this.charPlantGeneratCapacity.Add(ds);
            }
        }

        /// <summary>
        /// 连接打开且已知设备时刷新并启动报警定时器，返回是否已刷新。
        /// </summary>
        private bool FirstShow()
        {
            if (!TcpProvider.Instance.IsOpen)
            {
                return false;
            }
            if (productcontrolmodel.DevCount == 0)
            {
                return false;
            }
            OnStart(null);
            UpdataSeriesPlantGeneratCapacity();
            productcontrolmodel.UpdataSeriesColm1();
            productcontrolmodel.UpdataSeriesColm2();
            UpdataSeriesPlantPower();
            UpdataSeriesAdapterPower();
            UpdataConvStatistic();
            UpdataAdapterStatistic();
            return true;
        }

        /// <summary>
        /// Column charts change only once a minute, under the same two guards as FirstShow.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (!TcpProvider.Instance.IsOpen)
            {
                return;
            }
            if (productcontrolmodel.DevCount == 0)
            {
                return;
            }
            productcontrolmodel.UpdataSeriesColm1();
            productcontrolmodel.UpdataSeriesColm2();
        }

        /// <summary>
        /// Runs every refresh that FirstShow runs except OnStart and the column charts.
        /// </summary>
        private void timerPower_Tick(object sender, EventArgs e)
        {
            if (!TcpProvider.Instance.IsOpen)
            {
                return;
            }
            if (productcontrolmodel.DevCount == 0)
            {
                return;
            }
            UpdataSeriesPlantGeneratCapacity();
            UpdataSeriesPlantPower();
            UpdataSeriesAdapterPower();
            UpdataConvStatistic();
            UpdataAdapterStatistic();
        }

        /// <summary>
        /// Stops the periodic refresh, the alarm timer and the start timer from OnPlay, which
        /// OnPlay creates again.
        /// </summary>
        public void SeriesStop(object state)
        {
            ChartTimer?.Stop();
            _timer.Stop();
            _timerPower.Stop();
            OnStop(null);
        }

        /// <summary>
        /// Backing fields for the plant figures; convco2 and convcoal are rewritten each time their
        /// getters run.
        /// </summary>
        double convenergyprd;
        double convco2;
        double convcoal;
        double dayconvenergyprd;
        
        /// <summary>
        /// Copies the plant's cumulative and daily totals into the bound properties; their setters
        /// notify only when the value differs, and NaN always compares unequal, so a NaN total
        /// notifies on each tick.
        /// </summary>
        private void UpdataConvStatistic()
        {
            double energyprd = double.NaN;
            energyprd = Statistic.CumulativeGeneratCapacity;
            ConvEnergyPrd = energyprd;

            double dayenergyprd = double.NaN;
            dayenergyprd = Statistic.DayCumulativeGeneratCapacity;
            DayConvEnergyPrd = dayenergyprd;
        }

        /// <summary>
        /// Shows the active fan's first adapter point, parsed from its text or else taken from its
        /// UIntValue; when communication is down the value is NaN. Exceptions such as a null
        /// ActiveAdapter or an empty point list are logged and swallowed, so the power timer keeps
        /// running.
        /// </summary>
        private void UpdataAdapterStatistic()
        {
            try
            {
                double adapterenergyprd = double.NaN;
                if (ActiveAdapter.IsComOK)
                {
                    if (!double.TryParse(ActiveAdapter.AdapterPoints[0].PointValue, out adapterenergyprd))
                    {
                        adapterenergyprd = ActiveAdapter.AdapterPoints[0].UIntValue;
                    }
                }
                AdapterEnergyPrd = adapterenergyprd;
                // Writes the field directly, so this line raises no title change notification.
                chartadapterpowertitle = ActiveAdapter.Name + "实时发电功率曲线（KW）";
            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
            }

        }

        /// <summary>
        /// Splits the day's plant output into actual, remaining-to-rating and above-rating segments
        /// of one stacked column. Example: rated power 1500 with 4 fans gives 1500 * 4 * 10 / 1000
        /// = 60; a day total of 45 shows 45, 15 and 0, while 70 shows 60, 0 and 10.
        /// </summary>
        public void UpdataSeriesPlantGeneratCapacity()
        {
            List<DataPointCollection> stdpc = new List<DataPointCollection>();
            for (int i = 0; i < 3; i++)
            {
                DataPointCollection dpc = new DataPointCollection();
                dpc.Clear();
                stdpc.Add(dpc);
            }
            // With the connection closed the method returns before touching the chart, which keeps
            // its previous values.
            if (!TcpProvider.Instance.IsOpen)
            {
                return;
            }
            double dvalue1 = double.NaN;
            double dvalue2 = double.NaN;
            double dvalue3 = double.NaN;
            // The setting is an index into each fan's Points list, the point read as rated power.
            int ChartPlantGeneratCapacityFullPower = Convert.ToInt32(ConfigMgr.GetAppSetting("ChartPlantGeneratCapacityFullPower"));

            int fancount = TcpProvider.Instance.Fans.Count;
            double ratedpower = 0;
            // Rated power comes from the first fan whose communication is OK and is applied to
            // every fan; with none OK it stays 0, so the whole day total shows as above rating.
            foreach (FanModel fan in TcpProvider.Instance.Fans)
            {
                
                if (fan.IsComOK)
                {
                    if (!double.TryParse(fan.Points[ChartPlantGeneratCapacityFullPower].PointValue, out ratedpower))
                    {
                        ratedpower = fan.Points[ChartPlantGeneratCapacityFullPower].UIntValue;
                    }
                    break;
                }
            }
            double dailyfullpower = ratedpower * fancount * 10 / 1000;
            dvalue1 = Statistic.DayCumulativeGeneratCapacity;
            if (dvalue1 <= dailyfullpower)
            {
                dvalue2 = dailyfullpower - dvalue1;
                dvalue3 = 0;
            }
            else
            {
                if (dvalue1 == 0)
                {
                    dvalue2 = 0;
                    dvalue3 = 0;
                }
                else
                {
                    dvalue3 = dvalue1 - dailyfullpower;
                    dvalue1 = dailyfullpower;
                    dvalue2 = 0;
                }
            }

            // Each point is created and added on the dispatcher thread; Invoke blocks this timer
            // thread until that is done.
            dispatcher.Invoke(new Action(() => { stdpc[0].Add(new DataPoint { YValue = dvalue1 }); }));
            dispatcher.Invoke(new Action(() => { stdpc[1].Add(new DataPoint { YValue = dvalue2 }); }));
            dispatcher.Invoke(new Action(() => { stdpc[2].Add(new DataPoint { YValue = dvalue3 }); }));

            // Queued without waiting: the chart's three series are cleared and given copies of the
            // computed points, so charPlantGeneratCapacity must already hold three series.
            dispatcher.BeginInvoke(new Action(() =>
            {
                for (int j = 0; j < 3; j++)
                {
                    charPlantGeneratCapacity[j].DataPoints.Clear();
                    DataPoint _temp1 = null;
                    foreach (DataPoint d1 in stdpc[j])
                    {
                        _temp1 = new DataPoint();
                        _temp1.YValue = d1.YValue;
                        charPlantGeneratCapacity[j].DataPoints.Add(_temp1);
                    }
                }
            }));
        }



        /// <summary>
        /// Redraws the plant power curve from today's reply, one labelled point per value.
        /// </summary>
        public void UpdataSeriesPlantPower()
        {
            if (!TcpProvider.Instance.IsOpen)
            {
                return;
            }

            // Fan id 0 requests the whole plant's curve.
            List<int> res = GetActivePowerCurve(0);
            DataPointCollection dpc = new DataPointCollection();
            dpc.Clear();
            double dvalue = double.NaN;
            // A null reply returns before the chart is touched, so the previous curve stays; an
            // empty list instead clears the chart.
            if (res == null) { return; }


            DateTime now = DateTime.Now;
            DateTime start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            DateTime daystart = start;
            for (int i = 0; i < res.Count; i++)
            {
                // Point i is labelled i times ten minutes after midnight, formatted with a leading
                // space; for example i = 13 gives " 02:10".
                daystart = start + new TimeSpan(span.Ticks * i);  //时间间隔为10mins
                string sb = daystart.ToString(" HH:mm");
                dvalue = res[i];
                // Invoke waits for the lambda, so the shared dvalue still holds this iteration's
                // value when it is read; sb is declared per iteration.
                dispatcher.Invoke(new System.Action(() =>
                {
                    dpc.Add(new DataPoint { AxisXLabel = sb, YValue = dvalue });
                }));
            }
            // Replaces the curve on the UI thread with copies of the collected points.
            dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.charPlantPower[0].DataPoints.Clear();
                DataPoint _temp1 = null;
                foreach (DataPoint d1 in dpc)
                {
                    _temp1 = new DataPoint();
                    _temp1.AxisXLabel = d1.AxisXLabel;
                    _temp1.YValue = d1.YValue;
                    this.charPlantPower[0].DataPoints.Add(_temp1);
                }
            }));
        }


        /// <summary>
        /// Same as UpdataSeriesPlantPower but for the active fan, so the curve belongs to whichever
        /// fan is active when the tick runs.
        /// </summary>
        public void UpdataSeriesAdapterPower()
        {
            if (!TcpProvider.Instance.IsOpen)
            {
                return;
            }

            // ActiveAdapter must not be null here, or the call throws before any request is sent.
            List<int> res = GetActivePowerCurve(ActiveAdapter.Fanid);
            DataPointCollection dpc2 = new DataPointCollection();
            dpc2.Clear();
            double dvalue = double.NaN;
            if (res == null) { return; }

            DateTime now = DateTime.Now;
            DateTime start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            DateTime daystart = start;
            for (int i = 0; i < res.Count; i++)
            {
                daystart = start + new TimeSpan(span.Ticks * i);  //时间间隔为10mins
                string sb = daystart.ToString(" HH:mm");
                dvalue = res[i];
                dispatcher.Invoke(new System.Action(() =>
                {
                    dpc2.Add(new DataPoint { AxisXLabel = sb, YValue = dvalue });
                }));
            }
            dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.charAdapterPower[0].DataPoints.Clear();
                DataPoint _temp1 = null;
                foreach (DataPoint d1 in dpc2)
                {
                    _temp1 = new DataPoint();
                    _temp1.AxisXLabel = d1.AxisXLabel;
                    _temp1.YValue = d1.YValue;
                    this.charAdapterPower[0].DataPoints.Add(_temp1);
                }
            }));
        }

        /// <summary>
        /// 请求当日有功功率曲线(404)，每10分钟一个值
        /// </summary>
        /// <param name="convid">设备号，0为全场</param>
        /// <returns>无应答或通知类型1时为null，图表保留原曲线</returns>
        public List<int> GetActivePowerCurve(short convid)
        {
            List<int> res = new List<int>();
            // The reply is looked up by the serial number returned for this request.
            int reqSerialNum = CldTcpProvider.Instance.SendGetActivePowerCurveMsg(TcpProvider.Instance.WindFieldID, convid);
            bool res1 = CldTcpProvider.Instance.SearchRespInList((UInt32)reqSerialNum);
            if (!res1)
            {
                return null;
            }
            // The serial number returned as int is cast to UInt32 for both the search and this
            // lookup, so the two keys match.
            foreach (IResponse item in CldTcpProvider.Instance.ResponseList[(UInt32)reqSerialNum].ResponseList)
            {
                if (item is ST_HWNTP_NEW_NOTICE_MSG)
                {
                    if ((item as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                    {
                        return null;
                    }
                }
                else
                {
                    if (item is HWNTP_GET_ACTIVEPOWER_CURVE_RESPONSE)
                    {
                        res = (item as HWNTP_GET_ACTIVEPOWER_CURVE_RESPONSE).alDataBuff.ToList();
                    }
                }
            }
            // When responses exist but none is a curve response, this is an empty list rather than
            // null, and callers then clear the chart.
            return res;
        }

        //报警
        /// <summary>
        /// 互斥变量，防止多线程数据访问错乱
        /// </summary>
        private readonly System.Timers.Timer timerAlarms = new System.Timers.Timer(1000);
        /// <summary>
        /// Replaced by OnStart and set to null by OnStop, so readers check for null before using
        /// it.
        /// </summary>
        private ObservableCollection<AlarmModel> dispAdapterAlarms = new ObservableCollection<AlarmModel>();

        /// <summary>
        /// Step between power curve points, multiplied by the point index to build each X label.
        /// </summary>
        TimeSpan span = new TimeSpan(0, 0, 10, 0, 0);

        /// <summary>
        /// The setter notifies so a bound list switches to the new collection object, not just new
        /// items.
        /// </summary>
        public ObservableCollection<AlarmModel> DispAdapterAlarms
        {
            get
            {
                return dispAdapterAlarms;
            }
            set
            {
                dispAdapterAlarms = value;
                this.NotifyPropertyChanged(() => this.DispAdapterAlarms);
            }
        }

        /// <summary>
        /// The getter falls back to fan 1 on first use; when fan 1 is not known, it stays null and
        /// each later read tries again. The title field is set as a side effect without a
        /// notification.
        /// </summary>
        public FanModel ActiveAdapter
        {
            get
            {
                if (activeadapter == null)
                {
                    int fanId = 1;
                    byte fanKey;
                    byte.TryParse(fanId.ToString(), out fanKey);
                    TcpProvider.Instance.Fandic.TryGetValue(fanKey, out var _temp);
                    if (_temp != null)
                    {
                        activeadapter = _temp;
                        chartadapterpowertitle = activeadapter.Name + "实时发电功率曲线（KW）";
                    }
                    else
                    {
                        chartadapterpowertitle = "实时发电功率曲线（KW）";
                    }
                }
                return activeadapter;
            }

            // The value must not be null, since its Name is read. Clearing the displayed alarms
            // under the lock removes the previous fan's alarms before the next alarm tick fills
            // the list for the new fan.
            set
            {
                if (!object.Equals(activeadapter, value))
                {
                    activeadapter = value;
                    chartadapterpowertitle = activeadapter.Name + "实时发电功率曲线（KW）";

                    lock (timerAlarms)
                    {
                        // 将已经得到的告警去除
                        if (this.DispAdapterAlarms != null)
                            this.DispAdapterAlarms.Clear();
                    }

                    this.NotifyPropertyChanged(() => this.ActiveAdapter);
                    this.NotifyPropertyChanged(() => this.ChartAdapterPowerTitle);
                }
            }
        }

        private string chartadapterpowertitle = "实时发电功率曲线（KW）";

        /// <summary>
        /// The setter notifies only when the text differs.
        /// </summary>
        public string ChartAdapterPowerTitle
        {
            get
            {
                return chartadapterpowertitle;
            }
            set
            {
                if (chartadapterpowertitle != value)
                {
                    chartadapterpowertitle = value;
                    this.NotifyPropertyChanged(() => this.ChartAdapterPowerTitle);
                }
            }
        }

        /// <summary>
        /// 更新当前发电机显示
        /// </summary>
        /// <param name="fan">更新后的发电机</param>
        public void SetActiveAdapter(FanModel fan)
        {
            ActiveAdapter = fan;
        }

        /// <summary>
        /// 启动显示
        /// </summary>
        /// <param name="obj">参数</param>
        private void OnStart(object obj)
        {
            lock (timerAlarms)
            {
                DispAdapterAlarms = new ObservableCollection<AlarmModel>();
                UpdateAlarms();
                timerAlarms.Start();
            }
        }

        /// <summary>
        /// 停止显示
        /// </summary>
        /// <param name="obj">参数</param>
        public void OnStop(object obj)
        {
            lock (timerAlarms)
            {
                timerAlarms.Stop();
                DispAdapterAlarms = null;
            }
        }

        /// <summary>
        /// The timer is stopped while alarms are gathered so ticks cannot overlap. The shared lock
        /// keeps OnStop from running in the middle of an update; a tick that was waiting while
        /// OnStop stopped the timer does nothing.
        /// </summary>
        void TimerAlarms_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (timerAlarms)
            {
                if (!timerAlarms.Enabled)
                {
                    return;
                }
                timerAlarms.Stop();
                UpdateAlarms();
                timerAlarms.Start();
            }
        }

        /// <summary>
        /// 更新警告
        /// </summary>
        void UpdateAlarms()
        {
            List<AlarmModel> alrms = new List<AlarmModel>();

            if (ActiveAdapter == null)
            {
                return;
            }
            var device = ActiveAdapter;
            if (!device.IsComOK)
            {
                return;
            }
            if (device.AlarmPoints != null)
            {
                foreach (var item in device.AlarmPoints)
                {
                    ParaPointBase point = item as ParaPointBase;
                    // Points that are not BinPoint are skipped; each detail of a BinPoint becomes
                    // one entry.
                    if (point is BinPoint)
                    {
                        var binPoint = point as BinPoint;
                        foreach (var _item in binPoint.GetDetial())
                        {
                            var detail = _item as AlarmDetail;
                            AlarmModel alarm = new AlarmModel()
                            {
                                FanName = device.Name,
                                AlarmType = "故障",
                                Level = detail.Level,
                                Detail = detail.Desc,
                                SourceID = binPoint.DeviceID,
                                Source = binPoint.DeviceName
                            };
                            alrms.Add(alarm);
                        }
                    }
                }
            }

            var tempalrms = alrms;
            // DisplayLevel groups faults: with levels [3, 1], the level 3 fault gets 0 and the
            // level 1 fault gets 2; with no level 3 fault present, every fault gets 0.
            bool haslevel3 = alrms.Any(item => item.Level == 3);
            foreach (AlarmModel alarm in tempalrms)
            {
                alarm.DisplayLevel = 0;
                if (haslevel3)
                {
                    if (alarm.Level != 3)
                    {
                        alarm.DisplayLevel = 2;
                    }
                }
            }
            alrms = tempalrms.ToList();

            // Warnings are added after DisplayLevel was assigned, so they keep the DisplayLevel
            // AlarmModel starts with, and they carry no SourceID.
            if (device.WarningPoints != null)
            {
                foreach (var item in device.WarningPoints)
                {
                    ParaPointBase point = item as ParaPointBase;
                    if (point is BinPoint)
                    {
                        var binPoint = point as BinPoint;
                        foreach (var _item in binPoint.GetDetial())
                        {
                            var detail = _item as AlarmDetail;
                            AlarmModel alarm = new AlarmModel()
                            {
                                FanName = device.Name,
                                AlarmType = "告警",
                                Level = detail.Level,
                                Detail = detail.Desc,
                                Source = binPoint.DeviceName
                            };
                            alrms.Add(alarm);
                        }
                    }
                }
            }

            // OrderBy and ThenBy in LINQ are stable, so entries with equal DisplayLevel and
            // SourceID keep the order they were collected in.
            var sortalrms = from alrm in alrms orderby alrm.DisplayLevel, alrm.SourceID select alrm;

            // The list is materialized here and passed as an argument, so the UI thread gets a
            // fixed snapshot.
            this.Dispatcher.BeginInvoke(new Action<List<AlarmModel>>((List<AlarmModel> obj) =>
                {
                    UpdateList(obj);
                }), sortalrms.ToList());
        }

        /// <summary>
        /// Clears the displayed list and then copies entries in order, stopping at the first null
        /// entry while keeping those before it.
        /// </summary>
        private void UpdateList(List<AlarmModel> alrms)
        {
            if (DispAdapterAlarms == null)
            {
                return;
            }

            DispAdapterAlarms.Clear();
            if (alrms == null)
            {
                return;
            }

            if (alrms.Count == 0)
            {
                return;
            }

            for (int idx = 0; idx < alrms.Count; idx++)
            {
                if (alrms[idx] == null)
                {
                    return;
                }

                DispAdapterAlarms.Add(alrms[idx]);
            }
        }



        double adapterenergyprd;

        /// <summary>
        /// CO2 and coal figures derive from this value, so they are announced with it.
        /// </summary>
        public double AdapterEnergyPrd
        {
            get
            {
                return adapterenergyprd;
            }
            set
            {
                if (adapterenergyprd != value)
                {
                    adapterenergyprd = value;
                    this.NotifyPropertyChanged(() => this.AdapterEnergyPrd);
                    this.NotifyPropertyChanged(() => this.AdapterCo2);
                    this.NotifyPropertyChanged(() => this.AdapterCoal);
                }
            }
        }

        double adapterco2;
        /// <summary>
        /// Computed on each read from the CO2Coef setting and rounded to two places; for example,
        /// 123.456 with a coefficient of 0.5 gives 61.728, shown as 61.73. A NaN energy value gives
        /// NaN.
        /// </summary>
        public double AdapterCo2
        {
            get
            {
                double adapterco2 = double.NaN;
                adapterco2 = adapterenergyprd * Convert.ToDouble(ConfigMgr.GetAppSetting("CO2Coef"));
                this.adapterco2 = Math.Round(adapterco2, 2);
                return this.adapterco2;
            }
        }

        double adaptercoal;
        /// <summary>
        /// Same as AdapterCo2 but with the CoalCoef setting.
        /// </summary>
        public double AdapterCoal
        {
            get
            {
                double adaptercoal = double.NaN;
                adaptercoal = adapterenergyprd * Convert.ToDouble(ConfigMgr.GetAppSetting("CoalCoef"));
                this.adaptercoal = Math.Round(adaptercoal, 2);
                return this.adaptercoal;
            }
        }

        /// <summary>
        /// Read from configuration on every access, so a changed setting applies on the next read.
        /// </summary>
        public double PlantGeneratCapacityY
        {
            get
            {
                double PlantGeneratCapacityY = double.NaN;
                PlantGeneratCapacityY = Convert.ToDouble(ConfigMgr.GetAppSetting("ChartPlantGeneratCapacityYAxisMax"));
                return PlantGeneratCapacityY;
            }
        }

        public double PlantPowerY
        {
            get
            {
                double PlantPowerY = double.NaN;
                PlantPowerY = Convert.ToDouble(ConfigMgr.GetAppSetting("ChartPlantPowerYAxisMax"));
                return PlantPowerY;
            }
        }

        public double AdapterPowerY
        {
            get
            {
                double AdapterPowerY = double.NaN;
                AdapterPowerY = Convert.ToDouble(ConfigMgr.GetAppSetting("ChartAdapterPowerYAxisMax"));
                return AdapterPowerY;
            }
        }

        /// <summary>
        /// Cumulative plant total; CO2 and coal are announced with it because they derive from it.
        /// </summary>
        public double ConvEnergyPrd
        {
            get
            {
                return convenergyprd;
            }
            set
            {
                if (convenergyprd != value)
                {
                    convenergyprd = value;
                    this.NotifyPropertyChanged(() => this.ConvEnergyPrd);
                    this.NotifyPropertyChanged(() => this.ConvCo2);
                    this.NotifyPropertyChanged(() => this.ConvCoal);
                }
            }
        }

        /// <summary>
        /// Plant counterpart of AdapterCo2, using convenergyprd.
        /// </summary>
        public double ConvCo2
        {
            get
            {
                double convco2 = double.NaN;
                convco2 = convenergyprd * Convert.ToDouble(ConfigMgr.GetAppSetting("CO2Coef"));
                this.convco2 = Math.Round(convco2, 2);
                return this.convco2;
            }
        }

        /// <summary>
        /// Plant counterpart of AdapterCoal, using convenergyprd.
        /// </summary>
        public double ConvCoal
        {
            get
            {
                double convcoal = double.NaN;
                convcoal = convenergyprd * Convert.ToDouble(ConfigMgr.GetAppSetting("CoalCoef"));
                this.convcoal = Math.Round(convcoal, 2);
                return this.convcoal;
            }
        }

        /// <summary>
        /// Daily plant total, set by UpdataConvStatistic every three seconds.
        /// </summary>
        public double DayConvEnergyPrd
        {
            get
            {
                return dayconvenergyprd;
            }
            set
            {
                if (dayconvenergyprd != value)
                {
                    dayconvenergyprd = value;
                    this.NotifyPropertyChanged(() => this.DayConvEnergyPrd);
                }
            }
        }
    }
}
