/*
 * Draws a red dot of radius 4 whose centre is 4 units in from the top and right edges, so the dot
 * touches both edges.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// PromptAdorner显示的提示标记：在被装饰元素的右上角画一个红点
    /// </summary>
    public class PromptChrome : Control
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawEllipse(Brushes.Red, null, new Point(ActualWidth - 4, 4), 4, 4);
        }
    }
}
