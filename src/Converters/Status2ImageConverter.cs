/*
 * Maps a fan status value to a coloured status icon loaded from the application's packed image
 * resources. ComOK gives green, Alarm gives red and Warn gives yellow. Every other status gives
 * gray, including both no-data values, FailInv, UnknownProtocol, Stop and any unlisted value.
 * Converting back is not supported.
 */
using System;
using System.Windows.Data;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Status = Zaltetec.Monitoring.View.Model.FanSts;
using System.Windows.Media.Imaging;

namespace Zaltetec.Monitoring.View.Converters
{
    public class Status2ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Status fs = (Status)value;
            string resource = string.Empty;
            // Several cases share the gray icon. The default branch means a status added later
            // still shows gray and does not throw. For example, Stop and an unlisted value both
            // produce Gray_back.ico.
            switch (fs)
            {
                case Status.Nodata:
                    resource = "pack://application:,,,/Images/Gray_back.ico";
                    break;
                case Status.Nodata1:
                    resource = "pack://application:,,,/Images/Gray_back.ico";
                    break;
                case Status.ComOK:
                    resource = "pack://application:,,,/Images/Green_back.ico";
                    break;
                
                case Status.FailInv:
                case Status.UnknownProtocol:
                    resource = "pack://application:,,,/Images/Gray_back.ico";
                    break;
                
                case Status.Alarm:
                    resource = "pack://application:,,,/Images/Red_back.ico";
                    break;

                case Status.Warn:
                    resource = "pack://application:,,,/Images/Yellow_back.ico";
                    break;

                case Status.Stop:
                    resource = "pack://application:,,,/Images/Gray_back.ico";
                    break;

                default:
                    resource = "pack://application:,,,/Images/Gray_back.ico";
                    break;

            }
            // Each call builds a new BitmapImage from a pack URI that resolves inside the
            // application's resources. Converted images are not shared between bindings.
            return new BitmapImage(new Uri(resource));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
