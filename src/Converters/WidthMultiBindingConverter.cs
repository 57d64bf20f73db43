/*
 * Multiplies the first two bound values for one-way width bindings, e.g. 200 and 0.3 give 60.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Zaltetec.Monitoring.Log;

namespace Zaltetec.Monitoring.View.Converters
{
    public class WidthMultiBindingConverter : IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {

                // Both must be boxed doubles; a missing value or another type lands in the catch,
                // which logs and returns 0 instead of failing the binding.
                double width = (double)values[0];
                double borderWidth = (double)values[1];


                return width * borderWidth;
            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
                return 0D;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
