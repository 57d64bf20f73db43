/*
 * Diagnosis-detail dialog bound to the shared DiagnosisDetailsWindowViewModel singleton. From it
 * the user can close the dialog, open an external log viewer for the diagnosed fan, open an event
 * log dialog, and rate the diagnosis as accurate or not. Clicking an accuracy radio button stores
 * its Tag in lastTag, and CommitBtn_Click reads lastTag later to set IsResultRight and CommitLack.
 * Ticking the processed box turns Feedback on, while cancelling clears the controls and reloads
 * the handled state from the diagnosis file. Because Instance is shared, every value written here
 * is also seen by the event log window.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.View.Model;
using System.Threading;
using Zaltetec.Monitoring.View.Views;
using System.Windows.Threading;
using WPF.DazzleUI2.Util;
using System.Windows.Interop;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for DiagnosisDetailsWindow.xaml
    /// </summary>
    public partial class DiagnosisDetailsWindow : Window
    {

        /// <summary>
        /// Tag of the last clicked accuracy button: "-1" means none has been chosen yet, "0" means
        /// inaccurate, and any other value counts as accurate.
        /// </summary>
        string lastTag = "-1";
        public DiagnosisDetailsWindow()
        {
            InitializeComponent();
            // Binds to the shared singleton rather than a new view model, so values left from
            // earlier use remain; only Feedback is cleared each time the window is built.
            this.DataContext = DiagnosisDetailsWindowViewModel.Instance;
            (this.DataContext as DiagnosisDetailsWindowViewModel).Feedback = false;
        }

        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            this.DialogResult = true;
        }

        private void FaultLogButton_Click(object sender, RoutedEventArgs e)
        {
            // Kills the first running process named hopeInsight, so that the viewer started below
            // receives this fan's arguments.
            Process[] apl = Process.GetProcesses();
            foreach (Process pl in apl)
            {
                if ("hopeInsight" == pl.ProcessName)
                {
                    pl.Kill();
                    break;
                }
            }

            // The viewer executable is looked for in a hopeInsight folder under the application's
            // startup directory.
            string logViewerPath = string.Format(@"{0}\hopeInsight\hopeInsight.exe", System.Windows.Forms.Application.StartupPath);
            ProcessStartInfo info = new ProcessStartInfo(logViewerPath);
            StringBuilder builder = new StringBuilder();
            // Fandic is indexed by the fan ID cast to byte; if the entry is null, the builder
            // stays empty and the viewer starts with no arguments.
            if (TcpProvider.Instance.Fandic[(byte)(this.DataContext as DiagnosisDetailsWindowViewModel).IntllgntDgnssFile.FanID] != null)
            {
                FanModel fan = TcpProvider.Instance.Fandic[(byte)(this.DataContext as DiagnosisDetailsWindowViewModel).IntllgntDgnssFile.FanID];
                // Arguments are comma-separated in a fixed order; for example, type 2, protocol 1,
                // wind field 5, fan 3, name N3 and role 1 give "2,1,5,3,N3,1".
                builder.AppendFormat("{0},{1},{2},{3},{4},{5}", fan.FanType, fan.ProtocolVer, TcpProvider.Instance.WindFieldID, fan.Fanid, fan.Name, CldTcpProvider.Instance.UserRole);
            }
            info.Arguments = builder.ToString();
            try
            {
                // Process.Start can throw, for example when the executable is missing, and the
                // catch below logs that.
                Process p = Process.Start(info);
                // Waits for the viewer to create its main window so the file name message has a
                // target, or to exit. This blocks the UI thread.
                while (!p.HasExited && p.MainWindowHandle == IntPtr.Zero)
                {
                    Thread.Sleep(100);
                }
                // If the viewer exited before it showed a window, there is no target for the file
                // name, so nothing is sent.
                if (p.HasExited)
                {
                    return;
                }
                // Sends the diagnosis file's ChnFileName to the viewer's main window through
                // WindowBehaviorHelper, passing 1 as the extra argument.
                WindowBehaviorHelper.SendMessage(p.MainWindowHandle, (this.DataContext as DiagnosisDetailsWindowViewModel).IntllgntDgnssFile.ChnFileName, 1);


            }
            catch (Exception ex)
            {
                // The message is logged at Fatal level and the stack trace at Debug level, and the
                // dialog stays open.
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        private void EventLogButton_Click(object sender, RoutedEventArgs e)
        {
            
            // The event log dialog shares the same view model instance. GetEventLog runs before
            // ShowDialog because ShowDialog blocks until the dialog closes.
            IDEventLogView eventLog = new IDEventLogView();
            eventLog.Owner = Application.Current.MainWindow;
            eventLog.DataContext = DiagnosisDetailsWindowViewModel.Instance;
            eventLog.GetEventLog();
            eventLog.ShowDialog();
        }


        #region 提交风机处理结果，专家诊断反馈

        /// <summary>
        /// 选中处理结果为已处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessedChckBx_Checked(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DiagnosisDetailsWindowViewModel).Feedback = true;
            //设置滚轮往下滚动到底
            scrollViewer.ScrollToEnd();
        }

        /// <summary>
        /// 处理结果勾选框勾掉
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessedChckBx_Unchecked(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DiagnosisDetailsWindowViewModel).Feedback = false;
        }

        /// <summary>
        /// 滚轮滚动到底
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RichTextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the view scrolled to the bottom whenever the rich text box changes size.
            scrollViewer.ScrollToEnd();
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommitBtn_Click(object sender, RoutedEventArgs e)
        {
            string comment = CmmtTxt.Text;
            string runStatus = string.Empty;
            // With no rating chosen, CommitLack is set and a warning box asks for an accuracy
            // choice, and no rating is stored.
            if (lastTag == "-1")
            {
                (this.DataContext as DiagnosisDetailsWindowViewModel).CommitLack = true;
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "请选择准确度！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                //准确度
                if (lastTag == "0")
                {
                    // Tag "0" maps to IsResultRight 0, while any other tag, including null, maps
                    // to 1.
                    runStatus = "不准确";//不准确
                    (this.DataContext as DiagnosisDetailsWindowViewModel).IsResultRight = 0;
                }
                else
                {
                    runStatus = "准确";
                    (this.DataContext as DiagnosisDetailsWindowViewModel).IsResultRight = 1;
                }

                (this.DataContext as DiagnosisDetailsWindowViewModel).CommitLack = false;
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DiagnosisDetailsWindowViewModel).IsHandled = (this.DataContext as DiagnosisDetailsWindowViewModel).IntllgntDgnssFile.HandleFlag == 1 ? true : false;
            (this.DataContext as DiagnosisDetailsWindowViewModel).Untreated = !DiagnosisDetailsWindowViewModel.Instance.IsHandled;
            // After IsHandled is restored from the file's HandleFlag (1 means handled) and
            // Untreated is set to its inverse, the processed box and both accuracy buttons are
            // cleared.
            ProcessedChckBx.IsChecked = false;
            RadioAccuracy.IsChecked = false;
            RadioInaccuracy.IsChecked = false;
            (this.DataContext as DiagnosisDetailsWindowViewModel).FeedbackStr = String.Empty;
            (this.DataContext as DiagnosisDetailsWindowViewModel).Feedback = false;

        }
        #endregion
        /// <summary>
        /// 准确度按钮组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // The event source is the clicked RadioButton. If its Tag is not a string, lastTag
            // becomes null, which CommitBtn_Click treats as accurate.
            lastTag = (e.Source as RadioButton).Tag as string;
        }

    }
}
