/*
 * Turns a FanSts status into a Visibility: the element is shown only for ComOK, Alarm and Warn.
 * Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.Converters
{
    public class Status2Visiblity : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FanSts value2 = (FanSts)value;
            if (value2 == FanSts.ComOK || value2 == FanSts.Alarm || value2 == FanSts.Warn)
            {
                return Visibility.Visible;
            }
            else
                return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
