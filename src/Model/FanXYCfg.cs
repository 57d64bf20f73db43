/*
 * A serializable record that pairs a fan id byte with X and Y coordinates stored as doubles. All
 * three are plain get/set properties with no validation or change notification.
 */
using System;

namespace Zaltetec.Monitoring.View.Model
{
    [Serializable]
    public class FanXYCfg
    {
        private byte fanid;

        public byte Fanid
        {
            get { return fanid; }
            set { fanid = value; }
        }
        private double x;

        public double X
        {
            get { return x; }
            set { x = value; }
        }
        private double y;

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

    }
}
