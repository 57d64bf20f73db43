/*
 * Holds the data for a parameter column header: a name and a unit. ToString joins them as
 * name(unit), so "Speed" and "rpm" give "Speed(rpm)", and it returns only the name when the unit
 * is null or empty.
 */
namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// 参数表的两行列头：第一行名称，第二行单位(显示模板见App.xaml)
    /// </summary>
    public class TwoLinesHeader
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ParaName { get; set; }

        /// <summary>
        /// 参数单位
        /// </summary>
        public string ParaUnit { get; set; }

        /// <summary>
        /// 与点位名称列表(TcpProvider.GetPoints)同样的写法："名称(单位)"，无单位时只有名称
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(this.ParaUnit) ? this.ParaName : string.Format("{0}({1})", this.ParaName, this.ParaUnit);
        }
    }
}
