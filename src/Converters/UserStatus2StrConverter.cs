/*
 * Turns a UserStatus value into the text shown for it, for one-way bindings only, since
 * ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace Zaltetec.Monitoring.View.Converters
{
    internal class UserStatus2StrConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a UserStatus; the cast fails for any other type.
            var status = (Model.UserStatus)value;
            switch (status)
            {
                case Model.UserStatus.Offline:
                    return "离线";
                case Model.UserStatus.Online:
                    return "在线";
                case Model.UserStatus.Unknown:
                    return "未知";
                // Reached for numeric values outside the three named members, which get a separate
                // unknown-status label.
                default:
                    return "未知状态";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
