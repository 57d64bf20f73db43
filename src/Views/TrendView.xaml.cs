/*
 * Lets the user pick one or two devices and one to ten parameters, then draws their trends on one
 * or two Visifire charts, either live or from history. The apply handler checks the selections,
 * stores the chosen parameter indexes, switches the panels between real-time and history controls,
 * lays out the chart rows and binds each trend model to a chart before asking the view model to
 * load data. In real-time mode a slider scrolls through the points on screen, and its handler sets
 * which navigation buttons are enabled. In history mode the day, month and year toggles and the
 * date picker tell the view model which range to load.
 */
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Visifire.Charts;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// TrendView.xaml 的交互逻辑
    /// </summary>
    public partial class TrendView : UserControl
    {
        /// <summary>
        /// Owns all trend state; it is created in the constructor and read by every handler, so no
        /// handler may run before construction.
        /// </summary>
        private TrendViewModel viewmodel = null;

        private DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Holds the last plot-area mouse event, which both mouse-move handlers overwrite.
        /// </summary>
        private PlotAreaMouseEventArgs mouseargs = null;

        /// <summary>
        /// Set true while the pointer is over a plot area and false when it leaves.
        /// </summary>
        private bool bShowIndex = false;
        /// <summary>
        /// Guards the Loaded handler so the saved selection is restored and applied only on the
        /// first load, since WPF can raise Loaded again when the control re-enters the visual tree.
        /// </summary>
        private bool fistruning = false;
        /// <summary>
        /// Date shown when the calendar opened, compared on close to decide whether history must
        /// reload.
        /// </summary>
        private DateTime opendatetime;

        public TrendView()
        {
            this.InitializeComponent();

            // The view model reads from the shared TcpProvider instance, and setting it as
            // DataContext lets the XAML bindings resolve against it.
            this.viewmodel = new TrendViewModel(TcpProvider.Instance);
            this.DataContext = viewmodel;
            _timer.Tick += new EventHandler(timer_Tick);
            _timer.Interval = new TimeSpan(0, 0, 0, 1);
            _timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
        }

        private void Chart1_Rendered(object sender, EventArgs e)
        {
        }

        private void Chart2_Rendered(object sender, EventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Four checks run in order and each returns after its message: zero devices, more than
            // two devices, zero parameters, then more than ten parameters.
            if (this.fanlist.SelectedItems.Count == 0)
            {
                MainWindowViewModel.ShowMessageBox(
                   Application.Current.MainWindow,
                   "请选择至少一台设备!",
                   "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                return;
            }

            if (this.fanlist.SelectedItems.Count > 2)
            {
                MainWindowViewModel.ShowMessageBox(
                   Application.Current.MainWindow,
                   "同时只能选择不超过两台设备!",
                   "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                return;
            }

            if (this.pointlist.SelectedItems.Count == 0)
            {
                MainWindowViewModel.ShowMessageBox(
                   Application.Current.MainWindow,
                   "请选择至少一个参数!",
                   "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                return;
            }

            if (this.pointlist.SelectedItems.Count > 10)
            {
                MainWindowViewModel.ShowMessageBox(
                   Application.Current.MainWindow,
                   "同时只能选择不超过十个参数!",
                   "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                return;
            }

            //停掉定时器
            viewmodel.Stop();

            //清除 
            this.Chart2.Series.Clear();
            this.Chart1.Series.Clear();

            // Maps each selected parameter name to its position in PointNames and skips names that
            // are not found; selecting the names at indexes 0 and 3 stores the list [0,3] and
            // saves the setting "0,3," with a trailing comma.
            List<int> list = new List<int>();
            StringBuilder builder = new StringBuilder();
            foreach (var item in this.pointlist.SelectedItems)
            {
                string point = item as String;
                int nIndex = viewmodel.PointNames.IndexOf(point);
                if (nIndex >= 0)
                {
                    list.Add(nIndex);
                    builder.AppendFormat("{0},", nIndex);
                }
            }
            viewmodel.SelectedPoints = list;
            ConfigMgr.SetAppSetting("TrendPoints", builder.ToString());
            bool bRealTime = false;
            // Real-time mode shows the scroll buttons with all four disabled until the slider
            // moves, while history mode forces Day mode, shows the day/month/year toggles and
            // enables only prev and next.
            if (viewmodel.SelectedMode == "实时模式")
            {
                bRealTime = true;
                this.buttons.Visibility = Visibility.Visible;
                this.histmodes.Visibility = Visibility.Collapsed;
                this.prevbutton.IsEnabled = false;
                this.leftbutton.IsEnabled = false;
                this.rightbutton.IsEnabled = false;
                this.nextbutton.IsEnabled = false;
            }
            else
            {
                viewmodel.HistMode = HistMode.Day;
                this.buttons.Visibility = Visibility.Collapsed;
                this.histmodes.Visibility = Visibility.Visible;
                this.prevbutton.IsEnabled = true;
                this.nextbutton.IsEnabled = true;
            }

            // With one device Chart1 is hidden and row 0 sizes to its content; with two, both rows
            // share the height equally and Chart1 is shown.
            if (this.fanlist.SelectedItems.Count == 1)
            {
                this.Chart1.Visibility = System.Windows.Visibility.Collapsed;
                this.rootgrid.RowDefinitions[0].Height = GridLength.Auto;
                this.Chart2.PlotArea.UpdateLayout();
            }
            else
            {
                this.rootgrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                this.rootgrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                this.Chart1.Visibility = System.Windows.Visibility.Visible;
                this.Chart2.PlotArea.UpdateLayout();
            }

            //重新初始化趋势序列

            viewmodel.IsRealTime = bRealTime;
            // The selection is reversed before storing, and TrendModels[0] goes to Chart2, so the
            // chart that is always shown gets the first trend model and Chart1 is bound only when
            // a second model exists.
            viewmodel.SelectedFans = this.fanlist.SelectedItems.OfType<FanModel>().Reverse().ToList();

            viewmodel.TrendModels[0].BindChart(Chart2, bRealTime);
            if (viewmodel.TrendModels.Count > 1)
            {
                viewmodel.TrendModels[1].BindChart(Chart1, bRealTime);
            }
            //更新数据
            viewmodel.OnApply(null);
            // History mode starts on Day, so the day toggle is checked to match the HistMode set
            // above.
            if (bRealTime == false)
                daybutton.IsChecked = true;

            // Hidden until the device selection changes again.
            this.applybutton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Mirrors the pointer's X/Y on Chart1 as an indicator; the handler below does the same the
        /// other way round, onto Chart2.
        /// </summary>
        private void PlotArea2_MouseMove(object sender, PlotAreaMouseEventArgs e)
        {
            Chart1.ShowIndicator(e.XValue, e.YValue);
            mouseargs = e;
            bShowIndex = true;
        }

        private void PlotArea2_MouseLeave(object sender, MouseEventArgs e)
        {
            Chart1.HideIndicator();
            bShowIndex = false;
        }

        private void PlotArea_MouseMove(object sender, PlotAreaMouseEventArgs e)
        {
            Chart2.ShowIndicator(e.XValue, e.YValue);
            mouseargs = e;
            bShowIndex = true;
        }

        private void PlotArea_MouseLeave(object sender, MouseEventArgs e)
        {
            Chart2.HideIndicator();
            bShowIndex = false;
        }

        /// <summary>
        /// With Maxpointperscreen 100 and SelectionEnd 500: a value of 150 enables left, 200 also
        /// enables prev, and 450 is clamped to 400, which turns on Tracelatest and disables next
        /// and right. Once enabled, left and prev are disabled again only when the value reaches 0.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.slider.Value > viewmodel.Maxpointperscreen)
            {
                this.leftbutton.IsEnabled = true;
            }

            if (this.slider.Value >= viewmodel.Maxpointperscreen * 2)
            {
                this.prevbutton.IsEnabled = true;
            }

            if (this.slider.Value <= 0)
            {
                this.leftbutton.IsEnabled = false;
                this.prevbutton.IsEnabled = false;
            }

            if (this.slider.Value >= (this.slider.SelectionEnd - viewmodel.Maxpointperscreen))
            {
                // Setting Value inside the handler raises ValueChanged again, but the clamped
                // value lands in this same branch and does not change, so the re-entry stops
                // there.
                this.slider.Value = (this.slider.SelectionEnd - viewmodel.Maxpointperscreen);
                viewmodel.Tracelatest = true;
                this.nextbutton.IsEnabled = false;
                this.rightbutton.IsEnabled = false;
            }
            else
            {
                viewmodel.Tracelatest = false;
                // Moves within the same whole number do not reload from the database.
                if ((int)e.NewValue == (int)e.OldValue)
                    return;
                this.nextbutton.IsEnabled = true;
                this.rightbutton.IsEnabled = true;
                viewmodel.DisplayFromDB(e.NewValue);
            }
        }

        /// <summary>
        /// Real-time mode scrolls the slider by one screen of points, which passes through the
        /// slider handler's clamping; history mode lets the view model step the date range.
        /// </summary>
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (viewmodel.IsRealTime)
            {
                this.slider.Value += viewmodel.Maxpointperscreen ;
            }
            else
            {
                viewmodel.OnNext(null);
            }
            
        }

        private void Prev_Click(object sender, RoutedEventArgs e)
        {
            if (viewmodel.IsRealTime)
            {
                this.slider.Value -= viewmodel.Maxpointperscreen ;
            }
            else
            {
                viewmodel.OnPrev(null);
            }
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!fistruning)
            {
                // Restores the stored parameter indexes as list selections (negative entries are
                // skipped), then runs the apply logic with null event args, which Button_Click
                // does not read.
                foreach (var item in viewmodel.SelectedPoints)
                {
                    if (item >= 0)
                    {
                        this.pointlist.SelectedItems.Add(pointlist.Items[item]);
                    }
                }

                this.Button_Click(this, null);
                fistruning = true;
            }
        }

        /// <summary>
        /// The three toggles act as an exclusive group, and HistMode is set before reloading
        /// because the date picker's close handler also reads it.
        /// </summary>
        private void Month_Click(object sender, RoutedEventArgs e)
        {
            this.monthbutton.IsChecked = true;
            this.yearbutton.IsChecked = false;
            this.daybutton.IsChecked = false;
            viewmodel.HistMode = HistMode.Month;
            viewmodel.OnMonth(null);
        }

        private void Year_Click(object sender, RoutedEventArgs e)
        {
            this.yearbutton.IsChecked = true;
            this.daybutton.IsChecked = false;
            this.monthbutton.IsChecked = false;
            viewmodel.HistMode = HistMode.Year;
            viewmodel.OnYear(null);
        }

        private void Day_Click(object sender, RoutedEventArgs e)
        {
            this.daybutton.IsChecked = true;
            this.yearbutton.IsChecked = false;
            this.monthbutton.IsChecked = false;
            viewmodel.HistMode = HistMode.Day;
            viewmodel.OnDay(null);
        }

        /// <summary>
        /// Any change in device selection shows the apply button again, since the charts still show
        /// the earlier selection.
        /// </summary>
        private void fanlist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.applybutton.Visibility = Visibility.Visible;
        }

        private void datepicker_CalendarOpened(object sender, RoutedEventArgs e)
        {
            opendatetime = this.datepicker.SelectedDate.Value;
        }

        /// <summary>
        /// Reloads only in history mode and only when the date changed while the calendar was open;
        /// Day mode reloads on any change.
        /// </summary>
        private void datepicker_CalendarClosed(object sender, RoutedEventArgs e)
        {
            if (opendatetime != this.datepicker.SelectedDate.Value && viewmodel.IsRealTime == false)
            {
                switch (viewmodel.HistMode)
                {
                    case HistMode.Day:
                        {
                            viewmodel.OnDay(null);
                            break;
                        }
                    case HistMode.Month:
                        {
                            // Month view reloads only when the month or year differs; year view
                            // only when the year differs.
                            if (opendatetime.Month != this.datepicker.SelectedDate.Value.Month
                                || opendatetime.Year != this.datepicker.SelectedDate.Value.Year)
                            {
                                viewmodel.OnMonth(null);
                            }
                            break;
                        }
                    case HistMode.Year:
                        {
                            if (opendatetime.Year != this.datepicker.SelectedDate.Value.Year)
                            {
                                viewmodel.OnYear(null);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shifts by 10 slider units; the slider handler clamps the value and sets the button
        /// states.
        /// </summary>
        private void Leftbutton_Click(object sender, RoutedEventArgs e)
        {
            this.slider.Value -= 10;
        }

        private void Rightbutton_Click(object sender, RoutedEventArgs e)
        {
            this.slider.Value += 10;
        }		
    }
}
