/*
 * Converts a bool binding value into one of two icons loaded from application pack resources: true
 * gives the WaveEnable icon and false the Wave icon; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Zaltetec.Monitoring.View.Converters
{
    class Bool2FaultImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed bool, so a null or non-bool value throws here.
            bool value2 = (bool)value;
            if (value2)
            {
                return new BitmapImage(new Uri("pack://application:,,,/Images/Menus/WaveEnable.ico"));
            }
            else
                return new BitmapImage(new Uri("pack://application:,,,/Images/Menus/Wave.ico"));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
