/*
 * Unsigned 32-bit point. Its raw range of 0..UInt32.MaxValue feeds the default physical limits
 * computed by InitMinMax.
 */
using System;

using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.HWChannel
{
    // 无符号：四字节整型
    [Serializable]
    public class UInt32Point : ParaPointBase
    {
        public override double MAX
        {
            get { return UInt32.MaxValue; }
        }
        public override double MIN
        {
            get { return 0; }
        }
    }
}
