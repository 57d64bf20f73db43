/*
 * Formats a float binding value as a percentage string for display; converting back is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zaltetec.Monitoring.View.Converters
{
    public class FloatToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            float v1 = (float)value;
            // The fraction is scaled by 100 first, so 0.25f becomes "25%"; the number is formatted
            // with the current thread culture, not the culture argument.
            return (v1 * 100).ToString() + "%";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
