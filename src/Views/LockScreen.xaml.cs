/*
 * Shows a modal lock window that closes with DialogResult true only when the typed password is
 * accepted, and with false when the user cancels, exits the application or leaves it open too
 * long. A DispatcherTimer started on load checks every ten seconds whether three hours have passed
 * since loading, and if so closes the window with IsAutoClose set. Every closing path stops that
 * timer, and so does the Closed handler.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.Controls.Dazzle;
using Zaltetec.Monitoring.View.ViewModel;
using System.Windows.Threading;
using System.Diagnostics;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// LockScreen.xaml 的交互逻辑
    /// </summary>
    public partial class LockScreen : DazzleWindow
    {
        /// <summary>
        /// Set only on the timeout path, so a caller can tell an automatic close from a user
        /// cancel, because both return DialogResult false.
        /// </summary>
        public bool IsAutoClose = false;
        public LockScreen()
        {
            InitializeComponent();
        }
        DateTime LoadTime;
        DispatcherTimer AutoCloseTimer;

        private void DazzleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // LoadTime is the start of the three-hour timeout; because the timer only checks every
            // ten seconds, the window closes up to ten seconds after the limit.
            LoadTime = DateTime.Now;
            AutoCloseTimer = new DispatcherTimer();
            AutoCloseTimer.Interval = new TimeSpan(0, 0, 10);
            AutoCloseTimer.Tick += new EventHandler(AutoCloseTimer_Tick);
            AutoCloseTimer.Start();
            // Stopping on Closed covers close paths that skip the explicit Stop calls below, such
            // as the window's own close button.
            this.Closed += (s, args) => AutoCloseTimer.Stop();

            this.PswdInput.Focus();
        }

        void AutoCloseTimer_Tick(object sender, EventArgs e)
        {
            if (DateTime.Now - LoadTime > TimeSpan.FromHours(3))
            {
                AutoCloseTimer.Stop();
                this.IsAutoClose = true;
                // Setting DialogResult on a window shown with ShowDialog closes it and returns
                // false to the caller.
                this.DialogResult = false;
            }
        }



        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Screen_Unlock(object sender, RoutedEventArgs e)
        {
            // Compared with the login password in MainWindowViewModel.IsCurrentPassword; with no
            // stored password, the screen cannot be unlocked by password at all.
            if (!MainWindowViewModel.Instance.IsCurrentPassword(this.PswdInput.Password))
            {
                MainWindowViewModel.ShowMessageBox(this, "密码输入错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                PswdInput.Clear();
                PswdInput.Focus();
            }
            else
            {
                AutoCloseTimer.Stop();
                this.DialogResult = true;
            }
        }

        private void Exit_hopeView(object sender, RoutedEventArgs e)
        {
            bool? result = MainWindowViewModel.ShowMessageBox(this, "确定要退出软件吗？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question, false);
            if (result.HasValue && result.Value)
            {
                AutoCloseTimer.Stop();
                Process[] pcsses = Process.GetProcesses();
                foreach (Process pcss in pcsses)
                {
                    // The break means only the first running process whose name contains this text
                    // is killed, before the main window closes everything.
                    if (pcss.ProcessName.Contains("hopeInsight"))
                    {
                        pcss.Kill();
                        break;
                    }
                }
                (Application.Current.MainWindow as MainWindow).CloseAll();
                this.DialogResult = false;
            }
        }
    }
}
