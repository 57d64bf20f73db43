/*
 * Turns a ListBoxItem container into its 1-based position in the ListBox that owns it, so the
 * first row shows 1. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace Zaltetec.Monitoring.View.Converters
{
    public class Item2IndexConverter:IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ListBoxItem item = (ListBoxItem)value;
            ListBox listbox = ItemsControl.ItemsControlFromItemContainer(item) as ListBox;
            // IndexFromContainer returns a zero-based index, or -1 for a container its generator
            // does not know, which would display as 0.
            int i = listbox.ItemContainerGenerator.IndexFromContainer(item);
            return i+1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
