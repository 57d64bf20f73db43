/*
 * Fault statistics view bound to the shared FaultStatisticViewModel. During construction, right
 * after InitializeComponent creates the named charts, it hands each chart to the matching Build
 * method so the view model fills it.
 */
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;
using Visifire.Charts;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for GraphAllFlt.xaml
    /// </summary>
    public partial class GraphAllFlt : UserControl
    {
        public GraphAllFlt()
        {
            this.InitializeComponent();
            this.DataContext = FaultStatisticViewModel.Instance;
            LoadedChart();
        }

        /// <summary>
        /// Called once per instance from the constructor, so the charts are built when the control
        /// is created, not on each load.
        /// </summary>
        private void LoadedChart()
        {
            (this.DataContext as FaultStatisticViewModel).BuildChartExtPercent(this.ChartExtPercent);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevFltNum(ChartDevFltNum);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevFltNum2(ChartDevFltNum2);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevFltNum3(ChartDevFltNum3);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevFltNum4(ChartDevFltNum4);

            (this.DataContext as FaultStatisticViewModel).BuildChartDevFltNumFst(ChartDevFltNumFst);
            (this.DataContext as FaultStatisticViewModel).BuildChartFltsNum(ChartFltsNum);
            (this.DataContext as FaultStatisticViewModel).BuildChartFltsNumFst(ChartFltsNumFst);
            (this.DataContext as FaultStatisticViewModel).BuildChartOneDevFltNum(ChartOneDevFltNum);
        }

    }
}
