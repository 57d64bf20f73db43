/*
 * An adorner that places a single PromptChrome visual over the element it decorates, with that
 * element as the chrome's DataContext so the chrome can bind to it.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;

namespace Zaltetec.Monitoring.View.Controls
{
    internal class PromptAdorner : Adorner
    {
        private PromptChrome _chrome;
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        public PromptAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _chrome = new PromptChrome();
            _chrome.DataContext = adornedElement;
            AddVisualChild(_chrome);
        }

        /// <summary>
        /// The index is ignored because there is exactly one child, matching VisualChildrenCount.
        /// </summary>
        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return _chrome;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The chrome receives the whole arrange area, so it covers the adorned element.
            _chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
        public PromptChrome Chrome
        {
            get { return _chrome; }
        }
    }
}
