using System.Windows.Controls;

namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// 趋势图的播放/停止按钮
    /// </summary>
    public class TrendButton : Button
    {
    }
}
