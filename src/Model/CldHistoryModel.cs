/*
 * Plain record for one history row, with every field held as a string. The setters raise no change
 * notification, so later changes do not reach bound views.
 */
using System;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 变桨拆柜历史数据
    /// </summary>
    public class CldHistoryModel : ViewModelBase
    {
        public string Index { get; set; }
        public string PlantName { get; set; }
        public string FanNumber { get; set; }
        public string MaintainReason { get; set; }
        public string Status { get; set; }
        public string PersonliableName { get; set; }
        public string SubmitTime { get; set; }
        public string LastDealTime { get; set; }
    }
}
