/*
 * Multi-value converter that decides whether a fan item is shown, from the fan status and the
 * current display mode supplied by a multi-binding in that order. It returns Visible when the mode
 * is All or the status falls in the mode's category, otherwise Hidden. Most modes match exactly
 * one FanSts value, while CommFail matches several. Conversion is one-way only.
 */
using System;
using System.Linq;
using Zaltetec.Monitoring.View.Model;
using System.Windows.Data;
using System.Globalization;
using Zaltetec.Monitoring.View.ViewModel;
using System.Windows;

namespace Zaltetec.Monitoring.View.Converters
{
    public class FanVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter 成员

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must unbox to FanSts and values[1] to DisplayMode; a null or any other
            // type, such as DependencyProperty.UnsetValue before the binding resolves, makes these
            // casts throw.
            FanSts status = (FanSts)values[0];
            DisplayMode mode = (DisplayMode)values[1];

            // All returns at once, so every status is shown in that mode.
            if (mode == DisplayMode.All)
            {
                return Visibility.Visible;
            }

            // Hidden rather than Collapsed, so a filtered-out element still keeps its layout
            // space.
            Visibility visible = Visibility.Hidden;
            switch (mode)
            {
                case DisplayMode.All:
                    visible = Visibility.Visible;
                    break;
                case DisplayMode.Alarm:
                    if (status == FanSts.Alarm)
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                case DisplayMode.Normal:
                    if (status == FanSts.ComOK)
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                case DisplayMode.Warn:
                    if (status == FanSts.Warn)
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                case DisplayMode.WarnStop:
                    if (status == FanSts.WarnStop)
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                case DisplayMode.Stop:
                    if (status == FanSts.Stop)
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                case DisplayMode.CommFail:
                    // Example: status Nodata under mode CommFail gives Visible, while ComOK under
                    // CommFail stays Hidden.
                    if (status == FanSts.Fail
                        || status == FanSts.FailInv
                        || status == FanSts.Nodata
                        || status == FanSts.UnknownProtocol)
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                // Any mode value not listed leaves the result Hidden.
                default:
                    break;
            }

            return visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
