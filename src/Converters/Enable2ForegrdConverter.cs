/*
 * Converts a boolean enabled flag into a foreground brush for WPF bindings. True gives black, or
 * blue when the shared TcpProvider reports an internal server, and false gives gray. Only the
 * forward direction is supported.
 */
using System;
using System.Windows.Data;
using Zaltetec.Monitoring.View.Provider;
using System.Windows.Media;

namespace Zaltetec.Monitoring.View.Converters
{
    class Enable2ForegrdConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-boolean binding source throws here
            // instead of falling back to gray.
            bool flag = (bool)value;
            if (flag == true)
            {
                if (TcpProvider.Instance.IsInternalServer == false)
                {
                    return Brushes.Black;
                }
                else
                {
                    return Brushes.Blue;
                }
            }

            return Brushes.Gray;            
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
