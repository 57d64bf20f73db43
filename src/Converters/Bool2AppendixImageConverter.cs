/*
 * Turns a bool into a menu icon: true yields the AppendixEnable icon and false the Appendix icon,
 * both loaded from application resources by pack URI as a new BitmapImage on each call.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;


namespace Zaltetec.Monitoring.View.Converters
{
    class Bool2AppendixImageConverter:IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
                // The value is unboxed straight to bool, so the binding source must supply a bool.
                bool hasAppendix = (bool)value;
            if (hasAppendix)
            {
                return new BitmapImage(new Uri("pack://application:,,,/Images/Menus/AppendixEnable.ico", UriKind.Absolute));
            }
            return new BitmapImage(new Uri("pack://application:,,,/Images/Menus/Appendix.ico", UriKind.Absolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
