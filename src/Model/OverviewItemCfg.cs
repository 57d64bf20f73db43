namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// Position of one fan on the overview image, in X and Y coordinates.
    /// </summary>
    public class OverviewItemCfg
    {
        /// <summary>
        /// 风机ID
        /// </summary>
        private int fanid;

        /// <summary>
        /// X轴坐标
        /// </summary>
        private int x;

        /// <summary>
        /// Y轴坐标
        /// </summary>
        private int y;
    }
}
