/*
 * Maps an integer to a foreground brush. Exactly 1000 gives Black, 20 or more gives Red, and
 * anything lower gives Black; for example 19 gives Black, 20 gives Red, 1000 gives Black.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;

namespace Zaltetec.Monitoring.View.Converters
{
    class Level2RowBgdConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed int, or the cast throws.
            if ((int)value == 1000)
            {
                return Brushes.Black;
            }
            else if ((int)value >= 20)
            {
                return Brushes.Red;
            }
            else
                return Brushes.Black; ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

}
