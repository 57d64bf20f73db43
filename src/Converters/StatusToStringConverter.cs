/*
 * Holds two one-way WPF converters: one turns a set of bound booleans into a visibility, and the
 * other picks a red or black brush from a status text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using Zaltetec.Monitoring.View.Model;
using System.Windows.Media;

namespace Zaltetec.Monitoring.View.Converters
{
    class MultiBoolTrue2VisibilityCollapse : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Visible only when every value is true, and an empty set also gives Visible. A
                // false value, or one that is not a bool and fails the cast, gives Collapsed.
                foreach (var value in values)
                {
                    if (!(bool)value)
                    {
                        return Visibility.Collapsed;
                    }
                }
                return Visibility.Visible;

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
    public class Status2RowBgdConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value as string;
            // Any status text containing the character 中 is painted red, and every other text
            // black.
            if (status.Contains("中"))
                return Brushes.Red;
            else
                return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
