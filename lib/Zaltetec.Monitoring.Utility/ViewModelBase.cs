/*
 * Base for view models: raises PropertyChanged by name or from a property expression and exposes a
 * Dispatcher for marshaling work to the UI thread. The event is excluded from serialization so
 * deep copies carry no handlers. The Dispatcher getter uses the WPF application's dispatcher when
 * one exists and otherwise the calling thread's.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Zaltetec.Monitoring.Utility.ViewModel
{
    /// <summary>
    /// 视图模型基类，提供属性变更通知
    /// </summary>
    /// <remarks>
    /// 可序列化：点表(ParaPointBase)用BinaryFormatter深拷贝，事件和调度器不参与序列化。
    /// 每次赋值都通知，不比较新旧值。
    /// </remarks>
    [Serializable]
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// The field: target puts NonSerialized on the event's backing field, so subscribers are
        /// not serialized along with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 按名称通知属性变更
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed by another thread from causing a null call
            // between the check and the invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 按表达式通知属性变更，如 NotifyPropertyChanged(() => Name)
        /// </summary>
        protected void NotifyPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // Any member access passes, fields included; anything else, such as a method call,
            // throws.
            MemberExpression member = propertyExpression.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("表达式必须是属性访问", "propertyExpression");
            }
            NotifyPropertyChanged(member.Member.Name);
        }
        #endregion

        #region Dispatcher
        /// <summary>
        /// 界面线程的调度器；没有WPF应用程序时(如后台或测试)用当前线程的调度器
        /// </summary>
        protected Dispatcher Dispatcher
        {
            get
            {
                try
                {
                    // CurrentDispatcher creates a dispatcher for the calling thread if it has
                    // none.
                    return ApplicationDispatcher() ?? Dispatcher.CurrentDispatcher;
                }
                catch (Exception)
                {
                    return Dispatcher.CurrentDispatcher;
                }
            }
        }

        /// <summary>
        /// NoInlining keeps the Application access in its own method, so a failure there is thrown
        /// at this call inside the getter's try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher ApplicationDispatcher()
        {
            return System.Windows.Application.Current == null ? null : System.Windows.Application.Current.Dispatcher;
        }
        #endregion
    }
}
