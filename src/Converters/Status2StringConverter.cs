/*
 * Maps a FanSts turbine status to the Chinese label shown in the UI, such as offline,
 * grid-connected, fault, warning or standby. Several distinct status codes collapse onto one
 * label. The mapping is one-way.
 */
using System;
using System.Windows.Data;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.Converters
{
    public class Status2StringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-FanSts value makes this cast throw; only a value that is a FanSts but
            // matches no case reaches the unknown-status fallback.
            FanSts status = (FanSts)value;
            string statusStr = "未知状态";
            switch (status)
            {
                // Nodata, Nodata1, FailInv and Fail all produce the same offline label, so the UI
                // cannot tell these four codes apart.
                case FanSts.Nodata:
                case FanSts.Nodata1:
                    statusStr = "离线";
                    break;
                case FanSts.ComOK:
                    statusStr = "并网";
                    break;
                case FanSts.FailInv:
                    statusStr = "离线";
                    break;
                case FanSts.Fail:
                    statusStr = "离线";
                    break;
                case FanSts.UnknownProtocol:
                    statusStr = "协议不支持";
                    break;
                case FanSts.Alarm:
                    statusStr = "故障";
                    break;
                case FanSts.Warn:
                    statusStr = "告警";
                    break;
                case FanSts.WarnStop:
                    statusStr = "告警待机";
                    break;
                case FanSts.Stop:
                    statusStr = "待机";
                    break;
                // Repeats the initial value, so any FanSts member added later without a case here
                // shows as unknown status.
                default:
                    statusStr = "未知状态";
                    break;
            }

            return statusStr;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

}
