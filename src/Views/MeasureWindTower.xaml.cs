/*
 * View that only loads its XAML; this code sets no DataContext of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for MeasureWindTower.xaml
    /// </summary>
    public partial class MeasureWindTower : UserControl
    {
        public MeasureWindTower()
        {
            this.InitializeComponent();
        }
    }
}
