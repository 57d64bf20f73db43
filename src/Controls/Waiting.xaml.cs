/*
 * Tips reads and writes the Text of the tipstext element directly, so it has no binding and raises
 * no change notification.
 */
using System.Windows.Controls;

namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// Waiting.xaml 的交互逻辑：忙碌时盖在页面上的覆盖层
    /// </summary>
    public partial class Waiting : UserControl
    {
        public Waiting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 覆盖层上显示的提示文字
        /// </summary>
        public string Tips
        {
            get { return tipstext.Text; }
            set { tipstext.Text = value; }
        }
    }
}
