/*
 * Displays the internal-fault statistics charts. The control binds to the shared
 * FaultStatisticViewModel singleton, then passes each named chart to the view model method that
 * fills it.
 */
namespace Zaltetec.Monitoring.View.Views
{
    using System.Windows.Controls;
    using Zaltetec.Monitoring.View.ViewModel;
    using Visifire.Charts;

    public partial class GraphIntFlt : UserControl
    {
        public GraphIntFlt()
        {
            this.InitializeComponent();
            // Every instance of this view shares the same singleton view model, so all of them
            // show the same statistics.
            this.DataContext = FaultStatisticViewModel.Instance;
            // Must run after InitializeComponent, because the named chart fields are created
            // there.
            LoadedChart();
        }

        /// <summary>
        /// Each Build call receives the chart control to fill. The calls are grouped into
        /// per-device counts, first/second/third per-device breakdowns, then overall counts and
        /// their first/second/third breakdowns.
        /// </summary>
        private void LoadedChart()
        {
            (this.DataContext as FaultStatisticViewModel).BuildChartDevIntFltNum(ChartDevIntFltNum);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevIntFltNum2(ChartDevIntFltNum2);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevIntFltNum3(ChartDevIntFltNum3);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevIntFltNum4(ChartDevIntFltNum4);

            (this.DataContext as FaultStatisticViewModel).BuildChartFstDevIntFlt(ChartFstDevIntFlt);
            (this.DataContext as FaultStatisticViewModel).BuildChartSndDevIntFlt(ChartSndDevIntFlt);
            (this.DataContext as FaultStatisticViewModel).BuildChartThdDevIntFlt(ChartThdDevIntFlt);

            (this.DataContext as FaultStatisticViewModel).BuildChartIntFltNum(ChartIntFltNum);
            (this.DataContext as FaultStatisticViewModel).BuildChartFstIntFlt(ChartFstIntFlt);
            (this.DataContext as FaultStatisticViewModel).BuildChartSndIntFlt(ChartSndIntFlt);
            (this.DataContext as FaultStatisticViewModel).BuildChartThdIntFlt(ChartThdIntFlt);

        }
    }
}
