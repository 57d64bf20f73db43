/*
 * Provides two one-way WPF value converters. One maps a Color to a brush, and the other turns raw
 * image bytes into a BitmapImage. Both throw from ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Zaltetec.Monitoring.View.Model;
using System.IO;
using System.Windows.Media.Imaging;

namespace Zaltetec.Monitoring.View.Converters
{
    class Color2BrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed Color, or this unboxing cast throws.
            Color temp = (Color)value;
            if (temp == Colors.Red)
            {
                return Brushes.Red;
            }
            else
            {
                // Every colour other than pure red maps to a new light-grey brush, #FFF0F0F0.
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF0F0F0"));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 图片数据转换
    /// </summary>
    public class BinaryImageConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Any value that is not a byte array, including null, converts to null.
            if (value != null && value is byte[])
            {
                byte[] bytes = value as byte[];
                MemoryStream stream = new MemoryStream(bytes);
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // The image decodes from a MemoryStream over the given bytes.
                image.StreamSource = stream;
                image.EndInit();
                return image; 
            }
            return null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new Exception("该方法不能执行");
        }
    }
}
