using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Zaltetec.Monitoring.View.Converters
{
    internal class MultiBool2VisibilityCollapse : IMultiValueConverter
    {

        /// <summary>
        /// Returns Visible if any value is true. For example, [false, true] gives Visible and
        /// [false, false] gives Collapsed.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                foreach (var v in values)
                {
                    // A value that is not bool (e.g. an unset binding) throws and falls into the
                    // catch, giving Collapsed. This only happens if no earlier value was true.
                    bool val = (bool)v;
                    if (val)
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
            catch
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
