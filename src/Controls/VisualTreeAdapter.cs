/*
 * Adapts a WPF DependencyObject to ILinqTree by asking VisualTreeHelper for its visual children
 * and parent on every call, so tree queries always see the current visual tree rather than a
 * stored copy.
 */
using System.Collections.Generic;
using Zaltetec.Monitoring.View.HWChannel;
using System.Windows.Media;
using System.Windows;

namespace Zaltetec.Monitoring.View.Controls
{
    public class VisualTreeAdapter : ILinqTree<DependencyObject>
    {
        private DependencyObject _item;

        public VisualTreeAdapter(DependencyObject item)
        {
            _item = item;
        }

        /// <summary>
        /// A lazy iterator: the child count is read when enumeration starts, not when Children is
        /// called.
        /// </summary>
        public IEnumerable<DependencyObject> Children()
        {
            int childcount = VisualTreeHelper.GetChildrenCount(_item);

            for (int i = 0; i < childcount; ++i)
            {
                yield return VisualTreeHelper.GetChild(_item, i);
            }
        }

        public System.Windows.DependencyObject Parent
        {
            get
            {
                return VisualTreeHelper.GetParent(_item);
            }
        }
    }
}
