/*
 * An ICommand whose owner calls RaiseCanExecuteChanged so that bound controls query CanExecute
 * again.
 */
using System.Windows.Input;

namespace Zaltetec.Monitoring.View.Util
{
    /// <summary>
    /// 可由拥有者通知可执行状态变化的命令
    /// </summary>
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }
}
