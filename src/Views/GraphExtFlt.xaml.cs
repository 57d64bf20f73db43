/*
 * Binds the control to the shared FaultStatisticViewModel instance and has that view model build
 * five charts declared in the XAML, once, at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Visifire.Charts;
using Zaltetec.Monitoring.View.ViewModel;
namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// GraphExtFlt.xaml 的交互逻辑
    /// </summary>
    public partial class GraphExtFlt : UserControl
    {
        public GraphExtFlt()
        {
            InitializeComponent();
            // Every instance of this control shares the same view model object.
            this.DataContext = FaultStatisticViewModel.Instance;
            // This call must come after InitializeComponent and the DataContext assignment,
            // because the chart fields and the view model cast depend on both.
            LoadedChart();
        }
        private void LoadedChart()
        {
            (this.DataContext as FaultStatisticViewModel).BuildChartDevExtFltNum(ChartDevExtFltNum);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevExtFltNum2(ChartDevExtFltNum2);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevExtFltNum3(ChartDevExtFltNum3);
            (this.DataContext as FaultStatisticViewModel).BuildChartDevExtFltNum4(ChartDevExtFltNum4);
            (this.DataContext as FaultStatisticViewModel).BuildChartExtFltNum(ChartExtFltNum);
        }
    }
}
