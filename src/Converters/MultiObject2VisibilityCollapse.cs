/*
 * Multi-binding converter that makes an element visible only when all four bound values agree: the
 * first value's text equals the fixed string below, the second is false, the third is exactly
 * Colors.Red and the fourth is true. Any other combination collapses the element.
 */
using Zaltetec.Monitoring.View.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Zaltetec.Monitoring.View.Converters
{
    class MultiObject2VisibilityCollapse : IMultiValueConverter
    {


        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values[0].ToString() != "维护中")
                {
                    return Visibility.Collapsed;
                }
                else if ((Boolean)values[1])
                {
                    return Visibility.Collapsed;
                }
                else if (((Color)values[2]) != Colors.Red)
                {
                    return Visibility.Collapsed;
                }
                else if (!((Boolean)values[3]))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            catch
            {
                // A null or missing value, or a value of the wrong type for its cast, lands here
                // and also gives Collapsed.
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
