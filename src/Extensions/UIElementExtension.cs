/*
 * Adds extension methods that walk WPF element trees upward, one through the visual tree and one
 * through TreeView item containers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Zaltetec.Monitoring.View.Extensions
{
    public static class UIElementExtension
    {
        /// <summary>
        /// 查找特定类型的父对象
        /// </summary>
        /// <param name="vs"></param>
        /// <param name="targettype"></param>
        /// <returns></returns>
        public static FrameworkElement FindParent(this FrameworkElement vs, Type targettype)
        {
            // The search starts at the visual parent, so the element itself never matches. Null is
            // returned when the root is passed without a match.
            var parent = VisualTreeHelper.GetParent(vs);
            while (parent != null)
            { 
                // A match is the exact target type or any subclass of it.
                if(parent.GetType().IsSubclassOf(targettype) || parent.GetType()==targettype)
                {
                    return parent as FrameworkElement;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// 树节点的层级：根节点为0
        /// </summary>
        public static int GetDepth(this TreeViewItem item)
        {
            int depth = 0;
            // Each step up to an enclosing TreeViewItem adds one. The loop stops at the TreeView
            // itself, which is not a TreeViewItem, so root items get 0 and their children get 1.
            while ((item = ItemsControl.ItemsControlFromItemContainer(item) as TreeViewItem) != null)
            {
                depth++;
            }
            return depth;
        }
    }
}
