/*
 * Holds small shared definitions: a two-string diagnosis text, a selection flag for movable items
 * and the point-list kind value.
 */
namespace Zaltetec.Monitoring.Utility
{
    /// <summary>
    /// 诊断结果文本：摘要和详细说明
    /// </summary>
    public class DiagnosisTxt
    {
        public string resume { get; set; }
        public string detail { get; set; }
    }

    /// <summary>
    /// 可拖动的界面项
    /// </summary>
    public interface IMovableItem
    {
        bool Isselected { get; set; }
    }
}

namespace Zaltetec.Monitoring.Utility.CommDefine
{
    /// <summary>
    /// 点表种类：1为适配器点表
    /// </summary>
    public enum AdapterListFlag : uint
    {
        AdapterdList = 1
    }
}
