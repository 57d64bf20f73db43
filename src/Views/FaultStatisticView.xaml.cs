/*
 * Code-behind for the fault statistics screen, whose data context is the shared
 * FaultStatisticViewModel singleton. When the view model reports a new Fans list, the grid's
 * columns are rebuilt on the UI thread. On the first Loaded event the device and year lists are
 * filled, the period combos are set to today, and an initial query runs. Selection handlers then
 * switch between the table and three fault charts, enable the load button only in table mode, and
 * pass the chosen device to the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for FaultStatisticView.xaml
    /// </summary>
    public partial class FaultStatisticView : UserControl
    {
        /// <summary>
        /// Set after the first Loaded run; Loaded can fire again when the control is reattached,
        /// and this keeps the lists, selections and initial query from being redone.
        /// </summary>
        bool firsttimerun = false;
        public FaultStatisticView()
        {
            InitializeComponent();
            this.DataContext = FaultStatisticViewModel.Instance;
            FaultStatisticViewModel.Instance.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// 设备列变化时(通知可能来自后台线程)在界面线程重建表格的列：故障名称、每台设备的故障次数、总计
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Fans")
            {
                return;
            }
            // BeginInvoke queues the rebuild without blocking the notifying thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                FtStatstcGrid.Columns.Clear();
                FtStatstcGrid.Columns.Add(new DataGridTextColumn { Header = "故障名称", Binding = new Binding("FaultName") });
                foreach (FanModel fan in (this.DataContext as FaultStatisticViewModel).Fans)
                {
                    // Each fan column binds to the row's FaultNum indexed by fan id, so a fan with
                    // Fanid 3 shows FaultNum[3]; columns follow the order of Fans.
                    FtStatstcGrid.Columns.Add(new DataGridTextColumn { Header = fan.Name, Binding = new Binding(string.Format("FaultNum[{0}]", fan.Fanid)) });
                }
                FtStatstcGrid.Columns.Add(new DataGridTextColumn { Header = "总计", Binding = new Binding("Sum") });
            }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!firsttimerun)
            {
                // Today's period values, matched later against combo item text: on 20 August they
                // are the year, "下" for the half year, quarter 3, month 8 and "下" for the half
                // month.
                int current_year = DateTime.Now.Year;
                string current_halfyear = (DateTime.Now.Month > 6 ? "下" : "上");
                int current_quarter = Month2Quarter(DateTime.Now.Month);
                int current_month = DateTime.Now.Month;
                string current_halfmonth = (DateTime.Now.Day > 15 ? "下" : "上");

                DevCbx.Items.Clear();
                // The device list is built from a copy of the provider's fans, with "全部" first as
                // the all-devices entry.
                var fans = new ObservableCollection<FanModel>(TcpProvider.Instance.Fans);
                ComboBoxItem item0 = new ComboBoxItem();
                item0.Content = "全部";
                DevCbx.Items.Add(item0);
                foreach (FanModel fan in fans)
                {
                    var item = new ComboBoxItem();
                    item.Content = fan.Name;
                    DevCbx.Items.Add(item);
                }

                YearCbx.Items.Clear();
                // Offers the 24 years 2014 to 2037; a current year outside that range finds no
                // match and falls back to the first item below.
                for (int index = 2014; index <= 2037; index++)
                {
                    var item = new ComboBoxItem();
                    item.Content = index.ToString();
                    YearCbx.Items.Add(item);
                }

                // Selection works by comparing each item's content text, so the items must be
                // ComboBoxItems.
                foreach (object o in YearCbx.Items)
                {
                    if ((o as ComboBoxItem).Content.ToString() == current_year.ToString())
                    {
                        YearCbx.SelectedItem = o;
                        break;
                    }
                }

                foreach (object o in HalfYearCbx.Items)
                {
                    if ((o as ComboBoxItem).Content.ToString() == current_halfyear)
                    {
                        HalfYearCbx.SelectedItem = o;
                        break;
                    }
                }

                foreach (object o in QuarterCbx.Items)
                {
                    if ((o as ComboBoxItem).Content.ToString() == current_quarter.ToString())
                    {
                        QuarterCbx.SelectedItem = o;
                        break;
                    }
                }

                foreach (object o in MonthCbx.Items)
                {
                    if ((o as ComboBoxItem).Content.ToString() == current_month.ToString())
                    {
                        MonthCbx.SelectedItem = o;
                        break;
                    }
                }

                foreach (object o in HalfMonthCbx.Items)
                {
                    if ((o as ComboBoxItem).Content.ToString() == current_halfmonth)
                    {
                        HalfMonthCbx.SelectedItem = o;
                        break;
                    }
                }

                // Any combo still without a selection defaults to its first item, so every filter
                // has a value before the initial query runs.
                if (YearCbx.SelectedItem == null)
                {
                    YearCbx.SelectedIndex = 0;
                }
                if (HalfYearCbx.SelectedItem == null)
                {
                    HalfYearCbx.SelectedIndex = 0;
                }
                if (QuarterCbx.SelectedItem == null)
                {
                    QuarterCbx.SelectedIndex = 0;
                }
                if (MonthCbx.SelectedItem == null)
                {
                    MonthCbx.SelectedIndex = 0;
                }
                if (HalfMonthCbx.SelectedItem == null)
                {
                    HalfMonthCbx.SelectedIndex = 0;
                }

                if (DisplayModeCbx.SelectedItem == null)
                {
                    DisplayModeCbx.SelectedIndex = 0;
                }
                if (DisplayDataCbx.SelectedItem == null)
                {
                    DisplayDataCbx.SelectedIndex = 0;
                }
                if (DevCbx.SelectedItem == null)
                {
                    DevCbx.SelectedIndex = 0;
                }
                (this.DataContext as FaultStatisticViewModel).OnQuery(null);

                firsttimerun = true;
            }
        }
  
        /// <summary>
        /// Maps months 1 to 12 to quarters 1 to 4, e.g. 8 gives 3; any other number returns -1.
        /// </summary>
        private int Month2Quarter(int month)
        {
            switch (month)
            {
                case 1:
                case 2:
                case 3:
                    {
                        return 1;
                    }
                case 4:
                case 5:
                case 6:
                    {
                        return 2;
                    }
                case 7:
                case 8:
                case 9:
                    {
                        return 3;
                    }
                case 10:
                case 11:
                case 12:
                    {
                        return 4;
                    }
                default:
                    break;
            }
            return -1;
        }

        /// <summary>
        /// Reads the mode text from the view model's DisplayModeItem: "图形" (chart) disables the
        /// load button, "表格" (table) enables it, other text leaves it as is; then reuses the
        /// display-data handler to refresh which panel is visible.
        /// </summary>
        private void DisplayModeCbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((this.DataContext as FaultStatisticViewModel).DisplayModeItem.Content.ToString() == "图形")
            {
                (this.DataContext as FaultStatisticViewModel).IsLoadBtnEnable = false;
            }
            if ((this.DataContext as FaultStatisticViewModel).DisplayModeItem.Content.ToString() == "表格")
            {
                (this.DataContext as FaultStatisticViewModel).IsLoadBtnEnable = true;
            }
            DisplayDataCbx_SelectionChanged(sender, e);
        }

        /// <summary>
        /// 表格方式只显示表格，图形方式按显示数据显示全部、内部或外部故障的图形
        /// </summary>
        private void DisplayDataCbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items are compared by reference to the named combo items GraphMode, AllFlt, IntFlt
            // and ExtFlt; in table mode all three charts collapse, and in chart mode at most one
            // shows, chosen by DisplayDataCbx.
            bool graph = DisplayModeCbx.SelectedItem == GraphMode;
            Table.Visibility = graph ? Visibility.Collapsed : Visibility.Visible;
            GraphAll.Visibility = graph && DisplayDataCbx.SelectedItem == AllFlt ? Visibility.Visible : Visibility.Collapsed;
            GraphInt.Visibility = graph && DisplayDataCbx.SelectedItem == IntFlt ? Visibility.Visible : Visibility.Collapsed;
            GraphExt.Visibility = graph && DisplayDataCbx.SelectedItem == ExtFlt ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Passes the chosen device to the view model: "全部" clears SelectFan and sets the
        /// all-devices flags; any other name is looked up among a copy of the provider's fans.
        /// </summary>
        private void DevCbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string devname = (this.DataContext as FaultStatisticViewModel).DevItem.Content.ToString();
            if (devname == "全部")
            {
                (this.DataContext as FaultStatisticViewModel).SelectFan = null;
                (this.DataContext as FaultStatisticViewModel).IsAllDev = true;
                (this.DataContext as FaultStatisticViewModel).IsOneDev = false;
            }
            else
            {
                // The one-device chart is redrawn after the search even when no name matches, in
                // which case SelectFan and the flags keep their earlier values.
                var fans = new ObservableCollection<FanModel>(TcpProvider.Instance.Fans);
                foreach (FanModel fan in fans)
                {
                    // The first fan with a matching name wins, and the one-device chart title is
                    // that name followed by the fixed suffix.
                    if (fan.Name == devname)
                    {
                        (this.DataContext as FaultStatisticViewModel).SelectFan = fan;
                        (this.DataContext as FaultStatisticViewModel).IsAllDev = false;
                        (this.DataContext as FaultStatisticViewModel).IsOneDev = true;
                        (this.DataContext as FaultStatisticViewModel).ChartOneDevFltNumTitle = (this.DataContext as FaultStatisticViewModel).SelectFan.Name + "设备故障数统计";
                        break;
                    }
                }
                (this.DataContext as FaultStatisticViewModel).DrawChartOneDevFltNum();

            }
        }
    }
}
