/*
 * Turns a TreeViewItem into a left margin that grows with its depth in the tree, so nested rows
 * indent in a template without extra XAML per level. Both spacing values are set as properties,
 * typically from XAML, before the converter is used.
 */
using System;
using Zaltetec.Monitoring.View.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zaltetec.Monitoring.View.Converters
{
    [ValueConversion(typeof(TreeViewItem), typeof(Thickness))]
    public sealed class IndentConverter : IValueConverter
    {
        /// <summary>
        /// Defaults to 0 until set, in which case every item gets only MarginLeft regardless of
        /// depth.
        /// </summary>
        double indent;
        /// <summary>
        /// 距左侧间距
        /// </summary>
        public double Indent
        {
            get { return this.indent; }
            set { this.indent = value; }
        }

        double marginLeft = 0;
        /// <summary>
        /// 初始距左侧间距
        /// </summary>
        public double MarginLeft
        {
            get { return this.marginLeft; }
            set { this.marginLeft = value; }
        }

        /// <summary>
        /// The left margin is MarginLeft plus Indent times the depth from GetDepth: with MarginLeft
        /// 5, Indent 19 and depth 2 it is 5 + 19 × 2 = 43. Any value that is not a TreeViewItem,
        /// including null, yields a zero Thickness. Top, right and bottom are always 0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            TreeViewItem container = value as TreeViewItem;

            // quit if null
            if (container == null) return new Thickness(0);

            // apply indent based on depth
            return new Thickness(this.MarginLeft + this.Indent * container.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
