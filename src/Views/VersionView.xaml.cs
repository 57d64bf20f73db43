/*
 * About dialog that fills three text blocks once, at construction, so later changes to the server
 * version or licence state are not shown. Its button closes it with a false result.
 */
using System.Reflection;
using System.Windows;
using Zaltetec.Monitoring.Controls.Dazzle;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// VersionView.xaml 的交互逻辑：关于对话框，显示程序和服务器的版本及授权状态
    /// </summary>
    public partial class VersionView : DazzleWindow
    {
        public VersionView()
        {
            InitializeComponent();
            // GetExecutingAssembly is the assembly that contains this window, so the number shown
            // is that assembly's version.
            tbkProgramVer.Text = "程序版本：" + Assembly.GetExecutingAssembly().GetName().Version;
            tbkServerVer.Text = "服务器版本：" + TcpProvider.Instance.ServerVersion;
            tbkLicence.Text = "授权状态：" + MainWindowViewModel.Instance.CopyRightInfo.Content;
        }

        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
