/*
 * Signed 32-bit point. Its raw range of Int32.MinValue..Int32.MaxValue feeds the default physical
 * limits set by InitMinMax.
 */
using System;

using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.HWChannel
{
    [Serializable]
    public class LongPoint : ParaPointBase
    {
        public override double MAX
        {
            get { return Int32.MaxValue; }
        }
        public override double MIN
        {
            get { return Int32.MinValue; }
        }
    }
}
