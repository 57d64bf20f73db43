/*
 * Yaw view whose constructor gives each instance its own new YawViewModel as data context.
 */
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// YawView.xaml 的交互逻辑
    /// </summary>
    public partial class YawView : UserControl
    {
        public YawView()
        {
            this.InitializeComponent();
            this.DataContext = new YawViewModel();
        }
    }
}
