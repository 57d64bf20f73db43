/*
 * Turns a comma-separated value into a vertical stack of text blocks, one line per piece, for use
 * as a header.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zaltetec.Monitoring.View.Converters
{

    public class HeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = value.ToString();
            var panel = new StackPanel();
            // "Speed,rpm" gives two lines; a value without commas gives one block, and a null
            // value throws on ToString.
            Array.ForEach(s.Split(','), s1 => panel.Children.Add(new TextBlock { Text = s1 }));
            return panel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
