/*
 * Code-behind for a realtime trend page with two charts, each fed by a point list on the shared
 * TrendView2Model singleton. The add and delete buttons build a new list and assign it to
 * Pointlist1 or Pointlist2 instead of changing the existing list; adding also rebuilds the
 * matching chart. Loading switches the TcpProvider realtime timer to its normal rate and unloading
 * slows it down. The first load also picks default modes and applies the second-chart checkbox.
 * The play button checks channel counts and device connectivity, rebuilds the charts if playback
 * is stopped, then calls OnPlay.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;
using System.Xml.Linq;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Controls;
using System.Windows.Input;
using Visifire.Charts;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// TrendView2.xaml 的交互逻辑
    /// </summary>
    public partial class TrendView2 : UserControl
    {
        /// <summary>
        /// Reads DataContext on every access, so it is null if DataContext is replaced by anything
        /// other than a TrendView2Model.
        /// </summary>
        public TrendView2Model Model
        {
            get { return this.DataContext as TrendView2Model; }
        }


        /// <summary>
        /// Guards the one-time setup in UserControl_Loaded, so loading the control again does not
        /// reset the combo selections or rebuild the charts.
        /// </summary>
        private bool firsttimerun = false;
        public TrendView2()
        {
            InitializeComponent();
            // All instances share the singleton model, so point lists and mode survive when this
            // view is recreated.
            this.DataContext = TrendView2Model.Instance;
            // The delete buttons start disabled; List_SelChanged enables them once items are
            // selected.
            this.dellist1.IsEnabled = false;
            this.dellist2.IsEnabled = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AddTrendPointViewModel viewModel = new AddTrendPointViewModel(TcpProvider.Instance);

            AddTrendPoints window = new AddTrendPoints(viewModel);
            window.Owner = Application.Current.MainWindow;
            // One handler serves both add buttons; the button Name decides which list and chart
            // are updated. A sender with any other name opens nothing.
            if ((sender as Button).Name == "addlist1")
            {
                foreach (TrendPoint seitem in Model.Pointlist1)
                {
                    TrendPoint item = seitem;
                    window.ListPoints.Add(item);
                }
                bool? result = window.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    // The dialog's selection replaces the whole list, so points deselected in the
                    // dialog are dropped. Assigning a new list runs the property setter instead of
                    // changing the old list in place.
                    List<TrendPoint> ls = new List<TrendPoint>();
                    foreach (TrendPoint item in viewModel.SelectPoints)
                    {
                        ls.Add(item);
                    }
                    Model.Pointlist1 = ls;
                    Model.BuildChart(Chart1);
                }
            }
            else if ((sender as Button).Name == "addlist2")
            {
                foreach (TrendPoint seitem in Model.Pointlist2)
                {
                    TrendPoint item = seitem;
                    window.ListPoints.Add(item);
                }
                bool? result = window.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    List<TrendPoint> ls = new List<TrendPoint>();
                    foreach (TrendPoint item in viewModel.SelectPoints)
                    {
                        ls.Add(item);
                    }
                    Model.Pointlist2 = ls;
                    Model.BuildChart2(Chart2);
                }
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Selected items are removed from a copy, and the copy is assigned back. Example:
            // Pointlist1 {A,B,C} with B selected becomes {A,C}. Charts are not rebuilt here; play
            // rebuilds them when the mode is Stop.
            List<TrendPoint> delList = new List<TrendPoint>();
            if ((sender as Button).Name == "dellist1")
            {
                List<TrendPoint> intlist = new List<TrendPoint>();
                foreach (TrendPoint seitem in Model.Pointlist1)
                {
                    TrendPoint item = seitem;
                    intlist.Add(item);
                }
                foreach (object it in list1.SelectedItems)
                {
                    delList.Add(it as TrendPoint);
                }
                foreach (TrendPoint item in delList)
                {
                    intlist.Remove(item);
                }
                Model.Pointlist1 = intlist;
            }
            else if ((sender as Button).Name == "dellist2")
            {
                List<TrendPoint> intlist = new List<TrendPoint>();
                foreach (TrendPoint seitem in Model.Pointlist2)
                {
                    TrendPoint item = seitem;
                    intlist.Add(item);
                }
                foreach (object it in list2.SelectedItems)
                {
                    delList.Add(it as TrendPoint);
                }
                foreach (TrendPoint item in delList)
                {
                    intlist.Remove(item);
                }
                Model.Pointlist2 = intlist;

                // Only the list2 branch disables its delete button once the list is empty.
                if (Model.Pointlist2.Count == 0)
                {
                    this.dellist2.IsEnabled = false;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // IsBusy brackets the setup so the main window shows a busy state while the charts are
            // built.
            MainWindowViewModel.Instance.IsBusy = true;
            // Paired with SlowDownRealTimer in UserControl_Unloaded, so data is polled at the
            // normal rate only while this view is loaded.
            TcpProvider.Instance.NormalRateRealTimer();
            if (!firsttimerun)
            {
                if (DataModeCbx.SelectedItem == null)
                {
                    this.DataModeCbx.SelectedIndex = 0;
                }
                if (RTShowModeCbx.SelectedItem == null)
                {
                    this.RTShowModeCbx.SelectedIndex = 0;
                }
                // Check_Click ignores its arguments and is called with nulls to apply the
                // checkbox's current state to the layout and Chart2.
                this.Check_Click(null, null);
                this.Model.BuildChart(Chart1);
                // Chart 2 is built only when the model says the second trend is enabled.
                if (this.Model.Trend2Enable)
                {
                    this.Model.BuildChart2(Chart2);
                }
                firsttimerun = true;
            }

            MainWindowViewModel.Instance.IsBusy = false;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            TcpProvider.Instance.SlowDownRealTimer();
        }

        private void Check_Click(object sender, RoutedEventArgs e)
        {
            if (this.checkbox.IsChecked.Value)
            {
                // With both rows at one star, the grid is split evenly between the charts. When
                // unchecked, row 1 becomes Auto, so the collapsed Chart2 takes no space and Chart1
                // fills the grid.
                rootgrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                rootgrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                Chart2.Visibility = Visibility.Visible;
                // Forces Chart1's plot area to lay itself out again after the row heights change.
                this.Chart1.PlotArea.UpdateLayout();
                this.Model.BuildChart2(Chart2);
            }
            else
            {
                // Hiding chart 2 also disables its delete button; List_SelChanged only enables it
                // again while the checkbox is checked.
                this.dellist2.IsEnabled = false;
                Chart2.Visibility = Visibility.Collapsed;
                rootgrid.RowDefinitions[1].Height = GridLength.Auto;
                this.Chart1.PlotArea.UpdateLayout();
            }
        }

        private void playbutton_Click(object sender, RoutedEventArgs e)
        {
            // Chart 1 needs between 1 and 12 channels, and chart 2, when shown, between 1 and 10.
            // Example: 13 items in list1 show a warning and return, and playback does not start.
            if (this.list1.Items.Count == 0)
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "请选择趋势图的通道信息。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                return;
            }
            else if (this.list1.Items.Count > 12)
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "通道数不能大于12。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                return;
            }

            // Stops at the first point whose Fan reports IsComOK false and names that device, so
            // several offline devices are reported one at a time.
            foreach (TrendPoint item in Model.Pointlist1)
            {
                TrendPoint Point1 = item;
                if (!Point1.Fan.IsComOK)
                {
                    string showstr = String.Format("趋势图中包含离线设备:{0} 中的通道。", Point1.Fan.Name);
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, showstr, "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                    return;
                }
            }

            // Chart 2's list is only validated when the second chart is shown.
            if (this.checkbox.IsChecked.Value)
            {
                if (this.list2.Items.Count == 0)
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "请选择趋势图2的通道信息。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                    return;
                }
                else if (this.list2.Items.Count > 10)
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "趋势图2的通道数不能大于10。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                    return;
                }

                foreach (TrendPoint pitem in Model.Pointlist2)
                {
                    TrendPoint Point2 = pitem;
                    if (!Point2.Fan.IsComOK)
                    {
                        string showstr = String.Format("趋势图2中包含离线设备:{0} 中的通道。", Point2.Fan.Name);
                        MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, showstr, "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                        return;
                    }
                }
            }

            // Charts are rebuilt only from the Stop mode, so a play press in any other mode keeps
            // the existing series. OnPlay is then called in every mode.
            if (this.Model.Mode == RealtimeTrendMode.Stop)
            {
                this.Model.BuildChart(Chart1);
                if (this.Model.Trend2Enable)
                {
                    this.Model.BuildChart2(Chart2);
                }
            }

            this.Model.OnPlay(null);
        }

        private void List_SelChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListBox) == list1)
            {
                if (this.list1.SelectedItems.Count != 0)
                {
                    this.dellist1.IsEnabled = true;
                }
                else
                {
                    this.dellist1.IsEnabled = false;
                }
            }
            else if ((sender as ListBox) == list2)
            {
                if (this.list2.SelectedItems.Count != 0 && checkbox.IsChecked.Value)
                {
                    this.dellist2.IsEnabled = true;
                }
                else
                {
                    this.dellist2.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Runs after each render and sets every tooltip's font size to 10; Chart2_Rendered does
        /// the same for the second chart.
        /// </summary>
        private void Chart1_Rendered(object sender, EventArgs e)
        {
            Chart cht = sender as Chart;
            foreach (Visifire.Charts.ToolTip item in cht.ToolTips)
            {
                item.FontSize = 10;
            }
        }

        private void Chart2_Rendered(object sender, EventArgs e)
        {
            Chart cht = sender as Chart;
            foreach (Visifire.Charts.ToolTip item in cht.ToolTips)
            {
                item.FontSize = 10;
            }
        }


        /// <summary>
        /// Toggles tooltips on Chart1 only and keeps the menu check mark in step: checked means
        /// tooltips are shown.
        /// </summary>
        private void MenuItem_Hide(object sender, RoutedEventArgs e)
        {
            if (this.Chart1.ToolTipEnabled)
            {
                this.Chart1.ToolTipEnabled = false;
                HideToolTip.IsChecked = false;
            }
            else
            {
                this.Chart1.ToolTipEnabled = true;
                HideToolTip.IsChecked = true;
            }
        }

        private void DefineTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The DefineTime control is passed to the dialog; after OK, its Text is passed to the
            // model's OnDefineTime.
            UserDefineTimeRange userDefineTime = new UserDefineTimeRange(DefineTime);
            userDefineTime.Owner = Application.Current.MainWindow;
            bool? result = userDefineTime.ShowDialog();
            if (result.HasValue && result.Value)
            {
                (this.DataContext as TrendView2Model).OnDefineTime(DefineTime.Text);
            }
        }
    }
}
