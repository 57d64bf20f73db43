using System;
using System.Windows.Input;

namespace Zaltetec.Monitoring.View.Util
{
    /// <summary>
    /// 带参数的DelegateCommand
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DelegateCommand<T> : IDelegateCommand
    {
        /// <summary>
        /// Command whose parameter is cast to T; a parameter of another type throws
        /// InvalidCastException, and null throws when T is a value type.
        /// </summary>
        readonly Action<T> executeAction;
        readonly Func<T, bool> canExecuteAction;

        public DelegateCommand(Action<T> executeAction, Func<T, bool> canExecuteAction)
        {
            this.executeAction = executeAction;
            this.canExecuteAction = canExecuteAction;
        }

        public DelegateCommand(Action<T> executeAction)
            : this(executeAction, null)
        {

        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always executable.
            if (canExecuteAction != null)
            {
                return canExecuteAction((T)parameter);
            }

            return true;
        }

        public void Execute(object parameter)
        {
            // Execute checks the predicate again, so a call made while it is false does nothing.
            if (CanExecute(parameter))
            {
                executeAction((T)parameter);
            }
        }
        protected void OnCanExecuteChanged(object sender, EventArgs args)
        {
            // The handler is copied first so a concurrent unsubscribe cannot null it between the
            // check and the call.
            EventHandler canExecuteChanged = CanExecuteChanged;
            if (canExecuteChanged != null)
                canExecuteChanged(sender, args);
        }

        /// <summary>
        /// This event is not tied to CommandManager, so owners must call this themselves whenever
        /// the predicate's result may change.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Raise the event
            OnCanExecuteChanged(this, EventArgs.Empty);
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
