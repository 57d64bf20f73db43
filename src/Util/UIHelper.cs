/*
 * Each public method checks a flag that is computed once, when the class is first initialised. WPF
 * types are used only inside separate NoInlining private methods, so the WPF assembly is needed
 * only when one of those methods actually runs. Without an application, BeginInvoke runs the
 * action inline, and the other three methods do nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Util
{
    /// <summary>
    /// 查询完成后回到界面线程的操作：更新界面、提示框、刷新命令可用状态。
    /// 没有WPF应用程序时(在Mono下测试，没有WPF程序集)操作直接在当前线程执行，不显示提示框；
    /// 用到WPF类型的代码放在单独的方法里，只在有WPF应用程序时才被编译
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// The flag is set during type initialisation. If Application.Current has not been created
        /// by then, it stays false for the life of the process.
        /// </summary>
        private static readonly bool hasApplication = HasApplication();

        private static bool HasApplication()
        {
            try
            {
                // Any exception here, such as a failure to load the WPF assembly, is treated as
                // meaning there is no application.
                return ApplicationExists();
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplicationExists()
        {
            return Application.Current != null;
        }

        /// <summary>
        /// 在界面线程上异步执行
        /// </summary>
        public static void BeginInvoke(Action action)
        {
            if (hasApplication)
            {
                AppBeginInvoke(action);
            }
            else
            {
                // Without an application, the action runs synchronously on the caller's thread
                // before BeginInvoke returns.
                action();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppBeginInvoke(Action action)
        {
            // The action is queued on the UI thread and this call returns at once. Exceptions
            // thrown by the action surface on the UI thread, not to the caller.
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// 只在有WPF应用程序时执行的界面操作(如打开窗口)；操作写成单独的lambda，没有WPF程序集时不被编译
        /// </summary>
        public static void IfApplication(Action action)
        {
            if (hasApplication)
            {
                action();
            }
        }

        /// <summary>
        /// 提示框(主窗口为父窗口)
        /// </summary>
        public static void ShowTips(string text)
        {
            if (hasApplication)
            {
                AppShowTips(text);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppShowTips(string text)
        {
            MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, text, "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// 重新查询命令是否可用(如查询结束后恢复查询按钮)
        /// </summary>
        public static void InvalidateRequerySuggested()
        {
            if (hasApplication)
            {
                AppInvalidateRequerySuggested();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppInvalidateRequerySuggested()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
