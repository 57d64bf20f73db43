
/*
 * Plain data holders for history queries. HistPointDef names one indicator of one unit by two byte
 * IDs, and SingleHistPointData pairs such a definition with its array of values. TrendViewModel
 * builds lists of HistPointDef to request history from the provider.
 */
namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 单一指标（历史数据）
    /// </summary>
    public class HistPointDef
    {
        /// <summary>
        /// Both IDs are bytes, so a caller casting an int above 255 in the default unchecked
        /// context wraps it; for example, 300 becomes 44.
        /// </summary>
        private byte invID;
        /// <summary>
        /// 机组编号
        /// </summary>
        public byte InvID 
        {
            get { return invID; }
            set { invID = value; }
        }
        private byte pointID;
        /// <summary>
        /// 指标编号
        /// </summary>
        public byte PointID
        {
            get { return pointID; }
            set { pointID = value; }
        }
    }

    /// <summary>
    /// 单一指标的历史数据；数据个数 为1分钟、10分钟、1小时、1天数据
    /// </summary>
    public class SingleHistPointData
    {
        private HistPointDef histPoint;
        /// <summary>
        /// 指标定义
        /// </summary>
        public HistPointDef HistPoint 
        {
            get { return histPoint; }
            set { histPoint = value; }
        }
        /// <summary>
        /// Per the type's summary, the length depends on the sampling granularity (1 minute, 10
        /// minutes, 1 hour or 1 day); nothing here enforces a length.
        /// </summary>
        private double[] datas;
        /// <summary>
        /// 数据列表
        /// </summary>
        public double[] Datas 
        {
            get { return datas; }
            set { datas = value; }
        }
    }
}
