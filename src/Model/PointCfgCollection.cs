using System;
using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.Model
{
    public class PointCfg
    {
        public PointCfg()
        {
        }
        /// <summary>
        /// 索引
        /// </summary>
        public int index;
        /// <summary>
        /// 点名 列ID
        /// </summary>
        public string name;
        /// <summary>
        /// 单位
        /// </summary>
        public string unit;
        /// <summary>
        /// 类型 数值或字符
        /// </summary>
        public Int16 type;
    }
    public class PointCfgCollection
    {
        public PointCfgCollection()
        {
        }

        /// <summary>
        /// The constructor leaves this list null until it is assigned.
        /// </summary>
        public List<PointCfg> Pointcfgs { get; set; }
    }
}
