/*
 * Converts a bool binding value into DataGrid header visibility: true shows both row and column
 * headers, false shows only column headers. Converting back is not supported.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zaltetec.Monitoring.View.Converters
{
    class Bool2HeadersVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a real bool, so a null or non-bool value throws instead of falling
            // back to a default.
            bool flag = (bool)value;
            if (flag)
            {
                return DataGridHeadersVisibility.All;
            }
            else
                return DataGridHeadersVisibility.Column;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
