/*
 * Application entry point that checks the machine before anything else, then sets up logging and
 * global handlers. OnStartup encrypts the disk identifier and either stores it on first run or
 * compares it with the stored copy, showing a warning and shutting down on a mismatch. It then
 * sets the singleton logger's severity from the LogSeverity app setting, attaches a file observer,
 * sends unhandled exceptions to that logger, and stops the realtime trend whenever the system
 * clock changes. FanViewModel is created on first read over the TCP provider singleton.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using Zaltetec.Monitoring.View;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using Visifire.Charts;
using Zaltetec.Monitoring.View.Views;
using System.Resources;
using Microsoft.Win32;
using Zaltetec.Monitoring.Utility;

namespace Zaltetec.Monitoring.View
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public System.Threading.Mutex mutex;
        private ViewModel.FanViewModel fanViewModel;
        public ViewModel.FanViewModel FanViewModel
        {
            get
            {
                // Built on first read; the setter can replace it, and assigning null makes the
                // next read build a new one.
                if (fanViewModel == null)
                {
                    fanViewModel = new ViewModel.FanViewModel(TcpProvider.Instance);
                }
                return fanViewModel;
            }
            set
            {
                fanViewModel = value;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The encrypted disk identifier ties the install to this machine: the first run saves
            // it, and later runs must match the saved copy.
            string diskCode = EncryptUtil.Encrypt(EncryptUtil.GetDiskID());
            if (!EncryptUtil.EncrypeFileExsist())
            {
                EncryptUtil.SaveLocalcode(diskCode);
            }
            else
            {
                if (diskCode != EncryptUtil.GetLocalcode())
                {
                    ViewModel.MainWindowViewModel.ShowMessageBox("请通过正规途径从示例软件有限公司获取合法软件！", "警告", MessageBoxButton.OK, MessageBoxImage.Warning, true);
                    this.Shutdown();
                }
            }

            base.OnStartup(e);
            InitializeLogger();

            // Hooked after InitializeLogger, so the severity and file observer are already in
            // place when a fatal exception is logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Log.SingletonLogger.Instance.Debug("I'm runing!");
            // SystemEvents raises this when the clock is changed; the handler below reacts only if
            // a trend is running.
            SystemEvents.TimeChanged += new EventHandler(SystemEvents_TimeChanged);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

        void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            // Any mode other than Stop is stopped and reported; when the trend is already stopped,
            // a clock change passes silently.
            if (ViewModel.TrendView2Model.Instance.Mode != ViewModel.RealtimeTrendMode.Stop)
            {
                ViewModel.TrendView2Model.Instance.OnStop(null);
                ViewModel.MainWindowViewModel.ShowMessageBox(Current.MainWindow, "系统时间发生改变导致趋势图停止运行！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The empty catch keeps a failure in logging from throwing again inside the
            // unhandled-exception handler.
            try
            {
                System.Diagnostics.Debug.WriteLine(e.ExceptionObject.ToString());
                Log.SingletonLogger.Instance.Fatal(e.ExceptionObject.ToString());
            }
            catch (Exception){}
        }

        private void InitializeLogger()
        {
            string severityName;
            try
            {
                severityName = ConfigMgr.GetAppSetting("LogSeverity");
                // A missing setting reaches Enum.Parse with null, which throws, so the catch
                // leaves Debug in place; an unknown name also lands there. Parsing ignores case,
                // so "debug" matches Debug.
                if (severityName == null)
                {
                    Log.SingletonLogger.Instance.Severity = Log.LogSeverity.Debug;
                }

                Log.SingletonLogger.Instance.Severity = (Log.LogSeverity)Enum.Parse(typeof(Log.LogSeverity), severityName, true);
            }
            catch
            {
                Log.SingletonLogger.Instance.Severity = Log.LogSeverity.Debug;
            }

            Log.ILog observer;
            observer = new Log.ObserverLogToEventlog();
            observer = new Log.ObserverLogToConsole();
            // Only the observer held last, the file logger writing log2.txt, is attached.
            observer = new Log.ObserverLogToFile("log2.txt");
            Log.SingletonLogger.Instance.Attach(observer);
        }
    }
}
