/*
 * Creates the gear view and gives each instance a new GearViewModel of its own as its data
 * context.
 */
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;
namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for GearView.xaml
    /// </summary>
    public partial class GearView : UserControl
    {
        public GearView()
        {
            InitializeComponent();
            this.DataContext = new GearViewModel();
        }
    }
}
