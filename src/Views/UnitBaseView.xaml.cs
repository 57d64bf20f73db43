/*
 * Unit base view that loads its XAML and gets its own new UnitBaseViewModel rather than a shared
 * instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for UnitBaseView.xaml
    /// </summary>
    public partial class UnitBaseView : UserControl
    {
        public UnitBaseView()
        {
            this.InitializeComponent();
            this.DataContext = new ViewModel.UnitBaseViewModel();
        }
    }
}
