/*
 * Plain data holder that pairs a one-byte fan identifier with a display name; the name starts as
 * an empty string rather than null, and neither setter checks its input.
 */
using System;

namespace Zaltetec.Monitoring.View.Model
{
    public class FanCfg
    {
        /// <summary>
        /// 风场风机编号
        /// </summary>
        private Byte fanid;

        /// <summary>
        /// 风机编号
        /// </summary>
        public Byte Fanid
        {
            get { return fanid; }
            set { fanid = value; }
        }

        private string name = string.Empty;

        /// <summary>
        /// 风机名称
        /// </summary>
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
