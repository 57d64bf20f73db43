/*
 * An adapter panel whose DataContext is the shared ProductControlViewModel singleton, so every
 * instance sees the same data. On load it asks the view model to build the power chart into
 * ChartAdapterPower. Its button stops a running external helper program and starts it again for
 * the active adapter.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Visifire.Charts;
using Zaltetec.Monitoring.View.ViewModel;
using System.Diagnostics;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// AdapterViewTable.xaml 的交互逻辑
    /// </summary>
    public partial class AdapterViewTable : UserControl
    {
        public ProductControlViewModel Model
        {
            get { return DataContext as ProductControlViewModel; }
        }

        public AdapterViewTable()
        {
            InitializeComponent();

            this.DataContext = ProductControlViewModel.Instance;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only the first process whose name contains the text is killed; the loop then stops.
            Process[] ps = Process.GetProcesses();
            foreach (Process p in ps)
            {
                if (p.ProcessName.Contains("hopeInsight"))
                {
                    p.Kill();
                    break;
                }
            }
            // The helper is looked for in a subfolder of the application's startup folder.
            string filename = String.Format("{0}\\hopeInsight\\hopeInsight.exe", System.Windows.Forms.Application.StartupPath);
            ProcessStartInfo Info = new ProcessStartInfo(filename);
            StringBuilder sb = new StringBuilder();
            FanModel fm = (this.DataContext as ProductControlViewModel).ActiveAdapter;

            // One comma-separated argument string in this order: fan type, protocol version, wind
            // field ID, fan id, fan name and user role.
            sb.AppendFormat("{0},{1},{2},{3},{4},{5}", fm.FanType, fm.ProtocolVer, 
                TcpProvider.Instance.WindFieldID, fm.Fanid, fm.Name, CldTcpProvider.Instance.UserRole);
            Info.Arguments = sb.ToString();
            try
            {
                Process.Start(Info);
            }
            catch (Exception ex)
            {
                // Start failures are logged rather than rethrown: the message at fatal level and
                // the stack trace at debug level.
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
            }
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Model.BuildChartAdapterPower(ChartAdapterPower);
        }
    }
}
