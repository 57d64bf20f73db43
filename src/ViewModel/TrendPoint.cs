/*
 * Small data types for the trend views: a channel that ties a device to one of its points, a
 * pickable point entry, the realtime play state, and the history query range.
 */
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 趋势图通道：设备和点序号
    /// </summary>
    public class TrendPoint
    {
        public FanModel Fan { get; set; }
        public int PointIdx { get; set; }

        /// <summary>
        /// 通道列表中显示"设备名:点名"
        /// </summary>
        public override string ToString()
        {
            // PointIdx indexes Fan.Points directly, so a null Fan or an index outside that list
            // throws here instead of giving placeholder text.
            return string.Format("{0}:{1}", Fan.Name, Fan.Points[PointIdx].PointName);
        }
    }

    /// <summary>
    /// 可选的趋势点
    /// </summary>
    public class UnSelectedTrendPoint
    {
        public string PointName { get; set; }
        public int PointIdx { get; set; }
    }

    /// <summary>
    /// 实时趋势运行状态
    /// </summary>
    public enum RealtimeTrendMode
    {
        Stop,
        Play,
        Pause
    }

    /// <summary>
    /// 历史趋势查询档位，数值即请求的nParamFreq：10秒、10分、1小时、2小时、6小时、1天
    /// </summary>
    public enum HistoryQueryGear : short
    {
        HourGear = 0,
        DayGear = 1,
        HalfMonthGear = 2,
        MonthGear = 3,
        SeasonGear = 4,
        YearGear = 5
    }
}
