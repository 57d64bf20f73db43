/*
 * The FanModel becomes this marker's DataContext, and Canvas.Left/Top are bound two-way to its
 * CanvasX/CanvasY. Placing the marker on the canvas writes its position back to the model, and
 * position changes that the model reports move the marker.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// 分布图上的风机标记：状态图片和名称，位置取风机的CanvasX/CanvasY
    /// </summary>
    public partial class Fan2 : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fan">风机模型</param>
        public Fan2(FanModel fan)
        {
            InitializeComponent();
            this.DataContext = fan;
            // 双向绑定：拖动时直接设置Canvas.Left/Top也不会断开绑定
            this.SetBinding(Canvas.LeftProperty, new Binding("CanvasX") { Mode = BindingMode.TwoWay });
            this.SetBinding(Canvas.TopProperty, new Binding("CanvasY") { Mode = BindingMode.TwoWay });
        }
    }
}
