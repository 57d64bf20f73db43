/*
 * Point whose raw range is the full signed 32-bit range. Display and scaling are inherited
 * unchanged from the base class.
 */
using System;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.HWChannel
{
    [Serializable]
    public class VerPoint : ParaPointBase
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
