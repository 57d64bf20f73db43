using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// Overview picture settings: the image data, its size, and where each fan is drawn.
    /// </summary>
    public class OverviewCfg
    {
        /// <summary>
        /// 图片字节流
        /// </summary>
        private byte[] imagebyte;

        /// <summary>
        /// 图片宽度
        /// </summary>
        private int width;

        /// <summary>
        /// 图片宽度
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// 图片高度
        /// </summary>
        private int height;

        /// <summary>
        /// 图片高度
        /// </summary>
        public int Heighth
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// 总览风机
        /// </summary>
        private List<OverviewItemCfg> overviewitems;

        /// <summary>
        /// 总览风机
        /// </summary>
        public List<OverviewItemCfg> Overviewitems
        {
            get { return overviewitems; }
            set { overviewitems = value; }
        }
    }
}
