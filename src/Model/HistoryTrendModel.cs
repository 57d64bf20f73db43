/*
 * Holds a trend channel's history points. The constructor ignores its argument, so HistoryPoints
 * stays null until it is assigned.
 */
using System.Collections.Generic;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 历史趋势图的通道
    /// </summary>
    public class HistoryTrendModel
    {
        public HistoryTrendModel(TrendView2Model tv2m)
        {
        }

        public List<TrendPoint> HistoryPoints { get; set; }
    }
}
