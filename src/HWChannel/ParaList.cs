/*
 * Builds the views a monitoring client needs for one product: parameter points, adapter points,
 * event descriptions, and fault and low-voltage ride-through (LVRT) waveform channel settings.
 * Each comes from XML byte buffers held in CldTcpProvider.Instance.ParamListBuffer. A constructor
 * first fills producttype from the fan-type text and the protocol version. Every later buffer
 * lookup scans the buffer dictionary for the key whose EqualTo(producttype) matches, then picks a
 * numbered slot, so producttype must be set before any of these members run. Point lists are built
 * eagerly in the constructors. Event maps and waveform channels are built lazily on first access
 * and cached per instance, while the two placeholder lists are static and shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;

using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.Utility;

namespace Zaltetec.Monitoring.View.HWChannel
{
    public class ParaList
    {
        /// <summary>
        /// Filled by the constructors and used as the match key for every ParamListBuffer lookup
        /// below. If the fan-type text matches none of the known products, BigType and SmallType
        /// keep whatever defaults ProductType gives them.
        /// </summary>
        public ProductType producttype = new ProductType();///< 产品类型,对应软件版本，如风能-双馈
        
        private string path = string.Empty;
        private static string[] devicepaths = { string.Empty, "ParamList_Rec.dll", "ParamList_Inv.dll", "ParamList_Intf.dll","EventLog_Rec.dll", 
            "EventLog_Inv.dll","EventLog_Intf.dll","FaultLogChannel_Rec.dll","FaultLogChannel_Inv.dll","FaultLogChannel_Intf.dll"
            ,"EventLog.dll","FaultLogChannel.dll"};  ///< 设备路径
        /// <summary>
        /// Index 0 is empty so that device addresses 1 to 3 index this array directly. Its length
        /// of 4 also bounds the device loops in EventMap, FaultChanels and LvrtChanels.
        /// </summary>
        public static string[] devicenames = { string.Empty, "网侧", "机侧","外围接口" }; ///< 设备名称
        private List<ParaPointBase> points = null; ///< 点表
        private List<ParaPointBase> adapterpoints = null; ///< 适配器参数

        private static string[] adapterpaths = { string.Empty, "ParamList_Server.dll" }; ///< 适配器路径
        ///<< 空适配器点,适配器未接入时用于填充显示
        private static List<ParaPointBase> nulladapterpoints = null;
        ///<< 空点,从服务器配置文件中获取的该类产品的点列表
        ///<< (不记录实时点值)
        private static List<ParaPointBase> nullpoints = null;

        /// <summary>
        /// Sets BigType and SmallType from the parsed fan-type text and formats the protocol
        /// version. It then builds the product point list, which is left null when there is no
        /// configuration for that protocol number.
        /// </summary>
        public ParaList(stFanType version) ///< 云端数据
        {
            // The branches are tested in order with Contains, so the first product name found in
            // the parsed text decides the type.
            var ee = HopeTools.ParseFanType(version.FanType);

            if (ee.Contains("风能双馈"))
            {
                producttype.BigType = "WindPower";
                producttype.SmallType = "DFIG";
            }
            else if (ee.Contains("风能全功率"))
            {
                producttype.BigType = "WindPower";
                producttype.SmallType = "FP";
            }
            else if (ee.Contains("太阳能"))
            {
                producttype.BigType = "Solar";
                producttype.SmallType = "PVInverter";
            }


            // Splits ProtocolVer into three fields: bits 20 and up (masked to 12 bits), bits 10 to
            // 19, and bits 0 to 9. Each field is printed as three digits. Example:
            // (2<<20)|(5<<10)|7 = 2102279 gives "002.005.007".
            producttype.Protocol = string.Format("{0:000}.{1:000}.{2:000}",
                (version.ProtocolVer >> 20) & 0xfff,
                (version.ProtocolVer >> 10) & 0x3ff,
                (version.ProtocolVer >> 00) & 0x3ff);

            ///< 读配置点表格式
            points = CreateParaPoint(TcpProvider.Instance.PointsConfig, version.ProtocolVer);
        }


        /// <summary>
        /// Does work only when n is 1. In that case it fills the product type with an empty
        /// SmallType and builds the adapter point list. For any other n, producttype stays at its
        /// defaults and AdapterPoints stays null. Points is never set by this constructor.
        /// </summary>
        public ParaList(stFanType version, uint n) /// < 云端 数据
        {
            if (1 == n)
            {
                var ee = HopeTools.ParseFanType(version.FanType);

                if (ee.Contains("风能双馈"))
                {
                    producttype.BigType = "WindPower";
                    producttype.SmallType = "";
                }
                else if (ee.Contains("风能全功率"))
                {
                    producttype.BigType = "WindPower";
                    producttype.SmallType = "";
                }
                else if (ee.Contains("太阳能"))
                {
                    producttype.BigType = "Solar";
                    producttype.SmallType = "";
                }


                producttype.Protocol = string.Format("{0:000}.{1:000}.{2:000}",
                    (version.ProtocolVer >> 20) & 0xfff,
                    (version.ProtocolVer >> 10) & 0x3ff,
                    (version.ProtocolVer >> 00) & 0x3ff);

                // The adapter dictionary is keyed by an unsigned protocol number, unlike the
                // product point dictionary, hence the cast.
                adapterpoints = CreateAdapterParaPoint(TcpProvider.Instance.PointsConfig, (uint)version.ProtocolVer);
            }
        }



        /// <summary>
        /// 通用参数生成器
        /// </summary>
        public static ParaPointBase CreateParaPoint(XElement element)
        {
            // An unknown format leaves p null, so the InitBasic call below throws a
            // NullReferenceException. Callers catch this per device group.
            ParaPointBase p = null;
            // Maps the format attribute to a point class. bin, bin16, bin8 and bin32 all give
            // BinPoint. int and int16 give IntPoint, uint and uint16 give UIntPoint, and uint32
            // gives UInt32Point. int32 and long give LongPoint, and ver gives VerPoint. An element
            // without a format attribute throws before the switch.
            switch (element.Attribute("format").Value)
            {
                case "enum"://枚举
                    {
                        p = new EnumPoint();
                        break;
                    }
                case "bin"://bit
                case "bin16":
                    {
                        p = new BinPoint();
                        break;
                    }
                case "bin8"://bit8
                case "bin32":
                    {
                        p = new BinPoint();
                        break;
                    }
                case "int":
                case "int16"://整数
                    {
                        p = new IntPoint();
                        break;
                    }
                case "uint":
                case "uint16"://无符号整数
                    {
                        p = new UIntPoint();
                        break;
                    }
                case "uint32":
                    {
                        p = new UInt32Point();
                        break;
                    }
                case "int32":
                case "long"://长整数
                    {
                        p = new LongPoint();
                        break;
                    }
                case "ver":
                    {
                        p = new VerPoint();
                        break;
                    }
            }
            // Every created point goes through the same three initializers, in this order, on the
            // XML element it was matched to.
            p.InitBasic(element);
            p.InitMinMax(element);
            p.InitOther(element);
            return p;
        }

        ///< 服务器配置文件中的点名称+空值格式的参数列表
        public static List<ParaPointBase> Nulladapterpoints
        {
            get
            {
                // Built once per process and shared by all instances. If PointsConfig is null on
                // first access, an empty list is cached, and it is not rebuilt later because the
                // field is no longer null.
                if (nulladapterpoints == null)
                {
                    nulladapterpoints = CreateNullAdapterParaPoint();
                }
                return nulladapterpoints;
            }
        }

        /// <summary>
        /// 服务器配置文件中的点名称+空值格式的参数列表
        /// </summary>
        public static List<ParaPointBase> CreateNullAdapterParaPoint()
        {
            if (TcpProvider.Instance.PointsConfig == null)
                return new List<ParaPointBase>();

            List<ParaPointBase> paras = new List<ParaPointBase>();
            // AdapterPointNames, AdapterPointNameNoUnits and AdapterPointUnits are read with the
            // same index. The two TcpProvider lists must therefore hold at least as many entries
            // as AdapterPointNames, or this loop throws.
            for (int i = 0; i < TcpProvider.Instance.PointsConfig.AdapterPointNames.Count; i++)
            {
                // A bare ParaPointBase carries only names and a unit, with no format or value. It
                // serves as a display placeholder.
                ParaPointBase p = new ParaPointBase();
                p.Alias = TcpProvider.Instance.PointsConfig.AdapterPointNames[i];

                p.PointName = TcpProvider.Instance.AdapterPointNameNoUnits[i];
                p.PointUnit = TcpProvider.Instance.AdapterPointUnits[i];
                paras.Add(p);
            }
            return paras;
        }

        ///< 服务器配置文件中的点名称+空值格式的参数列表
        public static List<ParaPointBase> Nullpoints
        {
            get
            {
                // Same lazy, process-wide caching as Nulladapterpoints. An empty list cached while
                // the configuration was missing stays cached.
                if (nullpoints == null)
                {
                    nullpoints = CreateNullParaPoint();
                }
                return nullpoints;
            }
        }

        /// <summary>
        /// 服务器配置文件中的点名称+空值格式的参数列表
        /// </summary>
        public static List<ParaPointBase> CreateNullParaPoint()
        {
            if (TcpProvider.Instance.PointsConfig == null)
                return new List<ParaPointBase>();

            List<ParaPointBase> paras = new List<ParaPointBase>();
            // PointNames, PointNameNoUnits and PointUnits are treated as parallel lists indexed by
            // the same position.
            for (int i = 0; i < TcpProvider.Instance.PointsConfig.PointNames.Count; i++)
            {
                ParaPointBase p = new ParaPointBase();
                p.Alias = TcpProvider.Instance.PointsConfig.PointNames[i];

                p.PointName = TcpProvider.Instance.PointNameNoUnits[i];
                p.PointUnit = TcpProvider.Instance.PointUnits[i];
                paras.Add(p);
            }
            return paras;
        }
         

        ///<< 结合服务器点序，生产点列表,协议用
        /// <summary>
        /// 以产品协议号生成参数列表
        /// </summary>
        /// <param name="cfgs">服务器点序列表</param>
        /// <param name="idx">协议号</param>
        /// <returns>参数列表</returns>
        public List<ParaPointBase> CreateParaPoint(PointsConfig cfgs, int idx)
        {
            // Returns null when there is no configuration or no point list for this protocol
            // number.
            if (cfgs == null || !cfgs.PointListDic.ContainsKey(idx))
                return null;

            // Groups the configured points by device address. Each non-255 group reads its own XML
            // buffer from the device's slot.
            var arrground = (from cfg in cfgs.PointListDic[idx].Points group cfg by cfg.DeviceAddress);

            // The result array follows the server configuration order, not the grouping order. Any
            // slot whose group was skipped or failed stays null in the returned list.
            ParaPointBase[] paras = new ParaPointBase[cfgs.PointListDic[idx].Points.Count];
            // Counts the XML groups parsed to the end. Groups with address 255 are not counted, so
            // a configuration holding only such points returns null.
            byte j = 0;
            foreach (var groundpoint in arrground)
            {
                // Points at address 255 become BinPoint with only their configuration attached. No
                // XML is read for them.
                if (groundpoint.Key == 255)//开关量，485协议，17代协议专有
                {
                    foreach (SinglePointCfg pcf in groundpoint)
                    {
                        ParaPointBase p = new BinPoint();
                        p.PointCfg = pcf;
                        // Finds the first configuration entry with the same address, group and
                        // parameter index. If the configuration holds duplicates, they all land in
                        // the first slot and the later slots stay null.
                        int i = cfgs.PointListDic[idx].Points.FindIndex(cf => cf.DeviceAddress == pcf.DeviceAddress 
                            && cf.GroupIdx == pcf.GroupIdx && cf.ParamIdx == pcf.ParamIdx);
                        paras[i] = p;
                    }
                }
                else
                {
                    try
                    {
                        byte[] streambytes = null;
                        // The buffer slot is the device address minus one, so address 1 reads slot
                        // 0 and address 3 reads slot 2. Address 0 gives a negative index, and the
                        // exception is caught below for that group only.
                        foreach (var items in CldTcpProvider.Instance.ParamListBuffer)
                        {
                            if (items.Key.EqualTo(producttype))
                            {
                                streambytes = CldTcpProvider.Instance.ParamListBuffer[items.Key][(int)groundpoint.Key - 1];
                                break;
                            }
                        }
                        // No buffer for this product means the whole group is skipped and not
                        // counted in j.
                        if (streambytes == null)
                            continue;

                        // A one-byte buffer is treated the same as no buffer.
                        if (streambytes.Length == 1)
                            continue;

                        MemoryStream stream = new MemoryStream(streambytes);

                        XDocument xdoc = XDocument.Load(stream);

                        foreach (SinglePointCfg pcf in groundpoint)
                        {
                            // Matches param elements whose group and id attributes equal the
                            // configured indices written as decimal strings. A param element
                            // missing either attribute throws and abandons the rest of the group.
                            var results = from serverInfo in xdoc.Descendants("params").Descendants("ParamList").Descendants("param")
                                          where serverInfo.Attribute("group").Value == pcf.GroupIdx.ToString() 
                                          && serverInfo.Attribute("id").Value == pcf.ParamIdx.ToString()
                                          select serverInfo;

                            ParaPointBase p = null;
                            // An unmatched parameter still gets a slot, as a NullPoint, and a
                            // fatal log entry. The logged protocol is idx shifted right by 20,
                            // i.e. only its top field.
                            if (results.Count() == 0)
                            {
                                p = new NullPoint();
                                string logstring = string.Format("没有找到deviceid={0},groupid={1},id={2}, protocal={3}",
                                    (int)groundpoint.Key, pcf.GroupIdx, pcf.ParamIdx, idx >> 20);
                                SingletonLogger.Instance.Fatal(logstring);
                            }
                            else
                            {
                                // When several param elements match, only the first is used.
                                p = CreateParaPoint(results.ElementAt(0));
                            }

                            //  string.Empty, "网侧", "机侧","外围接口" 
                            p.PointCfg = pcf;
                            p.DeviceID = pcf.DeviceAddress;
                            // A device address above 3 throws IndexOutOfRangeException here, and
                            // the group's catch handles it.
                            p.DeviceName = devicenames[pcf.DeviceAddress];
                            int i = cfgs.PointListDic[idx].Points.FindIndex(cf => cf.DeviceAddress == pcf.DeviceAddress
                            && cf.GroupIdx == pcf.GroupIdx && cf.ParamIdx == pcf.ParamIdx);//服务配置列表

                            ///< 添加参数信息到点
                            if (i < cfgs.PointNames.Count)
                            {
                                // Names come from the server configuration only when the point's
                                // index is within PointNames. Beyond that, the point keeps what
                                // CreateParaPoint set from the XML.
                                p.Alias = cfgs.PointNames[i];

                                p.PointName = TcpProvider.Instance.PointNameNoUnits[i];
                                p.PointUnit = TcpProvider.Instance.PointUnits[i];
                            }
                            paras[i] = p;
                        }

                        // Reached only when the whole group finished without an exception.
                        j++;
                    }
                    catch (Exception ex)
                    {
                        // After a failure, points already placed from this group remain in the
                        // array, and processing continues with the next group.
                        SingletonLogger.Instance.Fatal(ex.Message);
                        SingletonLogger.Instance.Debug(ex.StackTrace);
                    }
                }
            }
            if (j == 0)
                return null;
            return paras.ToList();
        }

        ///<< 结合服务器点序，生产点列表，不保存
        /// <summary>
        /// 以适配器协议号生成参数列表
        /// </summary>
        /// <param name="cfgs">服务器点序列表</param>
        /// <param name="idx">协议号</param>
        /// <returns>参数列表</returns>
        public List<ParaPointBase> CreateAdapterParaPoint(PointsConfig cfgs, uint idx)
        {
            // Builds the adapter point list from slot 0 of the matching product buffer, following
            // the configured adapter point order.
            if (!cfgs.AdapterListDic.ContainsKey(idx))
                return null;
            ParaPointBase[] paras = new ParaPointBase[cfgs.AdapterListDic[idx].Points.Count];

            try
            {
                byte[] streambytes = null;
                // There is no break, so if several keys match producttype, the last one in
                // enumeration order wins.
                foreach (var items in CldTcpProvider.Instance.ParamListBuffer)
                {
                    if (items.Key.EqualTo(producttype))
                    {
                        streambytes = CldTcpProvider.Instance.ParamListBuffer[items.Key][0];
                    }
                }
                // Unlike the product list, a missing or one-byte buffer makes the whole adapter
                // list null.
                if (streambytes == null)
                    return null;

                if (streambytes.Length == 1)
                    return null;

                MemoryStream stream = new MemoryStream(streambytes);

                XDocument xdoc = XDocument.Load(stream);

                int ln = cfgs.AdapterListDic[idx].Points.Count;

                ///< 以点列表的顺序来读取配置文件
                foreach (SinglePointCfg pcf in cfgs.AdapterListDic[idx].Points)
                {
                    // Uses the same group and id string match as the product points, but only
                    // within the single slot-0 document.
                    var results = from serverInfo in xdoc.Descendants("params").Descendants("ParamList").Descendants("param")
                                  where serverInfo.Attribute("group").Value == pcf.GroupIdx.ToString()
                                  && serverInfo.Attribute("id").Value == pcf.ParamIdx.ToString()
                                  select serverInfo;

                    ParaPointBase p = null;
                    if (results.Count() == 0)
                    {
                        p = new NullPoint();
                        string logstring = string.Format("没有找到deviceid={0},groupid={1},id={2}, protocal={3}",
                                pcf.DeviceAddress, pcf.GroupIdx, pcf.ParamIdx, idx >> 20);
                        SingletonLogger.Instance.Fatal(logstring);
                    }
                    else
                    {
                        // Only int-format adapter parameters can be built. Any other format
                        // throws, and the catch below turns that into a null list.
                        p = CreateAdapterParaPoint(results.ElementAt(0));
                    }

                    p.PointCfg = pcf;
                    // Adapter points get a device ID but no DeviceName.
                    p.DeviceID = pcf.DeviceAddress;

                    int i = cfgs.AdapterListDic[idx].Points.FindIndex(cf => cf.DeviceAddress == pcf.DeviceAddress
                    && cf.GroupIdx == pcf.GroupIdx && cf.ParamIdx == pcf.ParamIdx);//服务配置列表

                    ///< 添加参数信息到点
                    if (i < cfgs.AdapterPointNames.Count)
                    {
                        // Adapter names come from the adapter name lists only when the index is
                        // within AdapterPointNames.
                        p.Alias = cfgs.AdapterPointNames[i];

                        p.PointName = TcpProvider.Instance.AdapterPointNameNoUnits[i];
                        p.PointUnit = TcpProvider.Instance.AdapterPointUnits[i];
                    }
                    paras[i] = p;
                }
            }
            catch (Exception ex)
            {
                // Any exception discards the whole adapter list, not just one point.
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
                return null;
            }
            return paras.ToList();
        }

        /// <summary>
        /// Handles only the int format. Other formats leave p null and throw at the next call. It
        /// uses AdapterInitBasic in place of InitBasic.
        /// </summary>
        public static ParaPointBase CreateAdapterParaPoint(XElement element) ///< 通用参数生成器
        {
            ParaPointBase p = null;
            switch (element.Attribute("format").Value)
            {
                case "int":
                    {
                        p = new IntPoint();
                        break;
                    }
            }
            p.AdapterInitBasic(element);
            p.InitMinMax(element);
            p.InitOther(element);
            return p;
        }
       

        /// <summary>
        /// 获取产品参数定义表中点列表
        /// </summary>
        public List<ParaPointBase> Points
        {
            get
            {
                // May be null: the second constructor never sets it, and CreateParaPoint returns
                // null when nothing was parsed.
                return points;
            }
        }

        /// <summary>
        /// 获取适配器点参数列表
        /// </summary>
        public List<ParaPointBase> AdapterPoints
        {
            get
            {
                // Null unless the second constructor ran with n equal to 1 and the adapter buffer
                // parsed without error.
                return adapterpoints;
            }
        }

        //事件提示信息和与事件名称映射
        private Dictionary<int, EventDes>[] eventMap = null;
        ///<< 获取事件定义
        public Dictionary<int, EventDes>[] EventMap
        {
            get
            {
                // Built once per instance as an array of four dictionaries indexed by device
                // number. Index 0 is always an empty dictionary.
                if (eventMap == null)
                {
                    eventMap = new Dictionary<int, EventDes>[devicenames.Length];
                    for (int i = 0; i < devicenames.Length; i++)
                    {
                        eventMap[i] = ReadEventMapfromFile(i);
                    }
                }
                return eventMap;
            }
        }
        public Dictionary<int, EventDes> ReadEventMapfromFile(int i)
        {
            Dictionary<int, EventDes> tmpDic = new Dictionary<int, EventDes>();
            // Device 0 has no event file and always yields an empty dictionary.
            if (i != 0)
            {
                byte[] streambytes = null;
                foreach (var items in CldTcpProvider.Instance.ParamListBuffer)
                {
                    if (items.Key.EqualTo(producttype))
                    {
                        // For a single-solar server every device reads slot 9, so devices 1 to 3
                        // get identical maps. Otherwise device i reads slot i+2. With no break,
                        // the last matching key wins.
                        if (TcpProvider.Instance.PresentServerType == ServerType.SingleSolar)
                        {
                            streambytes = CldTcpProvider.Instance.ParamListBuffer[items.Key][9];
                        }
                        else
                        {
                            streambytes = CldTcpProvider.Instance.ParamListBuffer[items.Key][i + 2]; ///< 3=1+2 '机侧2+2=4,'网侧1+2=3'外围接口3+2=5
                        }
                    }
                }
                // A missing or one-byte buffer gives an empty map rather than null.
                if (streambytes == null)
                    return tmpDic;
    
                if (streambytes.Length == 1)
                    return tmpDic;

                try ///< 通过文件分析事件
                {
                    MemoryStream stream = new MemoryStream(streambytes);

                    XDocument xdoc = XDocument.Load(stream);

                    ///< errormap
                    var errorresults = from serverInfo in xdoc.Descendants("params").Descendants("EventLog").Descendants("errormap")
                                       select serverInfo;
                    AddElementToDic(tmpDic, errorresults);

                    ///< warningmap
                    var warningresults = from serverInfo in xdoc.Descendants("params").Descendants("EventLog").Descendants("warningmap")
                                         select serverInfo;
                    AddElementToDic(tmpDic, warningresults);

                    ///< actionmap
                    var actionresults = from serverInfo in xdoc.Descendants("params").Descendants("EventLog").Descendants("actionmap")
                                        select serverInfo;
                    // A value repeated across the three maps makes Add throw. The catch then
                    // leaves only the entries added before the duplicate.
                    AddElementToDic(tmpDic, actionresults);
                }
                catch (Exception ex)
                {
                    SingletonLogger.Instance.Fatal(ex.Message);
                    SingletonLogger.Instance.Debug(ex.StackTrace);
                }
            }
            return tmpDic;
        }

        private static void AddElementToDic(Dictionary<int, EventDes> tmpDic, IEnumerable<XElement> para)
        {
            foreach (XElement item in para)
            {
                int result;
                // Entries whose value is not an integer are skipped without logging. An entry
                // lacking showstr throws and ends the whole file's parsing.
                if (int.TryParse(item.Attribute("value").Value, out result))
                {
                    EventDes des = new EventDes();
                    des.EventName = item.Attribute("showstr").Value;//事件名称
                    
                    // description and explanation are optional. When absent, the corresponding
                    // fields keep their defaults.
                    if(item.Attribute("description")!=null)
                        des.EventType = item.Attribute("description").Value;
                    if (item.Attribute("explanation") != null)
                    des.EventExplanation = item.Attribute("explanation").Value;

                    if (item.Attribute("level") != null)
                    {
                        int value4325 = 0;
                        if (int.TryParse(item.Attribute("level").Value, out value4325))
                        {
                            // Keeps only the last two decimal digits of the level. For example,
                            // 105 becomes 5 and 42 stays 42. A negative level stays negative, so
                            // -105 becomes -5.
                            value4325 = value4325 % 100;
                            des.Level = value4325;
                        }
                    }

                    tmpDic.Add(result, des);
                }
            }
        }

        ///<< 获取故障波形配置
        /// <summary>
        /// 获取故障波形
        /// </summary>
        private Dictionary<sbyte, IEnumerable<XElement>> faultChanels;
        public Dictionary<sbyte, IEnumerable<XElement>> FaultChanels
        {
            get
            {
                // Built once per instance for devices 1 to 3. A device whose buffer is missing or
                // fails to parse is left out of the dictionary.
                if (faultChanels == null)
                {
                    faultChanels = new Dictionary<sbyte, IEnumerable<XElement>>();

                    ///< 注：此处采用1,2,3，为程序中获取到的设备下标
                    for (sbyte i = 1; i < devicenames.Length; ++i)
                    {
                        byte[] streambytes = null;
                        foreach (var items in CldTcpProvider.Instance.ParamListBuffer)
                        {
                            if (items.Key.EqualTo(producttype))
                            {
                                if (TcpProvider.Instance.PresentServerType == ServerType.SingleSolar)
                                {
                                    // A single-solar server reads slot 10 for every device.
                                    // Otherwise device i reads slot i+5.
                                    streambytes = CldTcpProvider.Instance.ParamListBuffer[items.Key][10];
                                }
                                else
                                {
                                    streambytes = CldTcpProvider.Instance.ParamListBuffer[items.Key][i + 5]; ///< 6=5+1 '机侧2+5=7.'外围接口3+5=8, '网侧 1+5=6
                                    //6	module_faultlog_rec_s_NetFaultLog.dll网侧故障
                                    //7	module_faultlog_inv_s_RotorFaultLog.dll机侧故障
                                    //8	module_faultlog_intf_s_InftFaultLog.dll外围接口
                                }
                                
                            }
                        }
                        if (streambytes == null)
                            continue;

                        if (streambytes.Length == 1)
                            continue;

                        try
                        {
                            string strdevice = "unknown";
                            // The device attribute is a text tag chosen by device index, not the
                            // number itself.
                            switch (i) ///< 与服务器协议定义关联
                            {
                                case 1: strdevice = "grid"; break;
                                case 2: strdevice = "rotor"; break;
                                case 3: strdevice = "inftcontrol"; break;
                            }

                            MemoryStream stream = new MemoryStream(streambytes);  
                            XDocument xdoc = XDocument.Load(stream);
                            // The query is deferred. The ChannelCfg elements are created each time
                            // a caller enumerates the stored sequence, so a FaultData element
                            // missing id, name, unit, format or scale throws during that
                            // enumeration, outside this try.
                            var results = from serverInfo in xdoc.Descendants("params").Descendants("DataLog").Descendants("FaultData")
                                          select new XElement("ChannelCfg",
                                              new XAttribute("device", strdevice), ///<< 服务器协议为区分，改为类型而非值
                                              new XAttribute("group", "0"),
                                              new XAttribute("id", serverInfo.Attribute("id").Value),
                                              new XAttribute("name", serverInfo.Attribute("name").Value),
                                              new XAttribute("unit", serverInfo.Attribute("unit").Value),
                                              new XAttribute("format", serverInfo.Attribute("format").Value),
                                              new XAttribute("scale", serverInfo.Attribute("scale").Value)
                                              );
                            // Each stored sequence is tied to its own parsed document. group is
                            // always "0".
                            faultChanels.Add(i, results);
                        }
                        catch (Exception ex)
                        {
                            SingletonLogger.Instance.Fatal(ex.Message);
                            SingletonLogger.Instance.Debug(ex.StackTrace);
                        }
                    }

                    // An empty result is stored as null, so the next access tries to build it
                    // again.
                    if (faultChanels.Count == 0)
                    {
                        faultChanels = null;
                    }
                }


                return faultChanels;
            }

        }


        ///<< 获取LVRT事件波形
        private Dictionary<sbyte, IEnumerable<XElement>> lvrtChanels;
        ///<< 获取LVRT波形配置
        /// <summary>
        /// 获取故障波形
        /// </summary>
        public Dictionary<sbyte, IEnumerable<XElement>> LvrtChanels
        {
            get
            {
                if (lvrtChanels == null)
                {
                    // Same construction as FaultChanels, over the same buffer slots, but selecting
                    // GridFaultData elements.
                    lvrtChanels = new Dictionary<sbyte, IEnumerable<XElement>>();

                    ///< 注：此处采用1,2,3，为程序中获取到的设备下标
                    for (sbyte i = 1; i < devicenames.Length; ++i)
                    {
                        byte[] streambytes = null;
                        foreach (var items in CldTcpProvider.Instance.ParamListBuffer)
                        {
                            if (items.Key.EqualTo(producttype))
                            {
                                if (TcpProvider.Instance.PresentServerType == ServerType.SingleSolar)
                                {
                                    streambytes = CldTcpProvider.Instance.ParamListBuffer[items.Key][10];
                                }
                                else
                                {
                                    streambytes = CldTcpProvider.Instance.ParamListBuffer[items.Key][i + 5]; ///< 6=5+1 '机侧2+5=7.'外围接口3+5=8, '网侧 1+5=6
                                    //6	module_faultlog_rec_s_NetFaultLog.dll网侧故障
                                    //7	module_faultlog_inv_s_RotorFaultLog.dll机侧故障
                                    //8	module_faultlog_intf_s_InftFaultLog.dll外围接口
                                }
                            }
                        }
                        if (streambytes == null)
                            continue;

                        if (streambytes.Length == 1)
                            continue;

                        try
                        {
                            string strdevice = "unknown";
                            switch (i) ///< 与服务器协议定义关联
                            {
                                case 1: strdevice = "grid"; break;
                                case 2: strdevice = "rotor"; break;
                                case 3: strdevice = "inftcontrol"; break;
                            }

                            MemoryStream stream = new MemoryStream(streambytes); 
                            XDocument xdoc = XDocument.Load(stream);
                            // Deferred like the fault query: missing attributes surface only when
                            // the caller enumerates the sequence.
                            var results = from serverInfo in xdoc.Descendants("params").Descendants("DataLog").Descendants("GridFaultData")
                                          select new XElement("ChannelCfg",
                                              new XAttribute("device", strdevice),
                                              new XAttribute("group", "0"),
                                              new XAttribute("id", serverInfo.Attribute("id").Value),
                                              new XAttribute("name", serverInfo.Attribute("name").Value),
                                              new XAttribute("unit", serverInfo.Attribute("unit").Value),
                                              new XAttribute("format", serverInfo.Attribute("format").Value),
                                              new XAttribute("scale", serverInfo.Attribute("scale").Value)
                                              );
                            lvrtChanels.Add(i, results);
                        }
                        catch (Exception ex)
                        {
                            SingletonLogger.Instance.Fatal(ex.Message);
                            SingletonLogger.Instance.Debug(ex.StackTrace);
                        }
                    }

                    // As with fault channels, an empty result becomes null and is rebuilt on the
                    // next access.
                    if (lvrtChanels.Count == 0)
                    {
                        lvrtChanels = null;
                    }
                }


                return lvrtChanels;
            }
        }
    }
}
