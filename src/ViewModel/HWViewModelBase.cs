using System.ComponentModel;
using System.Windows;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// Base for view models that forward change notices from both TCP providers to their own
    /// bindings.
    /// </summary>
    public class HWViewModelBase : ViewModelBase
    {
        protected IFanProvider provider;

        /// <summary>
        /// Constructor
        /// </summary>
        public HWViewModelBase(IFanProvider _provider)
        {
            // The stored provider serves PlantName. Change notices come from both singletons,
            // whichever provider is passed.
            provider = _provider;
            Provider.TcpProvider.Instance.PropertyChanged += Instance_PropertyChanged;
            Provider.CldTcpProvider.Instance.PropertyChanged += Instance_PropertyChanged;
        }

        /// <summary>
        /// Without a provider, PlantName returns an empty string.
        /// </summary>
        public HWViewModelBase()
        {
            // The singletons hold these handlers, so every view model built stays reachable from
            // them.
            Provider.TcpProvider.Instance.PropertyChanged += Instance_PropertyChanged;
            Provider.CldTcpProvider.Instance.PropertyChanged += Instance_PropertyChanged;
        }

        protected virtual void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           // Repeats the provider's property name, so bindings update only for properties this
           // view model also has.
           NotifyPropertyChanged(e.PropertyName);
        }

        #region 属性
        public string PlantName
        {
            get
            {
                if (provider == null) return "";
                return provider.PlantName;
            }
        }
        #endregion
    }
}
