/*
 * A base for routed command handlers: each instance creates its own RoutedUICommand, subclasses
 * supply OnExecute, and the default OnCanExecute always enables the command.
 */
using System.Windows.Input;
using System.Windows;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 命令类
    /// </summary>
    public abstract class CommandModel
    {
        RoutedUICommand command;

        public CommandModel()
        {
            this.Command = new RoutedUICommand();
        }

        /// <summary>
        /// 是否可执行
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由参数</param>
        public virtual void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The signatures match CommandBinding's CanExecute and Executed handlers.
            e.CanExecute = true;
            // Marking the query handled stops it from routing further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由参数</param>
        public abstract void OnExecute(object sender, ExecutedRoutedEventArgs e);

        public RoutedUICommand Command { get { return this.command; } private set { this.command = value; } }
    }
}
