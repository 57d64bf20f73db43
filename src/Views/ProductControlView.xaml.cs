/*
 * Production control view bound to the shared ProductControlViewModel. Outside wind-power mode,
 * each load builds the plant and adapter charts and starts their series, and each unload stops
 * them. From the second load on, loading restores the provider's normal real-time rate, and every
 * unload slows it down.
 */
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;
using Visifire.Charts;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for ProductControlView.xaml
    /// </summary>
    public partial class ProductControlView : UserControl
    {
        public ProductControlViewModel Model { get { return DataContext as ProductControlViewModel; } }

        bool firstload = false;
        public ProductControlView()
        {
            this.InitializeComponent();
            this.DataContext = ProductControlViewModel.Instance;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (TcpProvider.Instance.IsWindPower() == false)
            {
                Model.BuildChartPlantGeneratCapacity(ChartPlantGeneratCapacity);
                Model.BuildChartPlantPower(ChartPlantPower);
                Model.BuildChartAdapterRealGeneration(ChartAdapterRealGeneration);
                Model.BuildChartAdapterGeneratCapacity(ChartAdapterGeneratCapacity);

                Model.OnPlay(null);
            }
            // The first load leaves the provider's rate untouched; later loads undo the slowdown
            // applied by the previous unload.
            if (firstload == false)
            {
                firstload = true;
            }
            else
                TcpProvider.Instance.NormalRateRealTimer();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if(TcpProvider.Instance.IsWindPower() == false)
            {
                Model.SeriesStop(null);
            }
            TcpProvider.Instance.SlowDownRealTimer();
        }
    }
}
