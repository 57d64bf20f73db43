/*
 * Base for view models that mirror the TCP and CLD TCP provider singletons. Each instance
 * subscribes to both singletons' PropertyChanged through a weak reference and raises every
 * forwarded property name as its own change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.ViewModel
{
    public class HWViewModelBase : ViewModelBase
    {
        protected IFanProvider provider;

        /// <summary>
        /// Constructor
        /// </summary>
        public HWViewModelBase(IFanProvider _provider)
        {
            // The provider only feeds PlantName; the subscriptions below go to both singletons,
            // whatever provider is passed.
            provider = _provider;
            AddWeakHandler(Provider.TcpProvider.Instance, this);
            AddWeakHandler(Provider.CldTcpProvider.Instance, this);
        }

        public HWViewModelBase()
        {
            // The singletons hold these handlers weakly, so a view model built here does not stay
            // reachable from them.
            AddWeakHandler(Provider.TcpProvider.Instance, this);
            AddWeakHandler(Provider.CldTcpProvider.Instance, this);
        }

        /// <summary>
        /// 以弱引用订阅单例的属性改变事件，视图模型不再被引用后，下一次事件时退订。
        /// </summary>
        private static void AddWeakHandler(INotifyPropertyChanged source, HWViewModelBase target)
        {
            WeakReference weakTarget = new WeakReference(target);
            // Assigned null first so the lambda can refer to itself and remove its own
            // subscription.
            PropertyChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                HWViewModelBase viewModel = weakTarget.Target as HWViewModelBase;
                if (viewModel == null)
                {
                    source.PropertyChanged -= handler;
                    return;
                }
                viewModel.Instance_PropertyChanged(sender, e);
            };
            source.PropertyChanged += handler;
        }

        /// <summary>
        /// Forwards the same property name, so a binding on a derived view model refreshes when a
        /// singleton property of that name changes; derived classes override this to react or
        /// filter.
        /// </summary>
        protected virtual void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           NotifyPropertyChanged(e.PropertyName);
        }

        #region 属性
        public string PlantName
        {
            get
            {
                // Without a provider, as with the parameterless constructor, the name is empty
                // rather than null.
                if (provider == null) return "";
                return provider.PlantName;
            }
        }
        #endregion
    }
}
