/*
 * Code-behind for a user control that, once its XAML is loaded, binds itself to a new
 * BladeControllerViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.Utility;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// BladeControllerView.xaml 的交互逻辑
    /// </summary>
    public partial class BladeControllerView : UserControl 
    {
        public BladeControllerView()
        {
            InitializeComponent();
            // Each instance gets its own view model.
            this.DataContext = new BladeControllerViewModel();
        }
    }
}
