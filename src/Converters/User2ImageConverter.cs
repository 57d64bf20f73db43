/*
 * Turns an AuthGroup value into a bitmap for WPF data binding. It picks an image from the
 * application's packaged Images folder according to the group.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.NetEntity;

namespace Zaltetec.Monitoring.View.Converters
{
    internal class User2ImageConverter : IValueConverter
    {
        /// <summary>
        /// Each call builds a new BitmapImage from a pack URI. Senior and Admin both yield
        /// Admin.png, and any AuthGroup value outside the four cases falls through to Unknown.png.
        /// The unboxing cast throws if value is null or is not an AuthGroup.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((AuthGroup)value)
            {
                case AuthGroup.Common:
                    {
                        return new BitmapImage(new Uri("pack://application:,,,/Images/Normal3.png"));
                    }
                case AuthGroup.Super:
                    {
                        return new BitmapImage(new Uri("pack://application:,,,/Images/Advanced2.png"));
                    }
                case AuthGroup.Senior:
                    {
                        return new BitmapImage(new Uri("pack://application:,,,/Images/Admin.png"));
                    }
                case AuthGroup.Admin:
                    {
                        return new BitmapImage(new Uri("pack://application:,,,/Images/Admin.png"));
                    }
            }
            return new BitmapImage(new Uri("pack://application:,,,/Images/Unknown.png"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
