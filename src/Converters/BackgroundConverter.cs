/*
 * Gives each ListBoxItem a brush chosen by its position in its parent ListBox, as a one-way
 * converter whose bound value must be the ListBoxItem container itself. Index 0 gets Blue, 1 Green
 * and so on through the twelve entries, and any index of 12 or more falls back to entry 0.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
namespace Zaltetec.Monitoring.View.Converters
{
    public class BackgroundConverter : IValueConverter
    {
        #region IValueConverter 成员

        /// <summary>
        /// Shared palette indexed by item position; being public and static, a change to it affects
        /// every use of the converter.
        /// </summary>
        public static Brush[] BrushArray = new[] { Brushes.Blue, Brushes.Green, Brushes.Red, Brushes.Black,Brushes.Aqua,Brushes.LightSkyBlue, Brushes.Magenta,Brushes.Coral,Brushes.Indigo,Brushes.Goldenrod,Brushes.Yellow,Brushes.DarkBlue };
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var listboxitem = (ListBoxItem)value;
            ListBox listbox = (ListBox)ItemsControl.ItemsControlFromItemContainer(listboxitem) as ListBox;
            int index = listbox.ItemContainerGenerator.IndexFromContainer(listboxitem);
            if (index < BrushArray.Length)
            {
                return BrushArray[index];
            }
            else
            {
                return BrushArray[0];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
