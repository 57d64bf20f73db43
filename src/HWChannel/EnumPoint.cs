/*
 * Displays a point by looking up its raw value in a table of texts read from the configuration's
 * enum-description element.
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
    public class EnumPoint : ParaPointBase
    {
        Dictionary<uint, string> enumvalue = new Dictionary<uint, string>();

        public override double MAX
        {
            get { return short.MaxValue; }
        }
        public override double MIN
        {
            get { return short.MinValue; }
        }

        public override void InitOther(XElement element)
        {
            var q = from serverInfo in
                        element.Element("enum-description").Descendants("enum")
                    select new { Value = serverInfo.Attribute("value").Value, Text = serverInfo.Attribute("text").Value };
            // Each value attribute must parse as an unsigned integer and be unique, because
            // ToDictionary throws on a duplicate key.
            enumvalue = q.ToDictionary(c => uint.Parse(c.Value), c => c.Text);
        }

        protected override string GetChannelVlaue(uint value)
        {
            // Checks the stored reading rather than the argument. A raw value with no table entry
            // is shown as 未知: followed by the number, for example 未知:7.
            if (UIntValue == ILLEGALVALUE)
            {
                return "---";
            }
            if (enumvalue.ContainsKey(value))
                return enumvalue[value];
            return String.Format("未知:{0}", value);
        }

    }
}
