/*
 * Point for invalid data: whatever the raw value, the display text is ---, in place of the base
 * numeric formatting.
 */
using System;

using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.HWChannel
{
    /// <summary>
    /// 无效数据
    /// </summary>
    [Serializable]
    public class NullPoint : ParaPointBase
    {
        protected override string GetChannelVlaue(uint value)
        {
            return "---";
        }
    }
}
