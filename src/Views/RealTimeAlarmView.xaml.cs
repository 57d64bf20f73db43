/*
 * Code-behind for the real-time alarm view. After loading its XAML, it binds the view to a new
 * AlarmViewModel built on the shared TcpProvider instance.
 */
using System.Windows.Controls;
using System.Windows;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.View.Model;
using System.Windows.Threading;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// RealTimeAlarmView.xaml 的交互逻辑
    /// </summary>
    public partial class RealTimeAlarmView : UserControl
    {
        public RealTimeAlarmView()
        {
            InitializeComponent();
            //赋值数据
            this.DataContext = new AlarmViewModel(TcpProvider.Instance);
        }

    }
}
