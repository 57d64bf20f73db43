/*
 * Shared model types: device status, status filter, history period, a fan type and protocol key,
 * station statistic parameters, and user role and online state. All of these are plain enums or
 * data holders with no behaviour. Enum values follow declaration order unless a value is given
 * explicitly.
 */
using System;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 设备状态；数值即服务器实时数据中的通讯状态字节(ucConvAdapterCommState)
    /// </summary>
    public enum FanSts : byte
    {
        /// <summary>
        /// These get the implicit values 0 to 11 in order, from Nodata = 0 to Disable = 11. A
        /// status byte outside that range casts to an unnamed value.
        /// </summary>
        Nodata,
        Nodata1,
        Fail,
        FailInv,
        UnknownProtocol,
        Alarm,
        ComOK,
        Warn,
        WarnStop,
        Stop,
        Loss,
        Disable
    }

    /// <summary>
    /// 按状态筛选设备的显示方式
    /// </summary>
    public enum DisplayMode
    {
        All,
        Normal,
        Warn,
        WarnStop,
        Alarm,
        Stop,
        CommFail
    }

    /// <summary>
    /// 历史数据的时间段
    /// </summary>
    public enum HistMode
    {
        Day,
        Month,
        Year
    }

    /// <summary>
    /// 设备种类(型号码)和协议版本，作点表缓存的键
    /// </summary>
    public struct stFanType
    {
        /// <summary>
        /// As a struct, stFanType uses the default field-by-field value equality. Two keys with the
        /// same FanType and ProtocolVer are therefore equal, which is what lets it act as a
        /// dictionary key.
        /// </summary>
        public int FanType;
        public int ProtocolVer;
    }

    /// <summary>
    /// 风场统计参数：序号、换算系数、单位、名称(WindFieldParaCfg.xml)
    /// </summary>
    public class StatisticParaBase
    {
        public int Num { get; set; }
        public double Scale { get; set; }
        public string PointUnit { get; set; }
        public string PointName { get; set; }
    }

    /// <summary>
    /// 用户角色：1普通用户，2高级用户，3、4管理员，5其他用户
    /// </summary>
    public enum UserRight
    {
        Common = 1,
        Senior,
        Admin,
        SuperAdmin,
        Other
    }

    /// <summary>
    /// 用户在线状态
    /// </summary>
    public enum UserStatus
    {
        Unknown,
        Online,
        Offline
    }

    /// <summary>
    /// 消息的严重程度
    /// </summary>
    public enum Severity
    {
        Info,
        Warning,
        Error
    }
}
