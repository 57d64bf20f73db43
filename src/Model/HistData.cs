/*
 * Holds the result of one history query: its start time, time span, requested and returned point
 * counts, and the list of per-point samples. Two lookup methods filter those samples by device id,
 * and by device and point id.
 */
using System;
using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.Model
{
    public class HistData
    {
        /// <summary>
        /// 查询的起始时间
        /// </summary>        
        public DateTime Starttime { get; set; }
        /// <summary>
        /// 查询的时间span，从起始时间开始计时，单位由上层使用者解析
        /// </summary>
        public TimeSpan DataSpan { get; set; }
        /// <summary>
        /// 请求的设备数量
        /// </summary>
        public int PointNum { get; set; }
        /// <summary>
        /// 查询的该时间段内的实际点数，上层可以用于确定是否发生了日志点丢失，或者重复
        /// </summary>
        public int RecordNum { get; set; }

        /// <summary>
        /// 返回的数据集合
        /// </summary>
        public List<SingleHistPointData> SinglePointDatas { get; set; }

        /// <summary>
        /// Scans every sample in order and returns a new list, empty when nothing matches.
        /// SinglePointDatas must be assigned first, or the loop throws.
        /// </summary>
        public List<SingleHistPointData> GetFanDatas(int deviceid)
        {
            List<SingleHistPointData> Ret = new List<SingleHistPointData>();

            foreach (SingleHistPointData ele in SinglePointDatas)
            {
                if (ele.HistPoint.InvID == deviceid)
                {
                    Ret.Add(ele);
                }
            }

            return Ret;
        }

        /// <summary>
        /// Returns the first sample whose device and point ids both match, or null when none does,
        /// so callers must check the result.
        /// </summary>
        public SingleHistPointData GetFanPointData(int deviceid, int pointid)
        {
            SingleHistPointData Ret = null;

            foreach (SingleHistPointData ele in SinglePointDatas)
            {
                if (ele.HistPoint.InvID == deviceid)
                {
                    if (ele.HistPoint.PointID == pointid)
                    {
                        Ret = ele;
                        break;
                    }
                }
            }

            return Ret;
        }
    }
}
