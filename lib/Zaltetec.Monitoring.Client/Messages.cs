/*
 * Defines the binary messages a monitoring client exchanges with its server: numbered message
 * types, request classes that serialize their fields, and response classes that parse them. A
 * request fills public fields, then GetBuffer hands its Write override to Wire.Build, so the
 * payload is the fields in exactly the order Write emits them. On receipt,
 * CldMessageFactory.CreateMessage turns a type number into an empty response object and stamps
 * that number into its Header. The caller then feeds the payload to Read, which consumes fields in
 * the same fixed order. Strings, byte blocks and lists all go through the Wire helpers, so both
 * directions share one encoding of variable-length data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Zaltetec.Monitoring.Client
{
    #region 报文基础
    /// <summary>
    /// 报文类型（应答与请求同号，见 Wire）
    /// </summary>
    public enum MessageType : ushort
    {
        /// <summary>
        /// Each value is the number carried on the wire; CreateMessage casts the received ushort
        /// straight to this enum, so renumbering a member changes which incoming bytes it matches.
        /// </summary>
        HWNTP_NEW_NOTICE = 1,
        HWNTP_HEARTBEAT = 2,
        HWNTP_NEW_NOTICE_ACK = 3,
        HWNTP_LOGOUT_INFO = 55,
        HWNTP_LOGIN_USER_INFO = 62,
        HWNTP_REGISTER_USER_INFO = 63,
        HWNTP_SET_USER_INFO = 65,
        HWNTP_CFG_GET_SERVERSOFTWAREVER = 70,
        CFG_GET_CLOUDSERVER = 71,
        HWNTP_CFG_GET_WFSYSVER = 72,
        HWNTP_CFG_GET_WFCFGFILE = 73,
        HWNTP_GET_WFADAPTER = 75,
        HWNTP_SET_WFADAPTER = 76,
        HWNTP_GET_LICENSE_INFO = 85,
        /// <summary>版权状态：服务器主动上报，也是 85 的应答</summary>
        HWNTP_SERVER_FEEDBACK_COPYRIGHT_STATUS = 90,
        HWNTP_GET_EVENLOG = 201,
        HWNTP_GET_FAULTOSC_LIST = 202,
        HWNTP_GET_FAULTOSC_DATA = 203,
        HISTORYSERVER_GET_HIST_TENDENCY_CHART = 207,
        HWNTP_GET_OVERVIEWPARAM_DATA = 401,
        /// <summary>风场界面数据：402 的应答，开启上报后也由服务器主动上报</summary>
        HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE = 402,
        HWNTP_GET_CONV_ALLPARAM = 403,
        HWNTP_GET_ACTIVEPOWER_CURVE = 404,
        HWNTP_GET_FAULT_STAT = 601,
        HWNTP_GET_DIAGNOSIS_LIST = 2001,
        HWNTP_GET_DIAGNOSIS_DATA = 2002,
        HWNTP_SET_DIAGNOSIS_USER_CONFIRM = 2003,
        #region TcpChannel
        /// <summary>
        /// Numbers from 1001 up belong to the TcpChannel messages; 1006, 1007 and 1008 decode into
        /// the same response classes as 73, 75 and 76.
        /// </summary>
        CHANNEL_LOGIN = 1001,
        EVENT_RECORD_DATA = 1002,
        HIST_DATA_DAY = 1003,
        HIST_DATA_MONTH = 1004,
        HIST_DATA_YEAR = 1005,
        SERVER_FILE_CONF = 1006,
        GET_ADAPTER_CFG = 1007,
        SET_ADAPTER_CFG = 1008,
        SERVER_CFG_VERSION = 1009,
        ENABLE_WFDATA_REPORT = 1011,
        ENABLE_INV_REPORT = 1012,
        #endregion
    }

    /// <summary>
    /// Implemented by RequestBase; the returned array is the finished payload for one request.
    /// </summary>
    public interface IGetBuffer
    {
        byte[] GetBuffer();
    }

    /// <summary>
    /// Read is given a reader positioned at the start of the payload and must consume the fields in
    /// wire order.
    /// </summary>
    public interface IResponse
    {
        void Read(BinaryReader reader);
    }

    /// <summary>
    /// CreateMessage sets MsgType to the raw received type number.
    /// </summary>
    public class MessageHeader
    {
        public ushort MsgType;
        public uint IdentifyCode;
    }

    /// <summary>
    /// 收到的报文
    /// </summary>
    public abstract class MessageBase : IResponse
    {
        /// <summary>
        /// Created along with the object so CreateMessage can set MsgType without a null check.
        /// </summary>
        public MessageHeader Header = new MessageHeader();
        public abstract void Read(BinaryReader reader);
    }

    /// <summary>
    /// 请求：GetBuffer 按字段顺序生成载荷
    /// </summary>
    public abstract class RequestBase : IGetBuffer
    {
        /// <summary>
        /// Passes the Write override as a delegate, so Wire.Build owns the writer and framing while
        /// the subclass only supplies fields and their order.
        /// </summary>
        public byte[] GetBuffer()
        {
            return Wire.Build(Write);
        }
        /// <summary>
        /// Fields must be written in exactly the order the server reads them; swapping two writes
        /// of different sizes shifts every later field.
        /// </summary>
        protected abstract void Write(BinaryWriter w);
    }

    /// <summary>
    /// 同一识别码收到的全部应答
    /// </summary>
    public class ResponseStruct
    {
        public uint Index;
        /// <summary>
        /// Typed as IResponse so decoded messages of any type can be gathered under one Index.
        /// </summary>
        public List<IResponse> ResponseList = new List<IResponse>();
    }

    public static class CldMessageFactory
    {
        /// <summary>
        /// 按报文类型创建应答对象，未知类型返回null
        /// </summary>
        public static IResponse CreateMessage(ushort msgType)
        {
            // Typed as MessageBase rather than IResponse so Header can be set after the switch.
            MessageBase m;
            switch ((MessageType)msgType)
            {
                case MessageType.HWNTP_NEW_NOTICE: m = new ST_HWNTP_NEW_NOTICE_MSG(); break;
                case MessageType.HWNTP_SERVER_FEEDBACK_COPYRIGHT_STATUS: m = new CopyRightInfoReport(); break;
                case MessageType.HWNTP_GET_EVENLOG: m = new HWNTP_GET_EVENLOG_RESPONSE(); break;
                case MessageType.HWNTP_GET_FAULTOSC_LIST: m = new HWNTP_GET_FAULTOSC_LIST_RESPONSE(); break;
                case MessageType.HWNTP_GET_FAULTOSC_DATA: m = new HWNTP_GET_FAULTOSC_DATA_RESPONSE(); break;
                case MessageType.HISTORYSERVER_GET_HIST_TENDENCY_CHART: m = new HISTORYSERVER_GET_HIST_TENDENCY_CHART_RESPONSE(); break;
                case MessageType.HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE: m = new HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE(); break;
                case MessageType.HWNTP_GET_ACTIVEPOWER_CURVE: m = new HWNTP_GET_ACTIVEPOWER_CURVE_RESPONSE(); break;
                case MessageType.HWNTP_GET_FAULT_STAT: m = new HWNTP_GET_FAULTSTATISTICSDATA_RESPONSE(); break;
                case MessageType.HWNTP_GET_DIAGNOSIS_LIST: m = new HWNTP_GET_DIAGNOSIS_LIST_RESPONSE(); break;
                case MessageType.HWNTP_GET_DIAGNOSIS_DATA: m = new HWNTP_GET_DIAGNOSIS_DATA_RESPONSE(); break;
                case MessageType.HWNTP_CFG_GET_SERVERSOFTWAREVER: m = new HWNTP_CFG_GET_SERVERSOFTWAREVER_RESPONSE(); break;
                // Two type numbers share one class here and in the next two pairs; Header.MsgType,
                // set below, is the only record of which number actually arrived.
                case MessageType.HWNTP_CFG_GET_WFCFGFILE:
                case MessageType.SERVER_FILE_CONF: m = new GetServerFileConfResponse(); break;
                case MessageType.HWNTP_GET_WFADAPTER:
                case MessageType.GET_ADAPTER_CFG: m = new GetAdapterCfgResponse(); break;
                case MessageType.HWNTP_SET_WFADAPTER:
                case MessageType.SET_ADAPTER_CFG: m = new SetAdapterCfgResponse(); break;
                case MessageType.SERVER_CFG_VERSION: m = new GetServerConfigResponse(); break;
                case MessageType.EVENT_RECORD_DATA: m = new EventRecordDataResponse(); break;
                case MessageType.HIST_DATA_DAY: m = new HistDataDayResponse(); break;
                case MessageType.HIST_DATA_MONTH: m = new HistDataMonthResponse(); break;
                case MessageType.HIST_DATA_YEAR: m = new HistDataYearResponse(); break;
                // Numbers without a case, such as 2 (heartbeat), 401 or 1001, give null, so
                // callers must check for null before calling Read.
                default: return null;
            }
            // Stores the original ushort rather than the enum, so the shared cases still report
            // the number actually received.
            m.Header.MsgType = msgType;
            return m;
        }
    }
    #endregion

    #region 枚举与常量
    /// <summary>
    /// Backed by short, with implicit values 0 for Year through 4 for HalfMonth.
    /// </summary>
    public enum FaultRecordType : short { Year, HalfYear, Quarter, Month, HalfMonth }
    public enum HW_QUERY_RESULT { HWNET_QUERY_SUCCESS = 0, HWNET_QUERY_FAIL = 1, HWNET_QUERY_CLOUD_FAIL = 2, HWNET_QUERY_CONTINUE = 3 }
    public enum SndRspMsgResult { CMD_HANDEL_SUCCESS = 0, CMD_HANDEL_FAIL = 1, CMD_HANDEL_WAIT = 2 }
    /// <summary>
    /// Byte-backed, so a value fits a one-byte event type field such as EVENT_RECORD.ucEventType.
    /// </summary>
    public enum MCI_GLB_EVENT_TYPE : byte { FAULT_TYPE = 0, WARNING_TYPE = 1, EVENT_TYPE = 2 }
    /// <summary>
    /// Backed by sbyte with values 1 to 3, the same width as the cDevFrom fields read with
    /// ReadSByte.
    /// </summary>
    public enum FANDEV_TYPE : sbyte { HWNET = 1, HWROTE = 2, HWPERIPHERAL = 3 }
    /// <summary>
    /// Backed by uint; 0 means visible and 1 invisible.
    /// </summary>
    public enum ENUM_EVENT_VISUAL_STATE : uint { VISUAL = 0, INVISUAL = 1 }
    /// <summary>
    /// This class and the next hold plain int constants rather than enum members; HANDLE_FLAG's
    /// values compare directly with int fields such as DIAGNOSIS_ITEM.nHandleFlag.
    /// </summary>
    public static class CHECK_FLAG { public const int NOT_CHECK_FLAG = 0; public const int HAVE_CHECK_FLAG = 1; }
    public static class HANDLE_FLAG { public const int NOT_HANDLE_FLAG = 0; public const int IS_HANDLE_FLAG = 1; }
    #endregion

    #region 公共结构
    /// <summary>
    /// 快速验证信息(登录确认码、登录序号)
    /// </summary>
    public struct QUICKLYCONFIRM_INFO
    {
        public int LoginConfirmCode;
        public int LoginNumber;

        /// <summary>
        /// Emits 8 bytes, LoginConfirmCode then LoginNumber, each as a little-endian int32 as
        /// BinaryWriter always writes. Many requests embed this block, some first and some after
        /// other fields.
        /// </summary>
        internal void Write(BinaryWriter w)
        {
            w.Write(LoginConfirmCode);
            w.Write(LoginNumber);
        }
    }

    public class ST_ROLE_INFO
    {
        /// <summary>
        /// The login and register requests write this count as its own int32 before alRole goes
        /// through Wire.WriteList; nothing here ties it to alRole.Length.
        /// </summary>
        public int lRoleNum;
        public int[] alRole;
    }

    /// <summary>
    /// 通知所应答的报文类型及附加值
    /// </summary>
    public struct ST_NOTICE_DATA
    {
        /// <summary>
        /// Read into ST_HWNTP_NEW_NOTICE_MSG and written in ST_HWNTP_NEW_NOTICE_ACK as 2 + 4 bytes.
        /// </summary>
        public ushort unMsgType;
        public int lValue;
    }

    public class PARAM_CHANNEL_INFO
    {
        public short nChannelNo;
        public short nConvID;
        public short nParamNo;
    }

    public class SET_ADAPER_INFO
    {
        public short nConvID;
        public short nEnable;
        public string cConvName;
        /// <summary>
        /// Written as a plain uint through BinaryWriter, so its bytes go out little-endian, unlike
        /// AdapterCfg, which writes IPAddress bytes in network order.
        /// </summary>
        public uint uIpAddr;
    }

    /// <summary>
    /// 本地 AdapterConfig.xml 的一行
    /// </summary>
    public class ADAPER_INFO
    {
        public short nConvID;
        public string cConvName;
        public short nEnable;
        public uint uIpAddr;
        public int lDeviceModel;
        public int lMntrProtocal;
    }

    /// <summary>
    /// 服务器上的变流器(适配器)配置
    /// </summary>
    public class AdapterCfg
    {
        public short ConvID;
        public short Enable;
        public string ConvName;
        public IPAddress IpAddr;

        /// <summary>
        /// Layout: two int16 values, the name via Wire.WriteString, then four address bytes; Read
        /// below takes the same fields in the same order.
        /// </summary>
        internal void Write(BinaryWriter w)
        {
            w.Write(ConvID);
            w.Write(Enable);
            Wire.WriteString(w, ConvName);
            w.Write(IpAddr == null ? new byte[4] : IpAddr.GetAddressBytes());
        }

        internal static AdapterCfg Read(BinaryReader r)
        {
            // Object initializer members run in textual order, so the reads happen in wire order:
            // ConvID, Enable, the name, then exactly four address bytes.
            return new AdapterCfg { ConvID = r.ReadInt16(), Enable = r.ReadInt16(), ConvName = Wire.ReadString(r), IpAddr = new IPAddress(r.ReadBytes(4)) };
        }
    }

    public class HistDataPointInfo
    {
        /// <summary>
        /// Both fields are one byte each on the wire; HistDataRequestBase writes them and
        /// HistDataResponseBase reads them back.
        /// </summary>
        public byte InvID;
        /// <summary>服务器点号从1开始</summary>
        public byte ParamID;
    }
    #endregion

    #region 识别码通道请求
    public class ST_HWNTP_HEARTBEAT_MSG : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        /// <summary>
        /// The heartbeat payload is just the 8-byte confirm block.
        /// </summary>
        protected override void Write(BinaryWriter w) { stQuicklyConfirmInfo.Write(w); }
    }

    /// <summary>
    /// 主动告警(1)或主动检修(2)应答
    /// </summary>
    public class ST_HWNTP_NEW_NOTICE_ACK : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        public ST_NOTICE_DATA stNoticeData;
        /// <summary>
        /// Starts at 1; the two buffer methods below overwrite it, and a plain GetBuffer call
        /// reuses whatever value the last of them left.
        /// </summary>
        private byte kind = 1;

        /// <summary>
        /// Sets kind before building, so the same object can produce either variant; the two
        /// payloads differ only in that one byte.
        /// </summary>
        public byte[] GetNoticeBuffer() { kind = 1; return GetBuffer(); }
        public byte[] GetMaintainBuffer() { kind = 2; return GetBuffer(); }

        /// <summary>
        /// 15 bytes of fields: the 8-byte confirm block, a 1-byte kind, the 2-byte message type and
        /// the 4-byte value.
        /// </summary>
        protected override void Write(BinaryWriter w)
        {
            stQuicklyConfirmInfo.Write(w);
            w.Write(kind);
            w.Write(stNoticeData.unMsgType);
            w.Write(stNoticeData.lValue);
        }
    }

    public class HWNTP_LOGIN_USER_INFO_REQUEST : RequestBase
    {
        public ST_ROLE_INFO stRoleInfo;
        public byte cPrivilege;
        public string CellPhoneNumber;
        public string MacAddr;
        public byte[] Password;
        public string PhoneRegisterID;

        protected override void Write(BinaryWriter w)
        {
            // stRoleInfo must be assigned; if it is null, this line throws NullReferenceException.
            w.Write(stRoleInfo.lRoleNum);
            // w.Write binds to its int overload as the per-item writer, so each role is a 4-byte
            // int after whatever framing WriteList adds.
            Wire.WriteList(w, stRoleInfo.alRole, w.Write);
            w.Write(cPrivilege);
            Wire.WriteString(w, CellPhoneNumber);
            Wire.WriteString(w, MacAddr);
            // The password travels as raw bytes through Wire.WriteBytes, not as a string.
            Wire.WriteBytes(w, Password);
            Wire.WriteString(w, PhoneRegisterID);
        }
    }

    public class HWNTP_REGISTER_USER_INFO_REQUEST : RequestBase
    {
        public string CellPhoneNumber;
        public short CompanyID;
        public string MacAddr;
        public byte[] Password;
        public ST_ROLE_INFO stRoleInfo;
        public string UserName;
        public byte cRegisterType;
        public int lUserID;

        /// <summary>
        /// Uses the same role encoding as the login request, but places it after the password and
        /// follows it with the name, a 1-byte register type and a 4-byte user ID.
        /// </summary>
        protected override void Write(BinaryWriter w)
        {
            Wire.WriteString(w, CellPhoneNumber);
            w.Write(CompanyID);
            Wire.WriteString(w, MacAddr);
            Wire.WriteBytes(w, Password);
            w.Write(stRoleInfo.lRoleNum);
            Wire.WriteList(w, stRoleInfo.alRole, w.Write);
            Wire.WriteString(w, UserName);
            w.Write(cRegisterType);
            w.Write(lUserID);
        }
    }

    /// <summary>
    /// 修改账户密码
    /// </summary>
    public class HWNTP_SET_USER_INFO_REQUEST : RequestBase
    {
        public string CellPhoneNumber;
        public byte[] Password;

        /// <summary>
        /// Only the phone number and the new password bytes, with no confirm block.
        /// </summary>
        protected override void Write(BinaryWriter w)
        {
            Wire.WriteString(w, CellPhoneNumber);
            Wire.WriteBytes(w, Password);
        }
    }

    public class HWNTP_LOGOUT_INFO_REQUEST : RequestBase
    {
        public int LoginConfirmCode;
        public int LoginNumber;
        /// <summary>
        /// Writes the same 8 bytes as QUICKLYCONFIRM_INFO.Write, taken from two separate fields.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(LoginConfirmCode); w.Write(LoginNumber); }
    }

    public class HWNTP_CFG_GET_SERVERSOFTWAREVER_REQUEST : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        protected override void Write(BinaryWriter w) { stQuicklyConfirmInfo.Write(w); }
    }

    public class CFG_GET_CLOUDSERVER_REQUEST : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        protected override void Write(BinaryWriter w) { stQuicklyConfirmInfo.Write(w); }
    }

    public class HWNTP_CFG_GET_WFSYSVER_REQUEST : RequestBase
    {
        public short nWindFiledID;
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        /// <summary>
        /// Here the wind field ID comes before the confirm block; each request has its own order,
        /// so check each message's layout on its own.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(nWindFiledID); stQuicklyConfirmInfo.Write(w); }
    }

    public class HWNTP_CFG_GET_WFCFGFILE_REQUEST : RequestBase
    {
        public short nWindFieldID;
        public byte cFileType;
        public byte cServerType;
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        /// <summary>
        /// Two int16-and-byte fields come before the confirm block: 2 + 1 + 1 + 8 = 12 bytes.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(nWindFieldID); w.Write(cFileType); w.Write(cServerType); stQuicklyConfirmInfo.Write(w); }
    }

    public class HWNTP_GET_WFADAPTER_REQUEST : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        public short nWindFieldID;
        public uint lVerSion;
        /// <summary>
        /// Confirm block first, then the field ID and the version: 8 + 2 + 4 = 14 bytes.
        /// </summary>
        protected override void Write(BinaryWriter w) { stQuicklyConfirmInfo.Write(w); w.Write(nWindFieldID); w.Write(lVerSion); }
    }

    public class HWNTP_SET_WFADAPTER_REQUEST : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        public short nWindFieldID;
        public short nMaxConvID;
        public short nConvNum;
        public List<SET_ADAPER_INFO> stAdapterInfo;

        protected override void Write(BinaryWriter w)
        {
            stQuicklyConfirmInfo.Write(w);
            w.Write(nWindFieldID);
            w.Write(nMaxConvID);
            w.Write(nConvNum);
            // Each adapter entry is the ID, the enable flag, the name string and the uint address;
            // nConvNum is written on its own and is not taken from the list.
            Wire.WriteList(w, stAdapterInfo, a => { w.Write(a.nConvID); w.Write(a.nEnable); Wire.WriteString(w, a.cConvName); w.Write(a.uIpAddr); });
        }
    }

    public class HWNTP_GET_LICENSE_INFO_REQUEST : RequestBase
    {
        public short nWindFieldID;
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        /// <summary>
        /// Same 10-byte layout as the system version request: the field ID, then the confirm block.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(nWindFieldID); stQuicklyConfirmInfo.Write(w); }
    }

    public struct HW_MSG_EVENTRECORD_REQ
    {
        public int lMinTime;
        public int lMaxTime;
        /// <summary>
        /// Declared sbyte, so it writes a single byte.
        /// </summary>
        public sbyte cEventType;
        public short nConvFrom;
        public short nWindFieldID;
        public short nLimitNum;
    }

    public class HWNTP_GET_EVENLOG_REQUEST : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        public HW_MSG_EVENTRECORD_REQ stHwMsgEventRecordReq;

        protected override void Write(BinaryWriter w)
        {
            stQuicklyConfirmInfo.Write(w);
            HW_MSG_EVENTRECORD_REQ q = stHwMsgEventRecordReq;
            // After the confirm block: 4 + 4 + 1 + 2 + 2 + 2 = 15 bytes, with nLimitNum as an
            // int16.
            w.Write(q.lMinTime); w.Write(q.lMaxTime); w.Write(q.cEventType); w.Write(q.nConvFrom); w.Write(q.nWindFieldID); w.Write(q.nLimitNum);
        }
    }

    public struct HW_MSG_WAVEDATALIST_REQ
    {
        public int lMinTime;
        public int lMaxTime;
        public sbyte cFileType;
        public short nConvFrom;
        public short nWindFieldID;
        /// <summary>
        /// An int32 here, while the event-log request's limit is an int16, so the two layouts end
        /// differently.
        /// </summary>
        public int lLimitNum;
    }

    public class HWNTP_GET_FAULTOSC_LIST_REQUEST : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        public HW_MSG_WAVEDATALIST_REQ stHwMsgWaveDatalistReq;

        protected override void Write(BinaryWriter w)
        {
            stQuicklyConfirmInfo.Write(w);
            HW_MSG_WAVEDATALIST_REQ q = stHwMsgWaveDatalistReq;
            // After the confirm block: 4 + 4 + 1 + 2 + 2 + 4 = 17 bytes.
            w.Write(q.lMinTime); w.Write(q.lMaxTime); w.Write(q.cFileType); w.Write(q.nConvFrom); w.Write(q.nWindFieldID); w.Write(q.lLimitNum);
        }
    }

    public struct HW_MSG_GETWAVEDATA_REQ
    {
        public short nWindFieldID;
        public int ulFileIdentifyCode;
    }

    public class HWNTP_GET_FAULTOSC_DATA_REQUEST : RequestBase
    {
        public HW_MSG_GETWAVEDATA_REQ stHwMsgGetWaveDataReq;
        /// <summary>
        /// No confirm block: the 2-byte field ID plus the 4-byte file code, 6 bytes.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(stHwMsgGetWaveDataReq.nWindFieldID); w.Write(stHwMsgGetWaveDataReq.ulFileIdentifyCode); }
    }

    public class HISTORYSERVER_GET_HIST_TENDENCY_CHART_REQUEST : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        public short nWindFieldID;
        public short nParamFreq;
        public int lStartTime;
        public int lEndTime;
        public short nChannelNum;
        public short nLimitNum;
        public List<PARAM_CHANNEL_INFO> stParamChannelInfo;

        protected override void Write(BinaryWriter w)
        {
            stQuicklyConfirmInfo.Write(w);
            w.Write(nWindFieldID); w.Write(nParamFreq); w.Write(lStartTime); w.Write(lEndTime); w.Write(nChannelNum); w.Write(nLimitNum);
            // Each channel entry is three int16 values, 6 bytes; nChannelNum is written separately
            // above and is not taken from the list count.
            Wire.WriteList(w, stParamChannelInfo, c => { w.Write(c.nChannelNo); w.Write(c.nConvID); w.Write(c.nParamNo); });
        }
    }

    public class HWNTP_GET_OVERVIEWPARAM_DATA_REQUEST : RequestBase
    {
        public QUICKLYCONFIRM_INFO stQuicklyConfirmInfo;
        protected override void Write(BinaryWriter w) { stQuicklyConfirmInfo.Write(w); }
    }

    public class HWNTP_GET_WINDFIELD_VIEWPARAM_REQUEST : RequestBase
    {
        public short nWindFieldID;
        /// <summary>
        /// The entire payload is the 2-byte field ID.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(nWindFieldID); }
    }

    public class HWNTP_GET_CONV_ALLPARAM_REQUEST : RequestBase
    {
        public short nWindFieldID;
        public short nConvFrom;
        protected override void Write(BinaryWriter w) { w.Write(nWindFieldID); w.Write(nConvFrom); }
    }

    public class HWNTP_GET_ACTIVEPOWER_CURVE_REQUEST : RequestBase
    {
        public short nWindFieldID;
        /// <summary>0为全场</summary>
        public short nConvID;
        protected override void Write(BinaryWriter w) { w.Write(nWindFieldID); w.Write(nConvID); }
    }

    public struct HW_MSG_FAULTSTAT_REQ
    {
        public short nWindFieldID;
        public int lYear;
        public short nQueryType;
        public int ReqestData;
    }

    public class HWNTP_GET_FAULT_STAT_REQ : RequestBase
    {
        public HW_MSG_FAULTSTAT_REQ stHwMsgFaultStatReq;

        protected override void Write(BinaryWriter w)
        {
            HW_MSG_FAULTSTAT_REQ q = stHwMsgFaultStatReq;
            // 12 bytes: 2 + 4 + 2 + 4.
            w.Write(q.nWindFieldID); w.Write(q.lYear); w.Write(q.nQueryType); w.Write(q.ReqestData);
        }
    }

    public struct HW_MSG_DIAGNOSISLIST_REQ
    {
        public int lMinTime;
        public int lMaxTime;
        /// <summary>
        /// Declared short, so it takes two bytes on the wire.
        /// </summary>
        public short cFileType;
        public short nConvFrom;
        public short nWindFieldID;
    }

    public class HWNTP_GET_DIAGNOSIS_LIST_REQUEST : RequestBase
    {
        public HW_MSG_DIAGNOSISLIST_REQ stHwMsgDiagnosislistReq;

        protected override void Write(BinaryWriter w)
        {
            HW_MSG_DIAGNOSISLIST_REQ q = stHwMsgDiagnosislistReq;
            // 4 + 4 + 2 + 2 + 2 = 14 bytes, with no confirm block.
            w.Write(q.lMinTime); w.Write(q.lMaxTime); w.Write(q.cFileType); w.Write(q.nConvFrom); w.Write(q.nWindFieldID);
        }
    }

    public struct HW_MSG_DIAGNOSISDATA_REQ
    {
        public short nWindFieldID;
        public short nConvFromID;
        /// <summary>0最近一条，1按识别码，2按故障时间</summary>
        public short nQureyType;
        public short nForceTry;
        public int uniQureyCode;
    }

    public class HWNTP_GET_DIAGNOSIS_DATA_REQUEST : RequestBase
    {
        public HW_MSG_DIAGNOSISDATA_REQ stHwMsgDiagnosisDataReq;

        protected override void Write(BinaryWriter w)
        {
            HW_MSG_DIAGNOSISDATA_REQ q = stHwMsgDiagnosisDataReq;
            // Five fields: 2 + 2 + 2 + 2 + 4 = 12 bytes.
            w.Write(q.nWindFieldID); w.Write(q.nConvFromID); w.Write(q.nQureyType); w.Write(q.nForceTry); w.Write(q.uniQureyCode);
        }
    }

    public struct HW_MSG_DIAGNOSISUSERCONFIRM_REQ
    {
        public short nWindFieldID;
        public short nIsResultRight;
        public int lIdentifyCode;
        public byte[] acCommentText;
    }

    public class HWNTP_SET_DIAGNOSIS_USER_CONFIRM_REQUEST : RequestBase
    {
        public HW_MSG_DIAGNOSISUSERCONFIRM_REQ stHwMsgDiagnosisUserConfirmReq;

        protected override void Write(BinaryWriter w)
        {
            HW_MSG_DIAGNOSISUSERCONFIRM_REQ q = stHwMsgDiagnosisUserConfirmReq;
            // The comment text goes out as raw bytes through Wire.WriteBytes, so its text encoding
            // is whatever was used to fill acCommentText.
            w.Write(q.nWindFieldID); w.Write(q.nIsResultRight); w.Write(q.lIdentifyCode); Wire.WriteBytes(w, q.acCommentText);
        }
    }
    #endregion

    #region TcpChannel请求
    public class GetServerConfigRequest : RequestBase
    {
        public int FileType;
        /// <summary>
        /// Only a 4-byte FileType, so the payload matches GetServerFileConfRequest byte for byte.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(FileType); }
    }

    public class GetServerFileConfRequest : RequestBase
    {
        public int FileType;
        protected override void Write(BinaryWriter w) { w.Write(FileType); }
    }

    public abstract class HistDataRequestBase : RequestBase
    {
        public int MinTime;
        public int MaxTime;
        /// <summary>
        /// Written as a single byte before the point list and separate from anything Wire.WriteList
        /// writes, so it holds 0 to 255.
        /// </summary>
        public byte ParamNum;
        public List<HistDataPointInfo> HistPointInfos;

        protected override void Write(BinaryWriter w)
        {
            w.Write(MinTime); w.Write(MaxTime); w.Write(ParamNum);
            // Each point takes two bytes, the inverter ID and then the parameter ID.
            Wire.WriteList(w, HistPointInfos, p => { w.Write(p.InvID); w.Write(p.ParamID); });
        }
    }

    /// <summary>
    /// The three subclasses add nothing, so day, month and year requests give identical payloads
    /// for the same field values.
    /// </summary>
    public class HistDataDayRequest : HistDataRequestBase { }
    public class HistDataMonthRequest : HistDataRequestBase { }
    public class HistDataYearRequest : HistDataRequestBase { }

    public class EventRecordDataRequest : RequestBase
    {
        public int StartTime;
        public int EndTime;
        /// <summary>-1为全部</summary>
        public sbyte EventType;
        /// <summary>-1为全部</summary>
        public short InvFrom;
        /// <summary>
        /// 4 + 4 + 1 + 2 = 11 bytes; a -1 in either of the last two fields is written in two's
        /// complement, as 0xFF or 0xFFFF.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(StartTime); w.Write(EndTime); w.Write(EventType); w.Write(InvFrom); }
    }

    public class GetAdapterCfgRequest : RequestBase
    {
        public uint Version;
        /// <summary>
        /// The whole payload is the 4-byte version.
        /// </summary>
        protected override void Write(BinaryWriter w) { w.Write(Version); }
    }

    public class SetAdapterCfgRequest : RequestBase
    {
        public uint VerSion;
        public short MaxConvNum;
        public short ConvNum;
        public string FieldName;
        public List<AdapterCfg> Adapters;

        protected override void Write(BinaryWriter w)
        {
            // Header fields of 4 + 2 + 2 bytes, then the field name string, then each adapter
            // through AdapterCfg.Write in list order.
            w.Write(VerSion); w.Write(MaxConvNum); w.Write(ConvNum); Wire.WriteString(w, FieldName);
            Wire.WriteList(w, Adapters, a => a.Write(w));
        }
    }

    public class GetUserInfoRequest : RequestBase
    {
        /// <summary>
        /// Writes nothing, as do the next two requests; their payload is whatever Wire.Build yields
        /// from an empty writer.
        /// </summary>
        protected override void Write(BinaryWriter w) { }
    }

    /// <summary>
    /// 请求服务器在本通道上报风场数据
    /// </summary>
    public class WindfieldDataMessage : RequestBase
    {
        protected override void Write(BinaryWriter w) { }
    }

    /// <summary>
    /// 请求服务器在本通道上报逆变器通讯状态
    /// </summary>
    public class InvComstsRequest : RequestBase
    {
        protected override void Write(BinaryWriter w) { }
    }

    internal class ChannelLoginRequest : RequestBase
    {
        public string Pwd;
        /// <summary>
        /// The password travels as a string through Wire.WriteString, unlike the byte-array
        /// passwords of the login and register requests.
        /// </summary>
        protected override void Write(BinaryWriter w) { Wire.WriteString(w, Pwd); }
    }
    #endregion

    #region 应答
    public class ST_HWNTP_NEW_NOTICE_MSG : MessageBase
    {
        /// <summary>0成功，1失败，2处理中</summary>
        public int nNoticeType;
        /// <summary>失败时为错误码</summary>
        public int lNoticeReason;
        public ST_NOTICE_DATA stNoticeData;

        /// <summary>
        /// 14 bytes: type 4, reason 4, then the notice's message type 2 and value 4.
        /// </summary>
        public override void Read(BinaryReader r)
        {
            nNoticeType = r.ReadInt32();
            lNoticeReason = r.ReadInt32();
            stNoticeData.unMsgType = r.ReadUInt16();
            stNoticeData.lValue = r.ReadInt32();
        }
    }

    /// <summary>
    /// 服务器授权状态：0无授权，1非法，2过期，3受限，4正常；Lefttime为剩余秒数
    /// </summary>
    public class CopyRightInfoReport : MessageBase
    {
        public int Status;
        public int Lefttime;
        /// <summary>
        /// Two int32 values; a Lefttime of 86400 means one day of license time is left.
        /// </summary>
        public override void Read(BinaryReader r) { Status = r.ReadInt32(); Lefttime = r.ReadInt32(); }
    }

    public class GetFaultDataPackageResponse : MessageBase
    {
        public byte[] AllBuff;
        /// <summary>
        /// Reads no bytes, so AllBuff is not filled from the payload.
        /// </summary>
        public override void Read(BinaryReader r) { }
    }

    /// <summary>
    /// One event entry, 18 bytes when read: 2 + 2 + 1 + 4 + 4 + 2 + 1 + 1 + 1.
    /// </summary>
    public class EVENT_RECORD
    {
        public short nConvFrom;
        public ushort nEventCode;
        public byte ucVisualState;
        public int lEventTime;
        public int lEventEndTime;
        public short nRepeatNum;
        public byte ucEventType;
        public byte ucEventStatus;
        public sbyte cDevFrom;
    }

    public class HWNTP_GET_EVENLOG_RESPONSE : MessageBase
    {
        public int nRecordResult;
        public List<EVENT_RECORD> astRecord;

        public override void Read(BinaryReader r)
        {
            nRecordResult = r.ReadInt32();
            // Wire.ReadList calls the factory once per entry; initializer members run top to
            // bottom, so the reads follow the declared wire order.
            astRecord = Wire.ReadList(r, () => new EVENT_RECORD
            {
                nConvFrom = r.ReadInt16(), nEventCode = r.ReadUInt16(), ucVisualState = r.ReadByte(), lEventTime = r.ReadInt32(),
                lEventEndTime = r.ReadInt32(), nRepeatNum = r.ReadInt16(), ucEventType = r.ReadByte(), ucEventStatus = r.ReadByte(), cDevFrom = r.ReadSByte()
            });
        }
    }

    /// <summary>
    /// 16 bytes per entry when read: 2 + 4 + 4 + 4 + 1 + 1.
    /// </summary>
    public class WAVE_RECORD
    {
        public short nConvFrom;
        public int lWaveSize;
        public int ulFileIdentifyCode;
        public int lFaultTime;
        public sbyte cOscFileType;
        public sbyte cDevFrom;
    }

    public class HWNTP_GET_FAULTOSC_LIST_RESPONSE : MessageBase
    {
        public int nRecordResult;
        public short nWindFieldID;
        public List<WAVE_RECORD> astRecord;

        public override void Read(BinaryReader r)
        {
            // The result code and field ID come before the list, 6 bytes in all.
            nRecordResult = r.ReadInt32();
            nWindFieldID = r.ReadInt16();
            astRecord = Wire.ReadList(r, () => new WAVE_RECORD
            {
                nConvFrom = r.ReadInt16(), lWaveSize = r.ReadInt32(), ulFileIdentifyCode = r.ReadInt32(), lFaultTime = r.ReadInt32(), cOscFileType = r.ReadSByte(), cDevFrom = r.ReadSByte()
            });
        }
    }

    public class HWNTP_GET_FAULTOSC_DATA_RESPONSE : MessageBase
    {
        public int nRecordResult;
        public short nWindFieldID;
        public byte[] aucWaveData;
        /// <summary>
        /// The wave data is read as a raw block through Wire.ReadBytes and left undecoded.
        /// </summary>
        public override void Read(BinaryReader r) { nRecordResult = r.ReadInt32(); nWindFieldID = r.ReadInt16(); aucWaveData = Wire.ReadBytes(r); }
    }

    public class DIAGNOSIS_ITEM
    {
        public short nConvFromID;
        public int nHandleFlag;
        public short[] nResultDescribeID;
        public short[] nSelfEstimate;
        public short[] nCharValue;
        public int[] lFaultWaveID;
        public int[] lResultWaveID;
        public int lIdentifyCode;
        public int lSaveTime;
        public int lFaultTime;
        /// <summary>1故障诊断，2故障预测</summary>
        public short nFileType;

        /// <summary>
        /// Shared by the list and single-item responses, so both parse the same item layout: ID and
        /// flag, five variable-length arrays, then four fixed fields.
        /// </summary>
        internal static DIAGNOSIS_ITEM Read(BinaryReader r)
        {
            return new DIAGNOSIS_ITEM
            {
                nConvFromID = r.ReadInt16(), nHandleFlag = r.ReadInt32(),
                nResultDescribeID = Wire.ReadList(r, r.ReadInt16).ToArray(), nSelfEstimate = Wire.ReadList(r, r.ReadInt16).ToArray(),
                nCharValue = Wire.ReadList(r, r.ReadInt16).ToArray(), lFaultWaveID = Wire.ReadList(r, r.ReadInt32).ToArray(),
                lResultWaveID = Wire.ReadList(r, r.ReadInt32).ToArray(), lIdentifyCode = r.ReadInt32(), lSaveTime = r.ReadInt32(),
                lFaultTime = r.ReadInt32(), nFileType = r.ReadInt16()
            };
        }
    }

    public class HWNTP_GET_DIAGNOSIS_LIST_RESPONSE : MessageBase
    {
        public int nRecordResult;
        public List<DIAGNOSIS_ITEM> astRecord;
        /// <summary>
        /// Each item's length varies with its arrays, so items must be parsed one after another;
        /// there is no fixed stride.
        /// </summary>
        public override void Read(BinaryReader r) { nRecordResult = r.ReadInt32(); astRecord = Wire.ReadList(r, () => DIAGNOSIS_ITEM.Read(r)); }
    }

    public class HWNTP_GET_DIAGNOSIS_DATA_RESPONSE : MessageBase
    {
        public int nResult;
        public DIAGNOSIS_ITEM stRecordInfo;
        /// <summary>
        /// A single item with no list around it, following the 4-byte result.
        /// </summary>
        public override void Read(BinaryReader r) { nResult = r.ReadInt32(); stRecordInfo = DIAGNOSIS_ITEM.Read(r); }
    }

    public class FAULTSTATISTICS_INFO
    {
        public int nEventCode;
        public short nConvID;
        public sbyte cDevID;
        public int lTotalNum;
    }

    public class HWNTP_GET_FAULTSTATISTICSDATA_RESPONSE : MessageBase
    {
        public int nRecordResult;
        public List<FAULTSTATISTICS_INFO> stFaultStatisticsInfo;

        public override void Read(BinaryReader r)
        {
            nRecordResult = r.ReadInt32();
            // 11 bytes per entry: 4 + 2 + 1 + 4.
            stFaultStatisticsInfo = Wire.ReadList(r, () => new FAULTSTATISTICS_INFO { nEventCode = r.ReadInt32(), nConvID = r.ReadInt16(), cDevID = r.ReadSByte(), lTotalNum = r.ReadInt32() });
        }
    }

    public class PARAM_CHANNEL_POINT_INFO
    {
        /// <summary>
        /// Values in a channel line up by index with the timestamps in channel 0.
        /// </summary>
        public uint[] alData;
    }

    /// <summary>
    /// 通道0为时间戳，通道1..N为请求的各点原始值
    /// </summary>
    public class HISTORYSERVER_GET_HIST_TENDENCY_CHART_RESPONSE : MessageBase
    {
        public short nParamFreq;
        public int lStartTime;
        public int lEndTime;
        public short nChannelNum;
        public short nChannelPointNum;
        public List<PARAM_CHANNEL_POINT_INFO> stParamChannelPointInfo;

        public override void Read(BinaryReader r)
        {
            // A fixed header of 2 + 4 + 4 + 2 + 2 = 14 bytes; nChannelNum and nChannelPointNum are
            // only stored, and the list sizes come from Wire.ReadList.
            nParamFreq = r.ReadInt16(); lStartTime = r.ReadInt32(); lEndTime = r.ReadInt32(); nChannelNum = r.ReadInt16(); nChannelPointNum = r.ReadInt16();
            // A list of lists: the outer ReadList yields channels, and each channel reads its own
            // uint32 list.
            stParamChannelPointInfo = Wire.ReadList(r, () => new PARAM_CHANNEL_POINT_INFO { alData = Wire.ReadList(r, r.ReadUInt32).ToArray() });
        }
    }

    /// <summary>
    /// 当天0点起每10分钟一个有功功率值
    /// </summary>
    public class HWNTP_GET_ACTIVEPOWER_CURVE_RESPONSE : MessageBase
    {
        public int[] alDataBuff;
        /// <summary>
        /// A full day fills 144 slots at 10 minutes each; index i is i × 10 minutes after midnight,
        /// so index 63 is 10:30.
        /// </summary>
        public override void Read(BinaryReader r) { alDataBuff = Wire.ReadList(r, r.ReadInt32).ToArray(); }
    }

    public class WINDFIELD_BASIC_PARAMS
    {
        public uint[] aulParamArray;
    }

    public class CONV_BASIC_PARAM
    {
        public short nConvID;
        /// <summary>FanSts 数值</summary>
        public byte ucConvAdapterCommState;
        public byte ucConvRunState;
        public int lAdapterVer;
        public int lAdapterSvnVer;
        public int lConvProVer;
        public int lConvModel;
        public uint[] aulParamArray;
    }

    public class CONV_BASIC_PARAMS
    {
        /// <summary>
        /// Kept as read; the length of the converter list comes from Wire.ReadList, not from this
        /// count.
        /// </summary>
        public int nConvNum;
        public List<CONV_BASIC_PARAM> stConvBasicParam;
    }

    public class HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE : MessageBase
    {
        public WINDFIELD_BASIC_PARAMS stWindFiledBasicParams;
        public CONV_BASIC_PARAMS stConvBasicParams;

        public override void Read(BinaryReader r)
        {
            // Order matters: the field-level value array, then the converter count, then the
            // converter list.
            stWindFiledBasicParams = new WINDFIELD_BASIC_PARAMS { aulParamArray = Wire.ReadList(r, r.ReadUInt32).ToArray() };
            stConvBasicParams = new CONV_BASIC_PARAMS { nConvNum = r.ReadInt32() };
            // Each converter entry is 2 + 1 + 1 + 4 × 4 = 20 fixed bytes followed by its own
            // uint32 array.
            stConvBasicParams.stConvBasicParam = Wire.ReadList(r, () => new CONV_BASIC_PARAM
            {
                nConvID = r.ReadInt16(), ucConvAdapterCommState = r.ReadByte(), ucConvRunState = r.ReadByte(), lAdapterVer = r.ReadInt32(),
                lAdapterSvnVer = r.ReadInt32(), lConvProVer = r.ReadInt32(), lConvModel = r.ReadInt32(), aulParamArray = Wire.ReadList(r, r.ReadUInt32).ToArray()
            });
        }
    }

    public class HWNTP_CFG_GET_SERVERSOFTWAREVER_RESPONSE : MessageBase
    {
        /// <summary>服务器软件版本</summary>
        public string Version;
        /// <summary>
        /// The version is read as a string through Wire.ReadString.
        /// </summary>
        public override void Read(BinaryReader r) { Version = Wire.ReadString(r); }
    }

    public class GetServerConfigResponse : MessageBase
    {
        public uint Version;
        /// <summary>
        /// A bare uint32 version with no result code.
        /// </summary>
        public override void Read(BinaryReader r) { Version = r.ReadUInt32(); }
    }

    public class GetServerFileConfResponse : MessageBase
    {
        public byte[] FileDatas;
        /// <summary>
        /// The file arrives as one raw byte block through Wire.ReadBytes and is left undecoded.
        /// </summary>
        public override void Read(BinaryReader r) { FileDatas = Wire.ReadBytes(r); }
    }

    public class GetAdapterCfgResponse : MessageBase
    {
        public string FieldName;
        public List<AdapterCfg> Adapters;
        /// <summary>
        /// The field name comes first, then the adapters, each parsed by AdapterCfg.Read, so the
        /// layout matches what SetAdapterCfgRequest writes.
        /// </summary>
        public override void Read(BinaryReader r) { FieldName = Wire.ReadString(r); Adapters = Wire.ReadList(r, () => AdapterCfg.Read(r)); }
    }

    public class SetAdapterCfgResponse : MessageBase
    {
        /// <summary>新的配置版本</summary>
        public int Rsv;
        /// <summary>
        /// A single int32.
        /// </summary>
        public override void Read(BinaryReader r) { Rsv = r.ReadInt32(); }
    }

    /// <summary>
    /// For EventDetail, 0x4B splits into kind 0x4B &amp; 7 = 3, status (0x4B &gt;&gt; 3) &amp; 3 =
    /// 1 and source 0x4B &gt;&gt; 5 = 2.
    /// </summary>
    public class EventRecord
    {
        /// <summary>
        /// One byte, unlike the int16 converter IDs in EVENT_RECORD.
        /// </summary>
        public byte InvFrom;
        public ushort EventCode;
        public bool Display;
        public int EventTime;
        public int EventEndTime;
        /// <summary>bit0-2种类，bit3-4状态，bit5-7来源</summary>
        public byte EventDetail;
    }

    public class EventRecordDataResponse : MessageBase
    {
        public short Result;
        public List<EventRecord> Record;

        public override void Read(BinaryReader r)
        {
            // An int16 here, unlike the int32 result codes of the other list responses.
            Result = r.ReadInt16();
            // Display comes from ReadBoolean, one byte where any nonzero value reads as true; each
            // entry is 1 + 2 + 1 + 4 + 4 + 1 = 13 bytes.
            Record = Wire.ReadList(r, () => new EventRecord
            {
                InvFrom = r.ReadByte(), EventCode = r.ReadUInt16(), Display = r.ReadBoolean(), EventTime = r.ReadInt32(), EventEndTime = r.ReadInt32(), EventDetail = r.ReadByte()
            });
        }
    }

    /// <summary>
    /// The InvID and ParamID pair tells which requested point a record's values belong to.
    /// </summary>
    public class HisDataPointRecordBase
    {
        public HistDataPointInfo HistParamInfo;
        public int[] ParamValue;
    }

    public class HisDataPointDayRecord : HisDataPointRecordBase { }
    public class HisDataPointMonthRecord : HisDataPointRecordBase { }
    public class HisDataPointYearRecord : HisDataPointRecordBase { }

    /// <summary>
    /// The new() constraint lets one Read body build day, month or year records; the subclasses
    /// below only choose T.
    /// </summary>
    public abstract class HistDataResponseBase<T> : MessageBase where T : HisDataPointRecordBase, new()
    {
        public int MinTime;
        public int MaxTime;
        public int RecordNum;
        /// <summary>每条记录的数据个数</summary>
        public int ParamPointNum;
        public List<T> HistDayRecords;

        public override void Read(BinaryReader r)
        {
            // A 16-byte header; RecordNum and ParamPointNum are kept as read and do not decide how
            // many records or values are parsed.
            MinTime = r.ReadInt32(); MaxTime = r.ReadInt32(); RecordNum = r.ReadInt32(); ParamPointNum = r.ReadInt32();
            // Each record is two identifying bytes followed by its own int32 value list.
            HistDayRecords = Wire.ReadList(r, () => new T
            {
                HistParamInfo = new HistDataPointInfo { InvID = r.ReadByte(), ParamID = r.ReadByte() },
                ParamValue = Wire.ReadList(r, r.ReadInt32).ToArray()
            });
        }
    }

    public class HistDataDayResponse : HistDataResponseBase<HisDataPointDayRecord> { }
    public class HistDataMonthResponse : HistDataResponseBase<HisDataPointMonthRecord> { }
    public class HistDataYearResponse : HistDataResponseBase<HisDataPointYearRecord> { }
    #endregion
}
