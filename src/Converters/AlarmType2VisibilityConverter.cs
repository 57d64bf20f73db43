using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;

namespace Zaltetec.Monitoring.View.Converters
{
    /// <summary>
    /// 如果为故障则显示表头
    /// </summary>
    internal class AlarmType2VisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string temp = value as string;

            // A substring match, so any alarm type text containing 故障 shows the header; null or
            // non-string values collapse it.
            if (temp != null && temp.Contains("故障"))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
