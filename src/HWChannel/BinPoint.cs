/*
 * Turns a 16-bit status word into alarm details, one per bit. InitOther reads a bit-description
 * element and sorts its bit entries by their index attribute, so list position i matches bit i. It
 * fills three parallel lists from them: text, severity and fault-guide file name. GetDetial then
 * walks the low 16 bits of the current reading and emits an AlarmDetail for each set bit that has
 * an entry in all three lists. The display text is the raw value in binary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.HWChannel
{
    [Serializable]
    public class BinPoint : ParaPointBase
    {
        /// <summary>
        /// Raw signed 16-bit bounds. InitMinMax divides these by Scale when the configuration gives
        /// no maxvalue or minvalue.
        /// </summary>
        public override double MAX
        {
            get { return 32767; }
        }
        public override double MIN
        {
            get { return -32768; }
        }

        /// <summary>
        /// Bit texts in index order. The list stays empty until InitOther runs, and GetDetial
        /// returns no details while it is empty.
        /// </summary>
        List<string> bitdesc = new List<string>();

        /// <summary>
        /// One severity per bit, 16 in all, each int.MinValue until InitOther replaces the list
        /// with the parsed level attributes.
        /// </summary>
        List<int> severities = new List<int> { int.MinValue, int.MinValue, 
                                           int.MinValue, int.MinValue,
                                           int.MinValue, int.MinValue,//5 
                                           int.MinValue, int.MinValue,
                                           int.MinValue, int.MinValue,
                                           int.MinValue, int.MinValue,
                                           int.MinValue, int.MinValue,
                                           int.MinValue, int.MinValue };

        List<string> bitfilename = new List<string>();

        /// <summary>
        /// 解析level
        /// </summary>
        /// <param name="level"></param>
        /// <returns>
        /// lrp定义
        /// 110~未投运
        /// 100~严重
        /// 90~故障1
        /// 80~故障2
        /// 70~故障3
        /// 60~告警1
        /// 50~告警2
        /// 40~告警3
        /// 30~告警4
        /// 20~提示
        /// </returns>
        private int ParseLevel(XAttribute level)
        {
            // Keeps the tens digit of the level below 100 and adds one: 60 gives 6 + 1 = 7, 20
            // gives 3, 100 gives 1 and 110 gives 2. A missing attribute returns int.MinValue at
            // once. An unparsable or non-positive value is set to int.MinValue before the
            // arithmetic.
            int result = 0;
            if (level == null)
            {
                return int.MinValue;
            }
            int.TryParse(level.Value, out result);
            if (result <= 0)
            {
                result = int.MinValue;
            }
            result = result % 100;
            return result / 10 + 1;
        }

        public override void InitOther(XElement element)
        {
            // This query is not guarded, so a missing bit-description element, or a bit without
            // index or text, throws out of InitOther before the other lists are read.
            IEnumerable<string> q1 = from serverInfo in
                                         element.Element("bit-description").Descendants("bit")
                                     orderby int.Parse(serverInfo.Attribute("index").Value)
                                     select serverInfo.Attribute("text").Value;
            bitdesc = q1.ToList<string>();

            try
            {
                IEnumerable<string> q3 = from serverInfo in
                                             element.Element("bit-description").Descendants("bit")
                                         orderby int.Parse(serverInfo.Attribute("index").Value)
                                         select (serverInfo.Attribute("faultguidefilename") != null) ? serverInfo.Attribute("faultguidefilename").Value : "";
                bitfilename = q3.ToList<string>();
            }
            catch
            {
                // Any failure while reading file names falls back to 16 empty names, one per bit.
                bitfilename = new List<string>() { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
            }

            try
            {
                // Severities are read only when the first bit carries a level attribute.
                // Otherwise, or on any exception, the default all-int.MinValue list is kept.
                if (element.Element("bit-description").Descendants("bit").ElementAt(0).Attribute("level") != null)
                {
                    IEnumerable<int> q2 = from serverInfo in
                                              element.Element("bit-description").Descendants("bit")
                                          orderby int.Parse(serverInfo.Attribute("index").Value)
                                          select ParseLevel(serverInfo.Attribute("level"));
                    severities = q2.ToList<int>();
                }
            }
            catch
            {

            }
        }
        protected override string GetChannelVlaue(uint value)
        {
            // Shows the raw value in binary, left-padded to 16 digits; 5 becomes 0000000000000101.
            return Convert.ToString(value, 2).PadLeft(16, '0'); // 转换为二进制字符串
        }

        public List<AlarmDetail> GetDetial()
        {
            List<AlarmDetail> result = new List<AlarmDetail>();
            // An invalid reading yields an empty list. Otherwise only the low 16 bits are
            // examined, so 0x0005 produces details for bits 0 and 2.
            if (UIntValue == ILLEGALVALUE)
            {
                return result;
            }
            ushort value = (ushort)UIntValue;
            for (int i = 0; i < 16; i++)
            {
                if ((bitdesc.Count <= 0))//排查fwpara中没有相关参数的情况
                {
                    return result;
                }

                // Bit i maps to index i in all three lists; a set bit with no entry in any of
                // them is skipped.
                if ((value & (1 << i)) != 0 && i < bitdesc.Count && i < severities.Count && i < bitfilename.Count)
                {
                    AlarmDetail detail = new AlarmDetail()
                    {
                        Desc = bitdesc[i],
                        Level = severities[i],
                        FileName = bitfilename[i]
                    };
                    result.Add(detail);
                }
            }
            return result;
        }
    }
}
