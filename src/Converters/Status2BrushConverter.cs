/*
 * Maps a FanSts status value to a brush, one way only. ComOK is green, Alarm red, Warn and
 * WarnStop orange, and Nodata, Fail, FailInv and UnknownProtocol gray. Nodata1, Stop and any
 * unlisted value give black.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.Converters
{
    class Status2BrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FanSts value2 = (FanSts)value;
            // Every branch below replaces this brush, so the returned object always comes from the
            // switch.
            SolidColorBrush scb = new SolidColorBrush();
            switch (value2)
            {
                case FanSts.Nodata:
                    // The Brushes members are shared frozen instances, so a consumer cannot modify
                    // the brush returned for these cases.
                    scb = Brushes.Gray;
                    break;
                case FanSts.Nodata1:
                    scb = Brushes.Black;
                    break;
                //正常
                case FanSts.ComOK:
                    // A new brush is built from the hex string on each conversion; the cast is
                    // needed because ConvertFromString returns object.
                    scb = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#32D103"));
                    break;
                //掉线
                //断开
                case FanSts.Fail:
                //逆变掉线
                case FanSts.FailInv:
                //协议未知
                case FanSts.UnknownProtocol:
                    scb = Brushes.Gray;
                    break;
                //故障停机
                case FanSts.Alarm:
                    scb = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D72C34"));
                    break;
                //警告
                case FanSts.Warn:
                //警告停机
                case FanSts.WarnStop:
                    scb = Brushes.Orange;
                    break;
                //停机备用
                case FanSts.Stop:
                    scb = Brushes.Black;
                    break;
                // Any value not listed above falls back to black, the same as Stop.
                default:
                    scb = Brushes.Black;
                    break;
            }
            return scb;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
