/*
 * Defines WPF control subclasses; DazzleWindow drops the system title bar and resizing, while the
 * button, tab and toggle types add no members of their own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zaltetec.Monitoring.Controls.Dazzle
{
    /// <summary>
    /// 无系统边框的窗口；拖动、最小化和关闭由使用者的按钮和事件处理
    /// </summary>
    public class DazzleWindow : Window
    {
        public DazzleWindow()
        {
            // Set in the constructor, so XAML or the caller can still change them afterwards.
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
        }
    }

    /// <summary>
    /// 按钮
    /// </summary>
    public class DazzleButton : Button
    {
    }

    /// <summary>
    /// 选项卡
    /// </summary>
    public class DazzleTabControl : TabControl
    {
    }

    /// <summary>
    /// 选项卡项
    /// </summary>
    public class DazzleTabItem : TabItem
    {
    }

    /// <summary>
    /// 开关按钮
    /// </summary>
    public class DazzleToggleButton : ToggleButton
    {
    }
}
