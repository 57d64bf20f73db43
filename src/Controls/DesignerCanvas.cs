using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// Unlike a plain Canvas, which reports zero size, this canvas reports a size that covers every
    /// child. It also starts a rubberband selection when a drag begins on the empty background.
    /// </summary>
    public class DesignerCanvas : Canvas
    {
        #region Properties

        //手动矩形选择开始点
        Nullable<Point> rubberbandSelectionStartPoint = null;

        #endregion

        #region Overriding Methods

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = new Size();
            // Iterate children and determine their layout size.
            foreach (UIElement element in this.Children)
            {
                double left = GetLeft(element);
                double top = GetTop(element);
                // An unset Canvas.Left or Top reads as NaN, so it is treated as 0 and the child
                // counts from the origin.
                left = Double.IsNaN(left) ? 0 : left;
                top = Double.IsNaN(top) ? 0 : top;
                // Measures the element.
                element.Measure(constraint);
                // Adds the distance of the Topand Left of the control
                Size desiredSize = element.DesiredSize;
                if (!Double.IsNaN(desiredSize.Width) && !Double.IsNaN(desiredSize.Height))
                {
                    // The extent is the furthest right and bottom edge. For example, Left 100 plus
                    // a width of 50 gives 150.
                    size.Width = Math.Max(size.Width, left + desiredSize.Width);
                    size.Height = Math.Max(size.Height, top + desiredSize.Height);
                }
            }
            // Give the canvas a bit more so that the element is completely visible
            size.Width += 10;
            size.Height += 10;
            return size;
        }

        /// <summary>
        /// Handle the MouseDown event to begin rubberband selection.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // 当没有单击其他对象的时候，记录当前鼠标点击的点
            // 如果单击的对象的Key不为Canvas,表示不是空白区域
            if (e.Source == this)
            {
                // only start a rubberband selection if they click on the background
                // Record the starting point and handle this event.
                rubberbandSelectionStartPoint = e.GetPosition(this);
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            //当鼠标的左键没有被按住
            if (e.LeftButton != MouseButtonState.Pressed)
                rubberbandSelectionStartPoint = null;
            //如果鼠标的左键按住，同时记录下来的结果不为空，说明用户想通过选择画图
            if (rubberbandSelectionStartPoint.HasValue)
            {
                // See if we have an adorner layer and add a rubberband adorner to it.
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                {
                    var adorner = new RubberbandAdorner(this, rubberbandSelectionStartPoint);
                    if (adorner != null)
                    {
                        adornerLayer.Add(adorner);
                    }
                }
            }
            // Every move is marked handled, whether or not a selection is in progress.
            e.Handled = true;
        }

        #endregion
    }
}
