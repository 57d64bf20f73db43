/*
 * History trend view over the shared TrendView2Model. The constructor builds the history chart
 * into rootgrid, Loaded restarts the chart timer on every load after the first, and Unloaded
 * clears the chart. The add-point button opens a dialog seeded with the current history points
 * and, when it is confirmed, replaces the list with the dialog's selection.
 */
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;
using System.Collections.Generic;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Provider;


namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for HistoryTrendView.xaml
    /// </summary>
    public partial class HistoryTrendView : UserControl
    {
        public TrendView2Model Model { get { return DataContext as TrendView2Model; } }

        bool firsttimerun = false;
        public HistoryTrendView()
        {
            this.InitializeComponent();
            this.DataContext = TrendView2Model.Instance;

            (this.DataContext as TrendView2Model).BuildChartHistory(this.rootgrid);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // The first Loaded is skipped; each later load follows an Unloaded that cleared the
            // chart, so it restarts the timer.
            if (firsttimerun)
                (this.DataContext as TrendView2Model).StartHistoryChartTimer();
            else
            {
                firsttimerun = true;
            }
            
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as TrendView2Model).ClearHistoryChart();
        }

        void Historyaddlist_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AddTrendPointViewModel viewmodel = new AddTrendPointViewModel(Zaltetec.Monitoring.View.Provider.TcpProvider.Instance);
            AddTrendPoints addtrendpointview = new AddTrendPoints(viewmodel);
            addtrendpointview.Owner = App.Current.MainWindow;

            if ((sender as Button).Name == "Historyaddlist")
            {
                foreach (TrendPoint tp in Model.HistoryPointlist)
                {
                    addtrendpointview.ListPoints.Add(tp);
                }
                if (addtrendpointview.ShowDialog() == true)
                {
                    List<TrendPoint> newlist = new List<TrendPoint>();
                    foreach (TrendPoint p in viewmodel.SelectPoints)
                    {
                        newlist.Add(p);
                    }
                    // A new list is assigned rather than edited in place, so the model's setter
                    // runs and the dialog's collection is not shared with the model.
                    Model.HistoryPointlist = newlist;
                }
            }
        }

    }
}
