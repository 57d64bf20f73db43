/*
 * Configuration containers for data points. SinglePointCfg identifies one point by device address,
 * group index and parameter index, and PointListCfg groups such points. PointsConfig holds
 * parallel name and unit lists plus dictionaries of point lists, in two matching sets, one plain
 * and one prefixed Adapter.
 */
using Zaltetec.Monitoring.Utility.ViewModel;
using System;
using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.Model
{
    public class SinglePointCfg
    {
        public SinglePointCfg(byte device, UInt16 group, UInt16 idx)
        {
            DeviceAddress = device;
            GroupIdx = group;
            ParamIdx = idx;
        }
        public byte DeviceAddress { get; set; }
        public UInt16 GroupIdx { get; set; }
        public UInt16 ParamIdx { get; set; }
        /// <summary>
        /// Not set by the constructor, so it starts false.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Packs the three indexes into one number: device 3, group 2, index 5 gives 30205. The
        /// codes differ only while GroupIdx and ParamIdx both stay below 100.
        /// </summary>
        public override int GetHashCode()
        {
            return DeviceAddress * 10000 + GroupIdx * 100 + ParamIdx;
        }


    }

    public class PointsConfig
    {
        /// <summary>
        /// Every collection is created here, so callers can add to it straight away; the public
        /// setters can still replace any of them.
        /// </summary>
        public PointsConfig()
        {
            PointNames = new List<string>();
            PointNameList = new List<string>();
            PointNameNoUnits = new List<string>();
            PointUnits = new List<string>();
            // PointListDic is keyed by int, while AdapterListDic below is keyed by UInt32.
            PointListDic = new Dictionary<int, PointListCfg>();


            AdapterPointNames = new List<string>();
            AdapterPointNameList = new List<string>();
            AdapterPointNameNoUnits = new List<string>();
            AdapterPointUnits = new List<string>();
            AdapterListDic = new Dictionary<uint, PointListCfg>();
        }
        public List<string> PointNames { get; set; }
        public List<string> PointNameList { get; set; }
        public List<string> PointNameNoUnits { get; set; }
        public List<string> PointUnits { get; set; }
        public Dictionary<int, PointListCfg> PointListDic { get; set; }
        public List<string> AdapterPointNames { get; set; }
        public List<string> AdapterPointNameList { get; set; }
        public List<string> AdapterPointNameNoUnits { get; set; }
        public List<string> AdapterPointUnits { get; set; }
        public Dictionary<UInt32, PointListCfg> AdapterListDic { get; set; }
    }

    public class PointListCfg
    {
        public PointListCfg()
        {
            Points = new List<SinglePointCfg>();
        }


        public List<SinglePointCfg> Points { get; set; }

    }
}
