using System.Windows;
using System.Windows.Controls;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// InverterView.xaml 的交互逻辑
    /// </summary>
    public partial class InverterView : UserControl
    {
        public InverterView()
        {
            InitializeComponent();
            // Bindings resolve against the FanViewModel held by the application object, shared
            // with any other view that uses it.
            DataContext = ((App)Application.Current).FanViewModel;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
