/*
 * Draws a rubber-band selection box over a DesignerCanvas. The adorner is created with the point
 * where the drag started. While the left button is held, each mouse move captures the mouse,
 * records the current point, redoes the selection from scratch and redraws the box. On mouse up it
 * releases capture and removes itself from the canvas's adorner layer, so each drag needs a new
 * instance.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Zaltetec.Monitoring.Utility;

namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// 橡皮筋选择框：从按下点拖到当前点，框住的对象被选中，松开鼠标后移除自己
    /// </summary>
    public class RubberbandAdorner : Adorner
    {
        private Point? startPoint;
        private Point? endPoint;
        private Pen rubberbandPen;
        private DesignerCanvas designerCanvas;

        public RubberbandAdorner(DesignerCanvas designerCanvas, Point? dragStartPoint)
            : base(designerCanvas)
        {
            this.designerCanvas = designerCanvas;
            this.startPoint = dragStartPoint;
            this.rubberbandPen = new Pen(Brushes.LightSlateGray, 1);
            // Dashes and gaps are 2 pen widths long, and the pattern starts with an offset of 1.
            this.rubberbandPen.DashStyle = new DashStyle(new double[] { 2 }, 1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!this.IsMouseCaptured)
                {
                    this.CaptureMouse();
                }

                this.endPoint = e.GetPosition(this);
                this.UpdateSelection();
                this.InvalidateVisual();
            }
            else if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }

            // Marking the event handled keeps the canvas underneath from also processing the drag.
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.designerCanvas);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(this);
            }

            e.Handled = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // 透明底色使选择框能收到鼠标移动
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(this.RenderSize));

            if (this.startPoint.HasValue && this.endPoint.HasValue)
            {
                // Rect built from two corner points is normalised, so dragging up or to the left
                // still gives a positive-size box.
                dc.DrawRectangle(Brushes.Transparent, this.rubberbandPen, new Rect(this.startPoint.Value, this.endPoint.Value));
            }
        }

        /// <summary>
        /// 完全框住的对象选中，其余取消选中
        /// </summary>
        private void UpdateSelection()
        {
            Rect rubberBand = new Rect(this.startPoint.Value, this.endPoint.Value);
            foreach (UIElement element in this.designerCanvas.Children)
            {
                // Children whose DataContext is not an IMovableItem are ignored and keep their
                // current selection state.
                var item = (element as FrameworkElement).DataContext as IMovableItem;
                if (item == null)
                {
                    continue;
                }

                // The element's visual content bounds are mapped into canvas coordinates so they
                // can be compared with the box.
                Rect itemBounds = element.TransformToAncestor(this.designerCanvas).TransformBounds(VisualTreeHelper.GetDescendantBounds(element));
                // Contains needs the whole item inside the box, so a partly covered item is
                // deselected on every move.
                item.Isselected = rubberBand.Contains(itemBounds);
            }
        }
    }
}
