/*
 * Hosts a real-time column trend chart bound to the shared TrendView2Model instance. The add-list
 * button opens the AddTrendPoints dialog preloaded with the model's current points. On
 * confirmation, the selected points replace the model's list and the chart is rebuilt. The play
 * button first checks that between 1 and 12 channels are listed and that every point's device is
 * communicating. It then rebuilds the chart if the model is stopped, and starts playback through
 * the model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.Extensions;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for RTColumnTrendView.xaml
    /// </summary>
    public partial class RTColumnTrendView : UserControl
    {       
        public TrendView2Model Model
        {
            // Null when DataContext is not a TrendView2Model.
            get { return DataContext as TrendView2Model; }
        }


        public RTColumnTrendView()
        {
            InitializeComponent();
            DataContext = TrendView2Model.Instance;
        }

        private void RTColumnaddlist_Click(object sender, RoutedEventArgs e)
        {
            // mvm is kept in a local so its SelectPoints can be read after the dialog closes.
            var mvm = new AddTrendPointViewModel(TcpProvider.Instance);
            var view = new AddTrendPoints(mvm) {Owner = Application.Current.MainWindow};

            // Only the button named RTColumnaddlist triggers the dialog; a click from any other
            // button does nothing.
            if ((sender as Button).Name == "RTColumnaddlist")
            {
                foreach (var trendPoint in Model.RTColumnPointlist)
                {
                    view.ListPoints.Add(trendPoint);
                }
                if (view.ShowDialog() == true)
                {
                    // A new list is built and assigned as a whole rather than editing the existing
                    // one; for example, three points chosen in the dialog become a three-item list
                    // and the chart is rebuilt from them.
                    System.Collections.Generic.List<TrendPoint> list = new System.Collections.Generic.List<TrendPoint>();
                    foreach (var trendPoint in mvm.SelectPoints)
                    {
                        list.Add(trendPoint);
                    }
                    Model.RTColumnPointlist = list;
                    Model.BuildChartRTColumn(RTColumnChart);
                }
            }
        }

        private void rtcplaybutton_Click(object sender, RoutedEventArgs e)
        {
            // The count comes from the items shown in RTColumnlist, not from
            // Model.RTColumnPointlist.
            var count = RTColumnlist.Items.Count;

            string errormsg;
            // With 0 items or 13 items a warning is shown and playback does not start, while 12
            // items pass on to the device check.
            if (count == 0)
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "请选择趋势图的通道信息。", "提示", MessageBoxButton.OK,
                    MessageBoxImage.Warning, false);
                return;
            }
            else if (count > 12)
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "通道数不能大于12。", "提示", MessageBoxButton.OK,
                     MessageBoxImage.Warning, false);
                return;
            }
            // The first point whose device is not communicating stops the check, and the warning
            // names that device.
            foreach (var trendPoint in Model.RTColumnPointlist)
            {
                if (!trendPoint.Fan.IsComOK)
                {
                    errormsg = String.Format("趋势图中包含离线设备:{0} 中的通道。", trendPoint.Fan.Name);
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, errormsg, "提示", MessageBoxButton.OK,
                    MessageBoxImage.Warning, false);
                    return;
                }
            }


            // The chart is rebuilt only from the Stop mode; in any other mode the existing chart
            // is kept before playback is invoked.
            if (Model.Mode == RealtimeTrendMode.Stop)
            {
                Model.BuildChartRTColumn(RTColumnChart);
            }
            Model.OnPlayRTColumn(null);
        }

     }
}
