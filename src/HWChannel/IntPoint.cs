/*
 * Signed 16-bit point. It only narrows the raw range to -32768..32767, which InitMinMax uses when
 * no physical limits are configured.
 */
using System;

using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.HWChannel
{
    /// <summary>
    /// 有符号型数据
    /// </summary>
    [Serializable]
    public class IntPoint : ParaPointBase
    {
        public override double MAX
        {
            get { return 32767; }
        }
        public override double MIN
        {
            get { return -32768; }
        }
    }
}
