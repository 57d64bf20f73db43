/*
 * Code-behind for the wave file query page. It builds its FileListViewModel on the TcpProvider
 * singleton and runs the first query on load, guarded by a flag kept on that singleton. It also
 * opens a modal time-range dialog and passes whether that dialog was cancelled to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// 录波文件查询页
    /// </summary>
    public partial class FileListView : UserControl
    {
        public FileListView()
        {
            this.InitializeComponent();
            this.DataContext = new FileListViewModel(TcpProvider.Instance);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 与事件记录页相同：每个进程只在第一次显示时查询一次
            if (!TcpProvider.Instance.bFileViewLoad)
            {
                (this.DataContext as FileListViewModel).QueryFirstTime();
                // The flag is set only after QueryFirstTime returns, so if the query throws, the
                // next load tries again.
                TcpProvider.Instance.bFileViewLoad = true;
            }
        }

        /// <summary>
        /// 自定义时间段：取消时让随后执行的UserDefineCmd忽略文本
        /// </summary>
        private void UserDefine_QueryTime(object sender, RoutedEventArgs e)
        {
            // The dialog gets this page's UserDefineTime element and the main window as its owner.
            // ShowDialog returns null or false when the dialog is not confirmed, and both count as
            // cancelled here.
            var timerange = new UserDefineTimeRange(UserDefineTime) { Owner = App.Current.MainWindow };
            (this.DataContext as FileListViewModel).CancelUserDefine = timerange.ShowDialog() != true;
        }
    }
}
