/*
 * Maps a bool to a mouse cursor for one-way bindings: true gives the hand cursor, false the arrow.
 */
using System;
using System.Windows.Data;
using System.Windows.Input;
namespace Zaltetec.Monitoring.View.Converters
{
    class Bool2CursorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or another type throws on this cast.
            bool v = (bool)value;
            if (v)
            {
                return Cursors.Hand;
            }
            else
                return  Cursors.Arrow;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
