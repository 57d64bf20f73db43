/*
 * Unsigned 16-bit point. Its raw range of 0..65535, equal to the base default, is used for the
 * fallback limits in InitMinMax.
 */
using System;

using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.HWChannel
{
    /// <summary>
    /// 无符号整型数据
    /// </summary>
    [Serializable]
    public class UIntPoint : ParaPointBase
    {
        public override double MAX
        {
            get { return 65535; }
        }
        public override double MIN
        {
            get { return 0; }
        }
    }
}
