/*
 * Keeps the IFanProvider passed to its constructor in a private field and, beyond that, defines no
 * members of its own.
 */
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Zaltetec.Monitoring.View.ViewModel
{
    public class FanDistributionViewModel : ViewModelBase
    {
        private IFanProvider Provider;

        public FanDistributionViewModel(IFanProvider provider)
        {
            Provider = provider;
        }
    }
}
