using System;
using System.Windows.Data;
using System.Globalization;
using Zaltetec.Monitoring.View.Model;
using System.Windows;

namespace Zaltetec.Monitoring.View.Converters
{
    internal class Status2FailTipsConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if value is null or not a FanSts.
            var fansta = (FanSts)value;
            string fanstatus = "未知状态";

            switch (fansta)
            {
                // Fail, FailInv and Nodata all show as offline.
                case FanSts.FailInv:
                case FanSts.Nodata:
                    fanstatus = "离线";
                    break;
                case FanSts.Fail:
                    fanstatus = "离线";
                    break;
                case FanSts.UnknownProtocol:
                    fanstatus = "协议不支持";
                    break;
                // All other statuses give an empty string, so no tip is shown.
                default:
                    fanstatus = string.Empty;
                    break;
            }
            return fanstatus;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
