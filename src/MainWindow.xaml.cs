/*
 * Code-behind for the main monitoring window: it binds a main view model and, for sessions where
 * the singleton's IsUpLevel3 is set, polls system-wide input idle time every 10 seconds through
 * user32 GetLastInputInfo. After more than 300 idle seconds it covers the UI and shows a lock
 * screen. If unlocking fails, it kills the first process whose name contains "hopeInsight" and
 * shuts down through CloseAll, the same path the exit button uses. CloseAll stops the trend and
 * fan view models, closes the window and then the TCP connection. Other handlers switch window
 * state, open help, about and user dialogs, and hide or restore the menu tabs.
 */
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Runtime.InteropServices;
using System.Windows.Threading;//用来计时
using Zaltetec.Monitoring.View.Views;//用到锁屏界面的dialog

namespace Zaltetec.Monitoring.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Zaltetec.Monitoring.Controls.Dazzle.DazzleWindow
    {
        /// <summary>
        /// Binds to the singleton view model and creates no idle timer, so AutoCloseTimer stays
        /// null in this path.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = MainWindowViewModel.Instance;
        }
        public LoginWindow MyLoginWindow = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="datacontex"></param>
        public MainWindow(Zaltetec.Monitoring.View.ViewModel.MainWindowViewModel datacontex)
        {
            InitializeComponent();
            this.DataContext = datacontex;
            // The check reads the singleton, not the datacontex argument, so the two must agree
            // for the idle lock to match the shown data.
            if (MainWindowViewModel.Instance.IsUpLevel3)
            {
                AutoCloseTimer = new DispatcherTimer();
                // With a 10 second interval, the lock screen appears between 300 and about 310
                // seconds after the last input.
                AutoCloseTimer.Interval = new TimeSpan(0, 0, 10);
                AutoCloseTimer.Tick += AutoCloseTimer_Tick;
                AutoCloseTimer.Start();
            }
        }

        /// <summary>
        /// Set only when the lock screen reports its own IsAutoClose; CloseAll reads it to decide
        /// whether to warn the user.
        /// </summary>
        public bool IsAutoClose = false;
        public void CloseAll()
        {
            // The trend view model is stopped only if it is running; the fan view model is stopped
            // unconditionally.
            if (TrendView2Model.Instance.Mode != RealtimeTrendMode.Stop)
            {
                TrendView2Model.Instance.OnStop(null);
            }
            ((App)Application.Current).FanViewModel.OnStop(null);
            // The window closes before the server connection is dropped, so the TCP close runs
            // even after the UI is gone.
            this.Close();
            //断开服务器
            Zaltetec.Monitoring.View.Provider.TcpProvider.Instance.Close();

            // The warning is shown after the main window has already closed, telling the user the
            // program shut itself down for inactivity.
            if (IsAutoClose)
            {
                MainWindowViewModel.ShowMessageBox("您登录的账号权限较高，因您长时间没有操作，出于安全考虑，hopeView已自动关闭。请重新启动hopeView。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, true);
            }
        }

        private void AutoCloseTimer_Tick(object sender, EventArgs e)
        {
            // Converts milliseconds to whole seconds by integer division; for example 300999 ms
            // gives 300, which is not yet over the limit, while 301000 ms gives 301, which
            // triggers the lock.
            long idletime = GetIdleTick() / 1000;
            if (idletime > 300)
            {
                // The timer is stopped because ShowDialog runs a nested message loop in which the
                // timer would keep ticking and could stack further lock screens.
                AutoCloseTimer.Stop();
                //先给页面加覆盖层
                MainWindowViewModel.Instance.IsBusy = true;
                LockScreen lockscreen = new LockScreen();
                lockscreen.Owner = Application.Current.MainWindow;
                // ShowDialog returns bool?, so both false and null take the shutdown branch.
                if(lockscreen.ShowDialog() == true)//解锁成功
                {
                    MainWindowViewModel.Instance.IsBusy = false;
                    AutoCloseTimer.Start();
                }
                else//未能解锁
                {
                    //关闭工控机程序
                    Process[] processes = Process.GetProcesses();
                    // The break means only the first matching process is killed, even if several
                    // match.
                    foreach (Process process in processes)
                    {
                        if (process.ProcessName.Contains("hopeInsight"))
                        {
                            process.Kill();
                            break;
                        }
                    }

                    // Carries the lock screen's flag over so CloseAll shows the inactivity
                    // warning.
                    if (lockscreen.IsAutoClose) IsAutoClose = true;

                    this.CloseAll();
                }
            }
        }

        #region 锁屏相关操作
        [DllImport("user32.dll")]//取得上次用户输入后过了多少时间
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
        /// <summary>
        /// Sequential layout with two 4-byte fields matches the native struct; cbSize must hold its
        /// size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public Int32 cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTime;
        }
        /// <summary>
        /// Returns milliseconds since the last keyboard or mouse input, or 0 if the call fails,
        /// which the tick treats as not idle. Unchecked uint subtraction survives TickCount
        /// wraparound: with the current tick 5 and the last input at 4294967290, the result is 11.
        /// </summary>
        public static long GetIdleTick()
        {
            LASTINPUTINFO vLastInputInfo = new LASTINPUTINFO();
            vLastInputInfo.cbSize = Marshal.SizeOf(vLastInputInfo);

            if (!GetLastInputInfo(ref vLastInputInfo)) return 0;

            //返回的是毫秒
            return unchecked((uint)Environment.TickCount - vLastInputInfo.dwTime);
        }
        private DispatcherTimer AutoCloseTimer;
        #endregion


         
        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicit Yes (true) exits; No or closing the box leaves everything running.
            bool? messageBoxResult = MainWindowViewModel.ShowMessageBox(this, "确定要退出集中监控平台吗？", "请确认", MessageBoxButton.YesNo, MessageBoxImage.Question, false);
            if (messageBoxResult == true)
            {

                // The same process shutdown as the failed-unlock path, done before CloseAll.
                Process[] processes = Process.GetProcesses();
                foreach (Process process in processes)
                {
                    if (process.ProcessName.Contains("hopeInsight"))
                    {
                        process.Kill();
                        break;
                    }
                }

                this.CloseAll();
            }
        }

 
        private void DazzleButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Toggles between maximized and normal; a minimized window becomes maximized.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void DazzleButton_Click_2(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void DazzleTabControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click handled so it does not bubble further up to the window.
            e.Handled = true;
        }

        private void DazzleTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private int selectedidx = 0;
        private string lastheadstring = "";

        private void DazzleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Pushes the help button 900 units from the left edge once the window has loaded.
            this.HelpBtn.Margin = new Thickness(900, 0, 0, 0);
        }

        private void DazzleButton_HelpInfo(object sender, RoutedEventArgs e)
        {
            // Opens the help popup just below and right of the help button, offset 5 by 86 from
            // its top-left corner.
            HelpInfo.PlacementTarget = this.HelpBtn;
            HelpInfo.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            HelpInfo.HorizontalOffset = 5;
            HelpInfo.VerticalOffset = 86;
            HelpInfo.IsOpen = true;
        }

        private void DazzleButton_Loaded(object sender, RoutedEventArgs e)
        {
            HelpBtn.ContextMenu = null;
        }

        private void MenuItem_Help(object sender, RoutedEventArgs e)
        {
            try
            {
                // The relative path is resolved against the process working directory; any failure
                // is logged, not rethrown.
                ProcessStartInfo psi = new ProcessStartInfo("Help\\hopeView_Help.chm");
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        private void MenuItem_About(object sender, RoutedEventArgs e)
        {
            VersionView vv = new VersionView();
            vv.Owner = this;
            vv.ShowDialog();
        }
        private void DazzleWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null check covers windows built without the idle timer.
            if (AutoCloseTimer != null)
            {
                AutoCloseTimer.Stop();
            }
        }
        private void DazzleButton_BackToHopeCloud(object sender, RoutedEventArgs e)
        {
            
            // Starts the cloud provider's real-time timer, leaves only the maintenance tab
            // visible, selects the first tab and marks the TCP provider as no longer inside this
            // view.
            CldTcpProvider.Instance.StartRealTimer();
            TIMaintainSetting.Visibility = System.Windows.Visibility.Visible;
            overviewtableitem.Visibility = System.Windows.Visibility.Collapsed;
            ProductControl.Visibility = System.Windows.Visibility.Collapsed;
            TIEventlog.Visibility = System.Windows.Visibility.Collapsed;
            TIFaultsta.Visibility = System.Windows.Visibility.Collapsed;
            TIFilelist.Visibility = System.Windows.Visibility.Collapsed;
            HelpBtn.Visibility = System.Windows.Visibility.Visible;
            TITrendview.Visibility = System.Windows.Visibility.Collapsed;
            this.tabcontrol.SelectedIndex = 0;
            TcpProvider.Instance.IsInsideHopeView = false;
            
        }

        private void SysCfgTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private int selectedsettingidx = 0;
        private string lastsettingstring = "";
        private int cldselectedidx = 0;
        private string cldlaststring = "";
        private int cldmaintainselectedidx = 0;
        private string cldmaintainlaststring = "";
        private void CldSysCfgTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void CldMaintainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// 隐藏菜单栏
        /// </summary>
        public void HideAllMenu()
        {
            // A height of 0 hides each tab header; ShowAllMenu restores the 87-unit height.
            TIMaintainSetting.Height = 0;
            overviewtableitem.Height = 0;
            ProductControl.Height = 0;
            TIEventlog.Height = 0;
            TIFaultsta.Height = 0;
            TIFilelist.Height =0;
            TITrendview.Height =0;
            HelpBtn.Height = 0;
        }
        public void ShowAllMenu()
        {
            TIMaintainSetting.Height = 87;
            overviewtableitem.Height = 87;
            ProductControl.Height = 87;
            TIEventlog.Height = 87;
            TIFaultsta.Height = 87;
            TIFilelist.Height = 87;
            TITrendview.Height = 87;
            HelpBtn.Height = 87;
        }

        private void btnPlus_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnReduce_Click(object sender, RoutedEventArgs e)
        {

        }

        private void DealWith_NewMessage(object sender, MouseButtonEventArgs e)
        {
            // Displays whatever text the view model currently holds in PresentMessage.
            MainWindowViewModel.ShowMessageBox(this, MainWindowViewModel.Instance.PresentMessage, "消息", MessageBoxButton.OK, MessageBoxImage.Information, false);
        }
        public void SelectionDgnss()
        {
            // 跳转到智能诊断页（第7个页签）并查询一天内的诊断
            tabcontrol.SelectedIndex = 6;
            // QueryOneDay runs after the tab switch, and index 6 relies on the tab order staying
            // fixed.
            IntllgntDgnssView.QueryOneDay();
        }

        private void HelpInfo_Closed(object sender, RoutedEventArgs e)
        {
            // Clears the help toggle whenever the popup closes, so the button does not stay
            // pressed.
            HelpBtn.IsChecked = false;
        }

        private void btn_CurrentUser(object sender, RoutedEventArgs e)
        {
            //点击当前用户按钮弹出退出等选项
            ((System.Windows.Controls.Primitives.Popup)popCurrUser).IsOpen = true;
        }

        private void btn_UserInfo(object sender, RoutedEventArgs e)
        {
            // The popup is closed before the modal user dialog opens so it does not remain over
            // it.
            popCurrUser.IsOpen = false;
            NormalUserView userview = new NormalUserView();
            userview.Owner = this;
            userview.ShowDialog();
        }
    }
}
