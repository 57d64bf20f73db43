/*
 * Wraps the native clientcomm library as one shared client object. It can talk to one server, or
 * to two servers told apart by a server type. Each Send method fills a request struct, copies in
 * the current login confirmation data, serializes it with GetBuffer and posts it through
 * PostDataEx. PostDataEx returns the identify code and records the request under that code. The
 * native library calls ReceiveData or CldReceiveData, which parse the payload and store the
 * response under the same code. Callers then poll SearchRespInList or SearchRespInCldList until it
 * turns up. TestAssociateEx must register the servers before anything is posted, which is the
 * order Open and Register follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.Utility;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Threading;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.ComponentModel;

namespace Zaltetec.Monitoring.View.Provider
{
    /// <summary>
    /// Holds the session state (roles, company, permissions, login confirmation codes), the request
    /// and response tables, and two timers. Fields are public and are read and written by other
    /// classes as well as by the methods here.
    /// </summary>
    public class CldTcpProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor is private, so this is the only instance. It is built the first time the
        /// type is touched, and its constructor captures that thread's Dispatcher.
        /// </summary>
        public static readonly CldTcpProvider Instance = new CldTcpProvider();
        /// <summary>
        /// Set once in the constructor from Dispatcher.CurrentDispatcher, so it belongs to the
        /// thread that first used CldTcpProvider.
        /// </summary>
        protected Dispatcher dispatcher;

        // 1.1.1.0版本原有代码开始
        System.Timers.Timer realtimer = new System.Timers.Timer(5000);
        /// <summary>
        /// Heartbeat timer, 5000 ms. It is started and stopped only through StartHeartBeat and
        /// StopHeartBeat, and each tick runs heartbeattimer_Elapsed.
        /// </summary>
        System.Timers.Timer heartbeattimer = new System.Timers.Timer(5000);
        /// <summary>
        /// Filled by RefreshCfg. Each product type maps to a list of 11 slots indexed by the slot
        /// number taken from a zip entry name. Enumerable.Repeat puts the same one-byte array
        /// object into every slot that has not been replaced yet.
        /// </summary>
        public Dictionary<ProductType, List<byte[]>> ParamListBuffer = new Dictionary<ProductType, List<byte[]>>();
        private int userid = 0;

        /// <summary>
        /// Cdecl matches the calling convention clientcomm uses when it calls back into managed
        /// code. The callback gets the identify code of the original request, the message type, and
        /// a pointer and length for the raw payload.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate int FN_MSG_HANDLE(UInt32 ulIdentifyCode, UInt16 unMsgType, void* pstMsg, Int32 lMsgLen);

        /// <summary>
        /// The delegates passed to the native library are kept in fields so the garbage collector
        /// does not collect them while the library still holds their function pointers. fn is used
        /// for single-server setups.
        /// </summary>
        private FN_MSG_HANDLE fn;
        /// <summary>
        /// Callback bound to ReceiveData for the first server when TestAssociateEx registers two
        /// servers.
        /// </summary>
        private FN_MSG_HANDLE fn1;
        /// <summary>
        /// Callback bound to CldReceiveData for the second server when TestAssociateEx registers
        /// two servers.
        /// </summary>
        private FN_MSG_HANDLE fn2;
        /// <summary>
        /// Built by SetErrorDic in the constructor. It maps reason codes from server notices to
        /// display text, and Register reads it to turn its reply into a message.
        /// </summary>
        public Dictionary<int, string> ErrorDic;
        #region CommInterface
        #region 通信接口
        /// <summary>
        /// Older single-server entry point. TestAssociate passes it the pinned bytes of the IP
        /// string together with the port and callback.
        /// </summary>
        [DllImport("clientcomm.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int InitHwComm(byte* ServerIpAddr, int lServerPort, FN_MSG_HANDLE fnMsgHandle);
        /// <summary>
        /// Older send call without a server type. The shown code posts only through
        /// PostHwCommMsgEx.
        /// </summary>
        [DllImport("clientcomm.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe UInt32 PostHwCommMsg(byte ucCmdType, UInt16 unMsgType, void* pstMsgBuff, Int32 lMsgLen);
        /// <summary>
        /// Older call that changes the server address. SetServerIP passes it pinned IP bytes.
        /// </summary>
        [DllImport("clientcomm.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int SetHwCommIpInfo(byte* ServerIpAddr);
        #endregion CommInterface

        #region  通信接口2.0
        /// <summary>
        /// Takes a pointer to a contiguous block of ST_SERVERINFO_PARAM records and the record
        /// count. TestAssociateEx builds that block in unmanaged memory.
        /// </summary>
        [DllImport("clientcomm.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitHwCommEx(IntPtr pstServerInfoParamTable, int lFnServerInfoTableLen);
        /// <summary>
        /// Returns a uint identify code for the posted message. Per the note on PostDataEx, 0 means
        /// the send failed. lServerType selects which registered server receives it.
        /// </summary>
        [DllImport("clientcomm.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe UInt32 PostHwCommMsgEx(int lServerType, byte ucCmdType, UInt16 unMsgType, void* pstMsgBuff, Int32 lMsgLen);
        /// <summary>
        /// Takes a pointer to a zero-terminated IP string for the given server type. SetServerIPEx
        /// builds that string in unmanaged memory.
        /// </summary>
        [DllImport("clientcomm.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetHwCommIpInfoEx(int lServerType, IntPtr ServerIpAddr);
        /// <summary>
        /// Encrypt and Dencrypt both read the result back from the same buffer they pass in, so
        /// they rely on the transform happening in place. The flag is 1 in Encrypt and 0 in
        /// Dencrypt.
        /// </summary>
        [DllImport("clientcomm.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr HwCommEncryptBuffer(IntPtr pcSrc, int lLen, int lFlag);


        /// <summary>
        /// Marshalled record for one server. The IP travels as a fixed 32-character inline field,
        /// and the delegate is marshalled as a function pointer. TestAssociateEx turns each record
        /// into bytes of exactly Marshal.SizeOf length, so the field order here is the layout the
        /// native side reads.
        /// </summary>
        public struct ST_SERVERINFO_PARAM
        {
            public int lServerType; //服务器类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String pcServerIpAddr;//服务器IP地址
            public int lServerPort;//服务器端口
            public FN_MSG_HANDLE fnMsgHandle;//报文处理函数                                            
        }

        #endregion

        /// <summary>
        /// 经 clientcomm 发送报文并记下请求，返回本报文的识别码(发送失败为0)
        /// </summary>
        public unsafe uint PostDataEx(ushort msgtype, byte[] buff, int len, IGetBuffer request, int servertype)
        {
            // Assigned inside the fixed block, which pins buff only for the duration of the native
            // call.
            uint identifycode;
            fixed (byte* ptr = buff)
            {
                identifycode = PostHwCommMsgEx(servertype, 0, msgtype, ptr, len);
            }
            // Server type 0 records into RequestList. Every other value records into
            // CldRequestList.
            Dictionary<uint, IGetBuffer> requests = servertype == 0 ? RequestList : CldRequestList;
            // Locks the chosen dictionary itself, so access from other code is serialized only if
            // that code locks the same object.
            lock (requests)
            {
                // 识别码依次递增，只保留最近的100个请求
                requests.Remove(identifycode - 100);
                // The indexer overwrites any request already stored under the same code, so a
                // repeated code keeps only the latest request.
                requests[identifycode] = request;
            }
            return identifycode;
        }

        #endregion CommInterface
        #region Properties
        public bool IsRegistered = false;
        /// <summary>
        /// Only hopeCloud counts as the group variant. The single-server types,
        /// ClientMultiStations, any other value and a null PresentServerType all return false.
        /// </summary>
        public bool IsHWGroup()
        {
            switch (this.PresentServerType)
            {
                case ServerType.SingleDFIG:
                case ServerType.SingleFullPower:
                case ServerType.SingleSolar:
                case ServerType.ClientMultiStations:
                    return false;
                case ServerType.hopeCloud:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for the three Single* server types. ClientMultiStations, hopeCloud, any other
        /// value and null return false.
        /// </summary>
        public bool IsSingleServer()
        {
            switch (this.PresentServerType)
            {
                case ServerType.SingleDFIG:
                case ServerType.SingleFullPower:
                case ServerType.SingleSolar:
                    return true;
                case ServerType.ClientMultiStations:
                case ServerType.hopeCloud:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Null until other code picks a software type. The shown methods never assign it.
        /// </summary>
        public SoftwareType? PresentSoftwareType = null;
        /// <summary>
        /// Read by IsHWGroup and IsSingleServer. While it is null, both return false.
        /// </summary>
        public ServerType? PresentServerType = null;
        private int userRole = 1;
        /// <summary>
        /// Setting the role also pushes it to MainWindowViewModel. Roles above 1 set IsUpLevel1,
        /// roles above 2 set IsUpLevel2, and the value also chooses the CurrentRight text. For
        /// example, role 2 turns on only level 1, role 4 turns on both, and role 0 or 6 turns off
        /// both and gets the unknown-role text. Open sets it from the login notice.
        /// </summary>
        public int UserRole
        {
            get { return userRole; }
            set
            {
                userRole = value;
                if (userRole > 1)
                {
                    MainWindowViewModel.Instance.IsUpLevel1 = true;
                }
                else
                {
                    MainWindowViewModel.Instance.IsUpLevel1 = false;
                }

                if (userRole > 2)
                {
                    MainWindowViewModel.Instance.IsUpLevel2 = true;
                }
                else
                {
                    MainWindowViewModel.Instance.IsUpLevel2 = false;
                }
                // Values outside 1–5 keep the fallback text through the default branch.
                string name = "未知角色";
                switch (userRole)
                {
                    case 3:
                        name = "客服人员";
                        break;
                    case 4:
                        name = "高级客服";
                        break;
                    case 2:
                        name = "高级用户";
                        break;
                    case 1:
                        name = "普通用户";
                        break;
                    case 5:
                        name = "其他用户";
                        break;
                    default:
                        name = "未知角色";
                        break;
                }
                MainWindowViewModel.Instance.CurrentRight = name;
            }
        }
        private int cldUserRole = 1;
        public int CldUserRole
        {
            get { return cldUserRole; }
            set
            {
                cldUserRole = value;
            }
        }

        private bool isWFAdmin = false;
        /// <summary>
        /// The setter copies the flag to MainWindowViewModel.IsWFAdmin, so the UI binding follows
        /// every assignment.
        /// </summary>
        public bool IsWFAdmin
        {
            get { return isWFAdmin; }
            set
            {
                isWFAdmin = value;
                MainWindowViewModel.Instance.IsWFAdmin = value;
            }
        }

        private bool isCldAdmin = false;
        /// <summary>
        /// The setter copies the flag to MainWindowViewModel.IsCldAdmin, just as IsWFAdmin does.
        /// </summary>
        public bool IsCldAdmin
        {
            get { return isCldAdmin; }
            set
            {
                isCldAdmin = value;
                MainWindowViewModel.Instance.IsCldAdmin = value;
            }
        }

        public string PresentIPAddress = "";
        public bool bCloudLogined = false;
        /// <summary>
        /// Copied into the stQuicklyConfirmInfo field of most outgoing requests, and into the
        /// logout request's two fields. Whatever it holds when a request is built is what the
        /// server receives.
        /// </summary>
        public QUICKLYCONFIRM_INFO QuicklyConfirminfo = new QUICKLYCONFIRM_INFO();
        /// <summary>
        /// Starts with confirm code and login number both at −1. The shown code does not change
        /// them.
        /// </summary>
        public QUICKLYCONFIRM_INFO QuicklyLocal = new QUICKLYCONFIRM_INFO() { LoginConfirmCode = -1, LoginNumber = -1 };
        public QUICKLYCONFIRM_INFO QuicklyCloud = new QUICKLYCONFIRM_INFO() { LoginConfirmCode = -1, LoginNumber = -1 };
        public string PresentPhoneNum = "";
        /// <summary>
        /// While true, each heartbeat tick also sends a heartbeat to server type 1.
        /// </summary>
        public bool IsInMaintainView = false;
        private short companyID;
        public short CompanyID
        {
            get { return companyID; }
            set { companyID = value; }
        }
        private short cldCompanyID;
        public short CldCompanyID
        {
            get { return cldCompanyID; }
            set { cldCompanyID = value; }
        }

        private string companyName;
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }
        public int UserID
        {
            get { return userid; }
            set { userid = value; }
        }
        private int cldUserID;
        public int CldUserID
        {
            get { return cldUserID; }
            set { cldUserID = value; }
        }

        /// <summary>
        /// Shows the phone number set by Open. If PresentPhoneNum is null or empty it returns the
        /// unknown-role text instead.
        /// </summary>
        public string UserName
        {
            get
            {
                try
                {
                    return string.IsNullOrEmpty(PresentPhoneNum) ? "未知角色" : PresentPhoneNum;
                }
                catch (Exception)
                {
                    return "未知角色";
                }
            }
        }
        private int[] userPermission;
        public int[] UserPermission
        {
            get { return userPermission; }
            set { userPermission = value; }
        }
        private int[] cldUserPermission;
        public int[] CldUserPermission
        {
            get { return cldUserPermission; }
            set { cldUserPermission = value; }
        }

        #endregion Properties
        #region Provider API
        /// <summary>
        /// 发送召唤历史数据消息
        /// </summary>
        /// <param name="wfid">场站ID</param>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <param name="timegear"></param>
        /// <param name="pointlist"></param>
        /// <returns>identifycode消息的发送标识</returns>
        public int SendGetChartHistory(DateTime starttime, DateTime endtime, HistoryQueryGear timegear, List<TrendPoint> pointlist, short wfid, int limitnum)
        {

            // Asks server 0 for trend history over the time range. Each TrendPoint becomes one
            // channel holding its fan id and point index. All counts and ids are cast to short, so
            // values above 32767 wrap; for example, a limitnum of 40000 is sent as −25536.
            HISTORYSERVER_GET_HIST_TENDENCY_CHART_REQUEST hist = new HISTORYSERVER_GET_HIST_TENDENCY_CHART_REQUEST();
            hist.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            hist.nWindFieldID = wfid;
            hist.nParamFreq = (short)timegear;
            hist.lStartTime = HopeTools.ConvertDateTime2Int(starttime);
            hist.lEndTime = HopeTools.ConvertDateTime2Int(endtime);
            hist.nChannelNum = (short)pointlist.Count;
            hist.nLimitNum = (short)limitnum;
            hist.stParamChannelInfo = new List<PARAM_CHANNEL_INFO>();

            // Channels are numbered from 1 in list order. Three points, for example, produce
            // channels 1, 2 and 3, and nChannelNum is 3.
            int channelnum = 1;
            FanModel convinfo;
            foreach (TrendPoint item in pointlist)
            {
                convinfo = item.Fan;
                PARAM_CHANNEL_INFO info = new PARAM_CHANNEL_INFO();
                info.nChannelNo = (short)channelnum;
                info.nConvID = (short)convinfo.Fanid;
                info.nParamNo = (short)item.PointIdx;
                hist.stParamChannelInfo.Add(info);
                channelnum++;
            }

            byte[] buff = hist.GetBuffer();
            uint identifycode = this.PostDataEx(207, buff, buff.Length, hist, 0);
            return (int)identifycode;
        }

        /// <summary>
        /// 发送召唤事件消息
        /// </summary>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <param name="convID">风机ID，-1为全部</param>
        /// <param name="eventtype">事件类型，-1为全部</param>
        /// <returns>identifycode消息的发送标识</returns>
        public int SendGetEventsMsg(DateTime starttime, DateTime endtime, short convID, sbyte eventtype, short wfid, short eventnum = 5000, int servertype = 0)
        {
            // Requests an event log. servertype selects both the destination server and which
            // request table (RequestList or CldRequestList) records the request.
            HWNTP_GET_EVENLOG_REQUEST hw = new HWNTP_GET_EVENLOG_REQUEST();
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            hw.stHwMsgEventRecordReq.lMinTime = HopeTools.ConvertDateTime2Int(starttime);
            hw.stHwMsgEventRecordReq.lMaxTime = HopeTools.ConvertDateTime2Int(endtime);
            hw.stHwMsgEventRecordReq.cEventType = eventtype;
            hw.stHwMsgEventRecordReq.nConvFrom = convID;
            hw.stHwMsgEventRecordReq.nWindFieldID = wfid;
            hw.stHwMsgEventRecordReq.nLimitNum = eventnum;
            byte[] buff = hw.GetBuffer();

            uint identifycode = this.PostDataEx(201, buff, buff.Length, hw, servertype);
            return (int)identifycode;
        }

        /// <summary>
        /// 发送召唤波形文件目录的消息
        /// </summary>
        /// <param name="starttime"></param>
        /// <param name="endtime"></param>
        /// <param name="convID">-1为全部</param>
        /// <param name="filetype">波形文件类型，-1为全部类型</param>
        /// <returns>identifycode消息的发送标识</returns>
        public int SendGetFileListMsg(DateTime starttime, DateTime endtime, short convID, sbyte filetype, short wfid, short eventnum = 5000, int servertype = 0)
        {
            // Requests the list of waveform files. The short eventnum fills the lLimitNum field,
            // and servertype routes the request as in SendGetEventsMsg.
            HWNTP_GET_FAULTOSC_LIST_REQUEST hw = new HWNTP_GET_FAULTOSC_LIST_REQUEST();
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            hw.stHwMsgWaveDatalistReq.lMinTime = HopeTools.ConvertDateTime2Int(starttime);
            hw.stHwMsgWaveDatalistReq.lMaxTime = HopeTools.ConvertDateTime2Int(endtime);
            hw.stHwMsgWaveDatalistReq.cFileType = filetype;
            hw.stHwMsgWaveDatalistReq.nConvFrom = convID;
            hw.stHwMsgWaveDatalistReq.nWindFieldID = wfid;
            hw.stHwMsgWaveDatalistReq.lLimitNum = eventnum;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(202, buff, buff.Length, hw, servertype);
            return (int)identifycode;
        }

        public int SendGetDiagnosisListMsg(DateTime starttime, DateTime endtime, short convID, sbyte filetype, short wfid)
        {
            // Requests a diagnosis list from server 0. The sbyte filetype is widened to short for
            // cFileType, so −1 stays −1.
            HWNTP_GET_DIAGNOSIS_LIST_REQUEST hw = new HWNTP_GET_DIAGNOSIS_LIST_REQUEST();
            hw.stHwMsgDiagnosislistReq.lMinTime = HopeTools.ConvertDateTime2Int(starttime);
            hw.stHwMsgDiagnosislistReq.lMaxTime = HopeTools.ConvertDateTime2Int(endtime);
            hw.stHwMsgDiagnosislistReq.cFileType = (short)filetype;
            hw.stHwMsgDiagnosislistReq.nConvFrom = convID;
            hw.stHwMsgDiagnosislistReq.nWindFieldID = wfid;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(2001, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendGetDiagnosisDataMsg(short wfid, short convid, short qureytype, int qureycode = -1, short forcetry = -1)
        {
            // Requests diagnosis data from server 0. qureycode and forcetry default to −1 when the
            // caller leaves them out.
            HWNTP_GET_DIAGNOSIS_DATA_REQUEST diagreq = new HWNTP_GET_DIAGNOSIS_DATA_REQUEST();
            diagreq.stHwMsgDiagnosisDataReq.nWindFieldID = wfid;
            diagreq.stHwMsgDiagnosisDataReq.nConvFromID = convid;
            diagreq.stHwMsgDiagnosisDataReq.nQureyType = qureytype;
            diagreq.stHwMsgDiagnosisDataReq.nForceTry = forcetry;
            diagreq.stHwMsgDiagnosisDataReq.uniQureyCode = qureycode;
            byte[] buff = diagreq.GetBuffer();

            uint identifycode = this.PostDataEx(2002, buff, buff.Length, diagreq, 0);
            return (int)identifycode;
        }

        /// <summary>
        /// 发送更新标记对象的消息
        /// </summary>
        /// <param name="wfid"></param>
        /// <param name="resultright"></param>
        /// <param name="identifycode"></param>
        /// <param name="commenttext"></param>
        /// <returns></returns>
        public int SendSetDiagnosisUserConfirmMsg(short wfid, short resultright, int identifycode, string commenttext)
        {
            // Sends the user's verdict on a diagnosis result to server 0. The comment text is
            // encoded as UTF-8. A null commenttext makes Encoding.GetBytes throw
            // ArgumentNullException before anything is sent.
            HWNTP_SET_DIAGNOSIS_USER_CONFIRM_REQUEST hw = new HWNTP_SET_DIAGNOSIS_USER_CONFIRM_REQUEST();
            hw.stHwMsgDiagnosisUserConfirmReq.nWindFieldID = wfid;
            hw.stHwMsgDiagnosisUserConfirmReq.nIsResultRight = resultright;
            hw.stHwMsgDiagnosisUserConfirmReq.lIdentifyCode = identifycode;
            hw.stHwMsgDiagnosisUserConfirmReq.acCommentText = System.Text.Encoding.UTF8.GetBytes(commenttext);
            byte[] buff = hw.GetBuffer();
            uint identifycode1 = this.PostDataEx(2003, buff, buff.Length, hw, 0);
            return (int)identifycode1;
        }

        /// <summary>
        /// 发送召唤波形数据的消息
        /// </summary>
        /// <param name="fileID">波形文件ID</param>
        /// <returns>identifycode消息的发送标识</returns>
        public int SendGetFileDataMsg(int fileID, short wfid, int servertype = 0)
        {
            // Requests one waveform file by its identify code. servertype routes the request as in
            // SendGetEventsMsg.
            HWNTP_GET_FAULTOSC_DATA_REQUEST hw = new HWNTP_GET_FAULTOSC_DATA_REQUEST();
            hw.stHwMsgGetWaveDataReq.nWindFieldID = wfid;
            hw.stHwMsgGetWaveDataReq.ulFileIdentifyCode = fileID;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(203, buff, buff.Length, hw, servertype);
            return (int)identifycode;
        }

        public int SendGetFileVersionMsg(int type)
        {
            Monitoring.Client.GetServerConfigRequest hw0 = new GetServerConfigRequest();
            hw0.FileType = type;
            byte[] buff = hw0.GetBuffer();
            return -1;
        }

        public int SendGetServerCfgMsg(int filetype)
        {
            Monitoring.Client.GetServerFileConfRequest hw0 = new GetServerFileConfRequest();
            hw0.FileType = filetype;
            byte[] buff = hw0.GetBuffer();
            return -1;
        }

        public int SendGetConvAdapterCommStateMsg()
        {
            return -1;
        }

        public int SendGetDayConvParamRecordMsg(DateTime day, List<HistPointDef> histpoints)
        {
            DateTime start_day = new DateTime(day.Year, day.Month, day.Day, 0, 0, 0).ToUniversalTime();
            DateTime end_day = new DateTime(day.Year, day.Month, day.Day, 23, 59, 59).ToUniversalTime();
            Monitoring.Client.HistDataDayRequest hw0 = new HistDataDayRequest();
            hw0.MinTime = HopeTools.ConvertDateTime2Int(start_day);
            hw0.MaxTime = HopeTools.ConvertDateTime2Int(end_day);
            hw0.ParamNum = (byte)histpoints.Count;
            hw0.HistPointInfos = new List<Monitoring.Client.HistDataPointInfo>();
            for (int i = 0; i < hw0.ParamNum; i++)
            {
                HistDataPointInfo args = new HistDataPointInfo();
                args.InvID = histpoints[i].InvID;
                args.ParamID = (byte)(histpoints[i].PointID + 1);
                hw0.HistPointInfos.Add(args);
            }

            byte[] buff = hw0.GetBuffer();
            return -1;
        }

        public int SendGetMonthConvParamRecordMsg(DateTime month, List<HistPointDef> histpoints)
        {
            DateTime NextMonth = month.AddMonths(1);
            DateTime temptime = new DateTime(NextMonth.Year, NextMonth.Month, 1, 23, 59, 59);
            DateTime end_day = temptime.AddDays(-1).ToUniversalTime();
            DateTime start_day = new DateTime(month.Year, month.Month, 1, 0, 0, 0).ToUniversalTime();
            Monitoring.Client.HistDataMonthRequest hw0 = new HistDataMonthRequest();
            hw0.MinTime = HopeTools.ConvertDateTime2Int(start_day);
            hw0.MaxTime = HopeTools.ConvertDateTime2Int(end_day);
            hw0.ParamNum = (byte)histpoints.Count;
            hw0.HistPointInfos = new List<HistDataPointInfo>();
            for (int i = 0; i < hw0.ParamNum; i++)
            {
                HistDataPointInfo args = new HistDataPointInfo();
                args.InvID = histpoints[i].InvID;
                args.ParamID = (byte)(histpoints[i].PointID + 1);
                hw0.HistPointInfos.Add(args);
            }

            byte[] buff = hw0.GetBuffer();
            return -1;
        }

        public int SendGetYearConvParamRecordMsg(DateTime year, List<HistPointDef> histpoints)
        {
            DateTime end = new DateTime(year.Year, 12, 31, 23, 59, 59).ToUniversalTime();
            DateTime start = new DateTime(year.Year, 1, 1, 0, 0, 0).ToUniversalTime();
            Monitoring.Client.HistDataYearRequest hw0 = new HistDataYearRequest();
            hw0.MinTime = HopeTools.ConvertDateTime2Int(start);
            hw0.MaxTime = HopeTools.ConvertDateTime2Int(end);
            hw0.ParamNum = (byte)histpoints.Count;
            hw0.HistPointInfos = new List<HistDataPointInfo>();
            for (int i = 0; i < hw0.ParamNum; i++)
            {
                HistDataPointInfo args = new HistDataPointInfo();
                args.InvID = histpoints[i].InvID;
                args.ParamID = (byte)(histpoints[i].PointID + 1);
                hw0.HistPointInfos.Add(args);
            }

            byte[] buff = hw0.GetBuffer();
            return -1;
        }

        public int SendGetAdapterCfgMsg(UInt32 version)
        {
            Monitoring.Client.GetAdapterCfgRequest hw = new GetAdapterCfgRequest();
            hw.Version = version;
            byte[] buff = hw.GetBuffer();
            return -1;
        }

        public int SendSetAdapterCfgMsg(UInt32 version, Int16 maxnum, string windfeildname, List<AdapterCfg> adapters)
        {
            // Sends an adapter configuration to server 0. ConvNum is taken from adapters.Count,
            // not passed separately.
            SetAdapterCfgRequest hw = new SetAdapterCfgRequest();
            hw.VerSion = version;
            hw.MaxConvNum = maxnum;
            hw.ConvNum = (short)adapters.Count;
            hw.FieldName = windfeildname;
            hw.Adapters = adapters;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(1008, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendGetFaultStatisticMsg(short wfid, FaultRecordType type, int year, int requestdata = 0)
        {
            // Requests fault statistics for one year from server 0. The FaultRecordType value is
            // cast to short for nQueryType.
            HWNTP_GET_FAULT_STAT_REQ hw = new HWNTP_GET_FAULT_STAT_REQ();
            hw.stHwMsgFaultStatReq.nWindFieldID = wfid;
            hw.stHwMsgFaultStatReq.lYear = year;
            hw.stHwMsgFaultStatReq.nQueryType = (short)type;
            hw.stHwMsgFaultStatReq.ReqestData = requestdata;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(601, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendGetUserInfoMsgHV()
        {
            Monitoring.Client.GetUserInfoRequest hw = new GetUserInfoRequest();
            byte[] buff = hw.GetBuffer();
            return -1;
        }

        public int SendSetUserInfoMsg(UserModel user)
        {
            // Sends the user's phone number and a UTF-8 password to server 0.
            HWNTP_SET_USER_INFO_REQUEST hw = new HWNTP_SET_USER_INFO_REQUEST();
            hw.CellPhoneNumber = user.Username;
            hw.Password = Encoding.UTF8.GetBytes(user.Password);
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(65, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendHeartBeatMsg(int servertype = 0)
        {
            // Sends a heartbeat carrying the current QuicklyConfirminfo. heartbeattimer_Elapsed
            // calls it with server type 0, and also with 1 while maintenance view is active.
            ST_HWNTP_HEARTBEAT_MSG hw = new ST_HWNTP_HEARTBEAT_MSG();
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(2, buff, buff.Length, hw, servertype);
            return (int)identifycode;
        }

        /// <summary>
        /// 发送主动告警或主动检修应答
        /// </summary>
        /// <returns></returns>
        public int SendBackNoticeMsg(ST_HWNTP_NEW_NOTICE_MSG notice)
        {
            // Replies to a server notice by echoing its stNoticeData. A notice reason of 1 is
            // serialized with GetNoticeBuffer and every other reason with GetMaintainBuffer. Both
            // replies go to server 0.
            ST_HWNTP_NEW_NOTICE_ACK noticeback = new ST_HWNTP_NEW_NOTICE_ACK();
            noticeback.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            noticeback.stNoticeData = notice.stNoticeData;

            if (notice.lNoticeReason == 1)
            {
                byte[] buff = noticeback.GetNoticeBuffer();
                uint identifycode = this.PostDataEx(3, buff, buff.Length, noticeback, 0);
                return (int)identifycode;
            }
            else
            {
                byte[] buff = noticeback.GetMaintainBuffer();
                uint identifycode = this.PostDataEx(3, buff, buff.Length, noticeback, 0);
                return (int)identifycode;
            }
        }
        /// <summary>
        /// Temporary credential holders that other code can set. The shown methods neither read nor
        /// write them.
        /// </summary>
        public byte[] TempPassword = null;
        public string TempPhonenum = string.Empty;
        public string TempMacaddr = string.Empty;

        /// <summary>
        /// 1.1.1.0登录不需要客户端指定ip地址，直接使用工作区的ip
        /// </summary>
        /// <returns></returns>
        public int SendLoginMsg(int[] userrole, string usrname, byte[] pswd, string phonenum, string macaddr, int servertype = 0)
        {
            // Builds a login request. The role list is sent as given. cPrivilege becomes 1 only
            // when the first role is 3, 4 or 5; for example, [4] sets it and [2] leaves the
            // default. Open passes an empty array, so the privilege keeps its default.
            HWNTP_LOGIN_USER_INFO_REQUEST hw = new HWNTP_LOGIN_USER_INFO_REQUEST();
            hw.stRoleInfo = new ST_ROLE_INFO();
            hw.stRoleInfo.lRoleNum = userrole.Length;
            hw.stRoleInfo.alRole = userrole;
            if (userrole != null)
            {
                if (userrole.Length > 0)
                {
                    if (userrole[0] > 2 && userrole[0] < 6)
                    {
                        hw.cPrivilege = 1;
                    }
                }
            }
            hw.CellPhoneNumber = phonenum;
            hw.MacAddr = macaddr;
            hw.Password = pswd;
            hw.PhoneRegisterID = "";
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(62, buff, buff.Length, hw, servertype);
            return (int)identifycode;
        }

        public int SendRegisterMsg(string usrname, byte[] pswd, Int16 companyid, string phonenum, string macaddr, int[] userright, Int32 userid, int servertype)
        {
            // Builds a registration request. cRegisterType stays 0 when no rights are given and
            // becomes 1 as soon as userright has at least one entry. Register passes an empty
            // array and user id 0, so it always sends type 0.
            HWNTP_REGISTER_USER_INFO_REQUEST hw = new HWNTP_REGISTER_USER_INFO_REQUEST();
            hw.CellPhoneNumber = phonenum;
            hw.CompanyID = companyid;
            hw.MacAddr = macaddr;
            hw.Password = pswd;
            hw.stRoleInfo = new ST_ROLE_INFO();
            hw.stRoleInfo.lRoleNum = userright.Length;
            hw.stRoleInfo.alRole = userright;
            hw.UserName = usrname;
            hw.cRegisterType = 0;
            hw.lUserID = userid;
            if (userright.Length > 0)
            {
                hw.cRegisterType = 1;
            }
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(63, buff, buff.Length, hw, servertype);
            return (int)identifycode;
        }

        public int SendLogoutMsg(int servertype = 0)
        {
            // Logout carries only the confirm code and login number from QuicklyConfirminfo, not
            // the whole struct.
            HWNTP_LOGOUT_INFO_REQUEST hw = new HWNTP_LOGOUT_INFO_REQUEST();
            hw.LoginConfirmCode = this.QuicklyConfirminfo.LoginConfirmCode;
            hw.LoginNumber = this.QuicklyConfirminfo.LoginNumber;

            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(55, buff, buff.Length, hw, servertype);
            return (int)identifycode;
        }

        /// <summary>
        /// 发送召唤服务器软件版本信息的消息
        /// </summary>
        /// <returns></returns>
        public int SendGetServerSoftwareVerMsg()
        {
            // Requests the server software version from server 0.
            HWNTP_CFG_GET_SERVERSOFTWAREVER_REQUEST hw = new HWNTP_CFG_GET_SERVERSOFTWAREVER_REQUEST();
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(70, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendGetCloudSysVerMsg()
        {
            // Requests the cloud system version from server 0.
            CFG_GET_CLOUDSERVER_REQUEST hw = new CFG_GET_CLOUDSERVER_REQUEST();
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(71, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendGetWFSysVerMsg(short wfid)
        {
            // Requests the system version of one wind field from server 0.
            HWNTP_CFG_GET_WFSYSVER_REQUEST hw = new HWNTP_CFG_GET_WFSYSVER_REQUEST();
            hw.nWindFiledID = wfid;
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(72, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendGetWFCfgFileMsg(short wfid, byte filetype, byte servertype)
        {
            // Requests a configuration file. The byte servertype goes into the request body as
            // cServerType, while the message itself is always posted to server 0. GetFanInfo uses
            // file type 2.
            HWNTP_CFG_GET_WFCFGFILE_REQUEST hw = new HWNTP_CFG_GET_WFCFGFILE_REQUEST();
            hw.nWindFieldID = wfid;
            hw.cFileType = filetype;
            hw.cServerType = servertype;
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(73, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendSetWFCfgFileMsg()
        {
            return -1;
        }

        public int SendGetWFAdapterMsg(short wfid, UInt32 version = 0)
        {
            // Requests the adapter table of a wind field from server 0. version defaults to 0.
            HWNTP_GET_WFADAPTER_REQUEST hw = new HWNTP_GET_WFADAPTER_REQUEST();
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            hw.nWindFieldID = wfid;
            hw.lVerSion = version;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(75, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendSetWFAdapterMsg(short wfid, short maxconvid, short convnum, List<SET_ADAPER_INFO> adapterlist)
        {
            // Sends an adapter table to server 0. convnum is passed in separately and is not
            // derived from adapterlist.
            HWNTP_SET_WFADAPTER_REQUEST hw = new HWNTP_SET_WFADAPTER_REQUEST();
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            hw.nWindFieldID = wfid;
            hw.nMaxConvID = maxconvid;
            hw.nConvNum = convnum;
            hw.stAdapterInfo = adapterlist;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(76, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendGetLicenseInfoMsg(short wfid)
        {
            // Requests license information for one wind field from server 0.
            HWNTP_GET_LICENSE_INFO_REQUEST hw = new HWNTP_GET_LICENSE_INFO_REQUEST();
            hw.nWindFieldID = wfid;
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(85, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }
        #region 1.1.1.0新协议
        /// <summary>
        /// 发送召唤总览参数的消息
        /// </summary>
        /// <returns>identifycode消息的发送标识</returns>
        public int SendGetOverviewParamMsg()
        {
            // Requests overview parameters from server 0. realtimer_Elapsed calls this on every
            // tick.
            HWNTP_GET_OVERVIEWPARAM_DATA_REQUEST hw = new HWNTP_GET_OVERVIEWPARAM_DATA_REQUEST();
            hw.stQuicklyConfirmInfo = this.QuicklyConfirminfo;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(401, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }
        /// <summary>
        /// 获取风场界面数据
        /// </summary>
        /// <param name="wfid">风场ID</param>
        /// <returns></returns>
        public int SendGetWindFieldViewParamMsg(short wfid)
        {
            // Requests the view data of one wind field from server 0.
            HWNTP_GET_WINDFIELD_VIEWPARAM_REQUEST hw = new HWNTP_GET_WINDFIELD_VIEWPARAM_REQUEST();
            hw.nWindFieldID = wfid;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(402, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        /// <summary>
        /// 获取单个风机的全部特征参数
        /// </summary>
        /// <param name="wfid"></param>
        /// <param name="convid"></param>
        /// <returns></returns>
        public int SendGetConvAllParamMsg(short wfid, short convid)
        {
            // Requests all feature parameters of one converter from server 0.
            HWNTP_GET_CONV_ALLPARAM_REQUEST hw = new HWNTP_GET_CONV_ALLPARAM_REQUEST();
            hw.nWindFieldID = wfid;
            hw.nConvFrom = convid;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(403, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        public int SendGetActivePowerCurveMsg(short wfid, short convid)
        {
            // Requests the active power curve of one converter from server 0.
            HWNTP_GET_ACTIVEPOWER_CURVE_REQUEST hw = new HWNTP_GET_ACTIVEPOWER_CURVE_REQUEST();
            hw.nWindFieldID = wfid;
            hw.nConvID = convid;
            byte[] buff = hw.GetBuffer();
            uint identifycode = this.PostDataEx(404, buff, buff.Length, hw, 0);
            return (int)identifycode;
        }

        #endregion
        /// <summary>
        /// Copies the input into an array one byte longer, so the unmanaged copy ends in a zero
        /// byte. The native call gets the length without that byte. Afterwards the original length
        /// is read back from the same block. For example, 16 input bytes use a 17-byte block and
        /// return 16 bytes. A null input throws before the try block; any exception inside it frees
        /// the block and returns null.
        /// </summary>
        public byte[] Encrypt(byte[] bytes)
        {
            byte[] good = new byte[bytes.Length + 1];
            System.Array.Copy(bytes, good, bytes.Length);

            IntPtr intPtr = IntPtr.Zero;
            try
            {

                //使用Unmanaged空间进行加密操作
                intPtr = Marshal.AllocHGlobal(good.Length);
                Marshal.Copy(good, 0, intPtr, good.Length);
                IntPtr strRes = HwCommEncryptBuffer(intPtr, good.Length - 1, 1);
                byte[] securetext = new byte[bytes.Length];
                Marshal.Copy(intPtr, securetext, 0, bytes.Length);
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
                return securetext;

            }
            catch
            {

                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
                return null;
            }
        }

        /// <summary>
        /// The same steps as Encrypt, with flag 0 for the native transform. On success or error the
        /// unmanaged block is freed the same way, and any exception inside the try block returns
        /// null.
        /// </summary>
        public byte[] Dencrypt(byte[] bytes)
        {
            byte[] good = new byte[bytes.Length + 1];
            System.Array.Copy(bytes, good, bytes.Length);

            IntPtr intPtr = IntPtr.Zero;
            try
            {
                intPtr = Marshal.AllocHGlobal(good.Length);
                Marshal.Copy(good, 0, intPtr, good.Length);
                IntPtr strRes = HwCommEncryptBuffer(intPtr, good.Length - 1, 0);
                byte[] securetext = new byte[bytes.Length];
                Marshal.Copy(intPtr, securetext, 0, bytes.Length);

                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
                return securetext;

            }
            catch
            {

                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
                return null;
            }
        }
        /// <summary>
        /// Filled by ReceiveData. It maps an identify code to every response received for that
        /// code, so a code can collect several messages. ReceiveData may replace this dictionary
        /// with a trimmed copy, so read it under responseLock.
        /// </summary>
        public Dictionary<uint, ResponseStruct> ResponseList = new Dictionary<uint, ResponseStruct>();
        private readonly object responseLock = new object();
        /// <summary>
        /// Polls up to 20 times for a response to uMsgIndex and sleeps 300 ms after each normal
        /// miss, so a missing reply gives up after about 6 s. There is one special case: a lone
        /// notice whose nNoticeType is 2. Then Monitor.Wait releases the lock for up to 300 ms so
        /// ReceiveData can add the next message, and continue skips the Sleep. If only that notice
        /// ever arrives, all 20 rounds are spent this way and the result is false.
        /// </summary>
        public bool SearchRespInList(uint uMsgIndex)
        {
            bool reval = false;
            for (int i = 0; i < 20; i++)
            {
                lock (Instance.responseLock)
                {
                    // Instance and this are the same object, because the constructor is private
                    // and only Instance exists.
                    if (Instance.ResponseList.ContainsKey(uMsgIndex))
                    {
                        //这里增加两次过滤，两条消息一起回来时就不会存在滤波问题了
                        if (Instance.ResponseList[uMsgIndex].ResponseList.Count == 1 && Instance.ResponseList[uMsgIndex].ResponseList[0] is Monitoring.Client.ST_HWNTP_NEW_NOTICE_MSG &&
                            ((Instance.ResponseList[uMsgIndex].ResponseList[0] as Monitoring.Client.ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 2))
                        {
                            System.Threading.Monitor.Wait(Instance.responseLock, 300);
                            continue;
                        }
                        reval = true;
                        break;
                    }
                }
                System.Threading.Thread.Sleep(300);
            }

            return reval;
        }

        /// <summary>
        /// The second server's counterpart of ResponseList. CldReceiveData fills and trims it under
        /// cldResponseLock.
        /// </summary>
        public Dictionary<uint, ResponseStruct> CldResponseList = new Dictionary<uint, ResponseStruct>();
        private readonly object cldResponseLock = new object();
        /// <summary>
        /// Requests posted with a server type other than 0 are recorded here by PostDataEx.
        /// </summary>
        public Dictionary<uint, Monitoring.Client.IGetBuffer> CldRequestList = new Dictionary<uint, IGetBuffer>();

        /// <summary>
        /// Same polling as SearchRespInList: up to 20 checks, 300 ms apart, about 6 s in total. It
        /// has no notice-type filter, so the first stored response of any kind ends the wait with
        /// true.
        /// </summary>
        public bool SearchRespInCldList(uint uMsgIndex)
        {
            bool reval = false;
            for (int i = 0; i < 20; i++)
            {
                lock (Instance.cldResponseLock)
                {
                    if (Instance.CldResponseList.ContainsKey(uMsgIndex))
                    {
                        reval = true;
                        break;
                    }
                }
                System.Threading.Thread.Sleep(300);
            }

            return reval;
        }

        #endregion Provider API

        //构造函数中初始化
        private CldTcpProvider()
        {
            // Only subscribes the timer handlers and builds ErrorDic. Neither timer starts until
            // StartHeartBeat or StartRealTimer is called.
            dispatcher = Dispatcher.CurrentDispatcher;
            realtimer.Elapsed += new System.Timers.ElapsedEventHandler(realtimer_Elapsed);
            heartbeattimer.Elapsed += new System.Timers.ElapsedEventHandler(heartbeattimer_Elapsed);
            SetErrorDic();
        }

        #region TestTcpProvider
        /// <summary>
        /// 和服务器建立初始关系
        /// </summary>
        /// <param name="str"></param>
        /// <param name="port"></param>
        public unsafe void TestAssociate(string str, int port)
        {
            // Keeping the delegate in fn holds it alive for as long as the native library may call
            // it. The IP is encoded with the system default code page.
            fn = new FN_MSG_HANDLE(ReceiveData);
            byte[] ipaddr = System.Text.Encoding.Default.GetBytes(str);
            fixed (byte* ptr2 = ipaddr)
            {
                int iRet = CldTcpProvider.InitHwComm(ptr2, port, fn);
            }
        }

        /// <summary>
        /// Registers one or two servers with clientcomm. With one server, its responses go to
        /// ReceiveData. With two, entry 0 goes to ReceiveData and entry 1 to CldReceiveData. Each
        /// list needs at least servercount items. Any count other than 1 or 2 registers nothing.
        /// </summary>
        public unsafe void TestAssociateEx(int servercount, List<string> str, List<int> port, List<int> servertype)
        {
            if (servercount == 1)
            {
                fn = new FN_MSG_HANDLE(ReceiveData);
                ST_SERVERINFO_PARAM server1 = new ST_SERVERINFO_PARAM
                {
                    lServerType = servertype[0],
                    lServerPort = port[0],
                    pcServerIpAddr = str[0],
                    fnMsgHandle = fn

                };

                // The unmanaged block is sized with Marshal.SizeOf so it matches the bytes
                // StructToBytes produces for one record.
                IntPtr server_list = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ST_SERVERINFO_PARAM)));
                byte[] buff0 = HopeTools.StructToBytes(server1, Marshal.SizeOf(server1));
                Marshal.Copy(buff0, 0, server_list, buff0.Length);
                CldTcpProvider.InitHwCommEx(server_list, servercount);
            }
            else if(servercount == 2) {
                ST_SERVERINFO_PARAM[] servers = new ST_SERVERINFO_PARAM[servercount];
                fn1 = new FN_MSG_HANDLE(ReceiveData);
                ST_SERVERINFO_PARAM server1 = new ST_SERVERINFO_PARAM
                {
                    lServerType = servertype[0],
                    lServerPort = port[0],
                    pcServerIpAddr = str[0],
                    fnMsgHandle = fn1
                };
                servers[0] = server1;

                fn2 = new FN_MSG_HANDLE(CldReceiveData);
                ST_SERVERINFO_PARAM server2 = new ST_SERVERINFO_PARAM
                {
                    lServerType = servertype[1],
                    lServerPort = port[1],
                    pcServerIpAddr = str[1],
                    fnMsgHandle = fn2
                };

                servers[1] = server2;
                // The two records are serialized separately and concatenated, so the block holds
                // them back to back in the order the native call reads them: record 0, then record
                // 1.
                IntPtr server_list = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ST_SERVERINFO_PARAM)) * servercount);

                byte[] buff0 = HopeTools.StructToBytes(server1, Marshal.SizeOf(server1));
                byte[] buff1 = HopeTools.StructToBytes(server2, Marshal.SizeOf(server2));

                byte[] buff2 = buff0.Concat(buff1).ToArray();
                Marshal.Copy(buff2, 0, server_list, buff2.Length);
                CldTcpProvider.InitHwCommEx(server_list, servercount);
            }
            

        }

        /// <summary>
        /// 告知服务器端的装置已经更换IP地址了
        /// </summary>
        /// <param name="ipaddr"></param>
        public unsafe void SetServerIP(string ipaddr)
        {
            // Pins the default-code-page bytes of the address only for the duration of the native
            // call.
            byte[] ipaddr_byte = System.Text.Encoding.Default.GetBytes(ipaddr);
            fixed (byte* ptr2 = ipaddr_byte)
            {
                int iRet = CldTcpProvider.SetHwCommIpInfo(ptr2);
            }
        }

        public void SetServerIPEx(string ipaddr, int servertype)
        {
            byte[] ipaddr_byte = System.Text.Encoding.Default.GetBytes(ipaddr);
            byte[] good = new byte[ipaddr_byte.Length + 1];
            System.Array.Copy(ipaddr_byte, good, ipaddr_byte.Length);
            IntPtr ip = IntPtr.Zero;
            try
            {
                ip = Marshal.AllocHGlobal(good.Length);
                Marshal.Copy(good, 0, ip, good.Length);
                CldTcpProvider.SetHwCommIpInfoEx(servertype, ip);
            }
            catch
            {
            }
            finally
            {
                if (ip != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ip);
                }
            }

        }
        public bool TestGetUser()
        {
            return true;
        }


        /// <summary>
        /// 把服务器的产品定义包(zip，条目名为 大类/小类/协议/槽号_名称)放入ParamListBuffer
        /// </summary>
        public void RefreshCfg(object para)
        {
            // para must be a byte[] holding a zip archive. Each entry name must have at least four
            // '/'-separated parts. The first three form the ProductType key. The digits before the
            // first '_' in the fourth part select the slot; for example, "A/B/C/3_name" fills slot
            // 3. A slot outside 0–10 throws ArgumentOutOfRangeException, and a fourth part without
            // a leading number throws FormatException. Either one stops the rest of the archive.
            using (ZipArchive zip = new ZipArchive(new MemoryStream((byte[])para)))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string[] names = entry.FullName.Split('/');
                    ProductType pt = new ProductType { BigType = names[0], SmallType = names[1], Protocol = names[2] };
                    if (!ParamListBuffer.ContainsKey(pt))
                    {
                        // A new product type starts with 11 placeholder slots, so any later slot
                        // index from 0 to 10 can be assigned directly.
                        ParamListBuffer.Add(pt, Enumerable.Repeat(new byte[1], 11).ToList());
                    }
                    using (MemoryStream ms = new MemoryStream())
                    {
                        entry.Open().CopyTo(ms);
                        ParamListBuffer[pt][int.Parse(names[3].Split('_')[0])] = ms.ToArray();
                    }
                }
            }
        }


        /// <summary>
        /// Callback for the first server. It logs the message, asks CldMessageFactory for a
        /// response object matching unMsgType, and returns −1 when there is none. Otherwise it
        /// copies the unmanaged payload into a managed array, parses it, and appends the result
        /// under ulIdentifyCode. It returns 0 on success, and −1 after logging any exception.
        /// </summary>
        public unsafe int ReceiveData(UInt32 ulIdentifyCode, UInt16 unMsgType, void* pstMsg, Int32 lMsgLen)
        {
            try
            {
                Log.SingletonLogger.Instance.Debug(string.Format("RcvMsg,ulIdentifyCode:{0},unMsgType:{1},Length:{2}", ulIdentifyCode, unMsgType, lMsgLen));
                Monitoring.Client.IResponse response = Monitoring.Client.CldMessageFactory.CreateMessage((UInt16)unMsgType);
                if (response == null)
                {
                    return -1;
                }

                // The payload is copied out first, so parsing works on managed memory and does not
                // depend on how long the native pointer stays valid.
                byte[] pbymsg = new byte[lMsgLen];
                //生成托管数据
                using (System.IO.UnmanagedMemoryStream us = new System.IO.UnmanagedMemoryStream((byte*)pstMsg, lMsgLen))
                {
                    us.Read(pbymsg, 0, pbymsg.Length);
                }

                // The fault-data package response also keeps the whole raw payload, in addition to
                // the fields Read parses from it.
                if (response is Monitoring.Client.GetFaultDataPackageResponse)
                {
                    (response as Monitoring.Client.GetFaultDataPackageResponse).AllBuff = pbymsg;
                }

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(pbymsg))
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(ms))
                {
                    response.Read(reader);
                }
                lock (responseLock)
                {
                    // Several messages with the same identify code build up in one ResponseStruct,
                    // which is how SearchRespInList can see a second message after a type-2
                    // notice.
                    if (ResponseList.ContainsKey(ulIdentifyCode))
                    {
                        ResponseList[ulIdentifyCode].ResponseList.Add(response);
                    }
                    else
                    {
                        Monitoring.Client.ResponseStruct rs = new Monitoring.Client.ResponseStruct();
                        rs.Index = ulIdentifyCode;
                        rs.ResponseList.Add(response);
                        ResponseList.Add(ulIdentifyCode, rs);
                    }
                    // After more than 100 codes are stored, the dictionary is rebuilt without the
                    // first 50 in enumeration order. For example, 101 entries shrink to 51. The
                    // lock is on responseLock, not on the dictionary, so swapping the object is
                    // still serialized with SearchRespInList.
                    if (ResponseList.Count > 100)
                    {
                        ResponseList = ResponseList.Skip(50).ToDictionary(o => o.Key, o => o.Value);
                    }
                }

                return 0;
            }
            catch (Exception err)
            {
                Log.SingletonLogger.Instance.Fatal(err.Message);
                Log.SingletonLogger.Instance.Debug(err.StackTrace);
                return -1;
            }
        }
        #endregion TestTcpProvider

        #region CldTcpProvider
        /// <summary>
        /// Callback for the second server, registered by TestAssociateEx when there are two
        /// servers. It parses the message the same way as ReceiveData, but stores into
        /// CldResponseList under cldResponseLock and trims that list with the same 100/50 rule.
        /// </summary>
        public unsafe int CldReceiveData(UInt32 ulIdentifyCode, UInt16 unMsgType, void* pstMsg, Int32 lMsgLen)
        {
            try
            {
                Log.SingletonLogger.Instance.Debug(string.Format("RcvMsg,ulIdentifyCode:{0},unMsgType:{1},Length:{2}", ulIdentifyCode, unMsgType, lMsgLen));
                Monitoring.Client.IResponse response = Monitoring.Client.CldMessageFactory.CreateMessage((UInt16)unMsgType);
                if (response == null)
                {
                    return -1;
                }

                byte[] pbymsg = new byte[lMsgLen];
                //生成托管数据
                using (System.IO.UnmanagedMemoryStream us = new System.IO.UnmanagedMemoryStream((byte*)pstMsg, lMsgLen))
                {
                    us.Read(pbymsg, 0, pbymsg.Length);
                }

                if (response is Monitoring.Client.GetFaultDataPackageResponse)
                {
                    (response as Monitoring.Client.GetFaultDataPackageResponse).AllBuff = pbymsg;
                }

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(pbymsg))
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(ms))
                {
                    response.Read(reader);
                }
                lock (cldResponseLock)
                {
                    if (CldResponseList.ContainsKey(ulIdentifyCode))
                    {
                        CldResponseList[ulIdentifyCode].ResponseList.Add(response);
                    }
                    else
                    {
                        Monitoring.Client.ResponseStruct rs = new Monitoring.Client.ResponseStruct();
                        rs.Index = ulIdentifyCode;
                        rs.ResponseList.Add(response);
                        CldResponseList.Add(ulIdentifyCode, rs);
                    }
                    if (CldResponseList.Count > 100)
                    {
                        CldResponseList = CldResponseList.Skip(50).ToDictionary(o => o.Key, o => o.Value);
                    }
                }

                return 0;
            }
            catch (Exception err)
            {
                Log.SingletonLogger.Instance.Fatal(err.Message);
                Log.SingletonLogger.Instance.Debug(err.StackTrace);
                return -1;
            }
        }
        public void CldRefreshCfg(object para)
        {
        }
        #endregion CldTcpProvider

        #region 服务器交互
        /// <summary>
        /// 向服务器取产品定义包(配置文件类型2)
        /// </summary>
        public void GetFanInfo()
        {
            // Asks server 0 for configuration file type 2 of the wind field held by
            // TcpProvider.Instance. It then blocks for up to about 6 s, and feeds every
            // GetServerFileConfResponse stored under the code into RefreshCfg. When nothing
            // arrives, ParamListBuffer is left unchanged.
            uint identifycode = (uint)SendGetWFCfgFileMsg(TcpProvider.Instance.WindFieldID, 2, 0);
            if (SearchRespInList(identifycode))
            {
                foreach (var file in ResponseList[identifycode].ResponseList.OfType<GetServerFileConfResponse>())
                {
                    RefreshCfg(file.FileDatas);
                }
            }
        }
        #endregion 服务器交互
        #region Helper
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each code may appear only once here. Codes
        /// are grouped in ranges (50s, 70s, 100s, 200s, 400s, 600s, 800s, 2000s). Register falls
        /// back to the text for 50 when a reason is missing.
        /// </summary>
        private void SetErrorDic()
        {
            ErrorDic = new Dictionary<int, string>();
            ErrorDic.Add(50, "未知异常");
            ErrorDic.Add(51, "查询数据库失败");
            ErrorDic.Add(52, "快速验证码失效");
            ErrorDic.Add(53, "手机号已经注册");
            ErrorDic.Add(54, "手机号码无效");
            ErrorDic.Add(55, "设置新密码失败");
            ErrorDic.Add(56, "未知异常");
            ErrorDic.Add(57, "插入数据库失败");
            ErrorDic.Add(58, "该用户在其他客户端重新登录");

            ErrorDic.Add(70, "未知异常");
            ErrorDic.Add(71, "未知异常");
            ErrorDic.Add(72, "通信协议版本不匹配");
            ErrorDic.Add(73, "资源版本不匹配");
            ErrorDic.Add(74, "插入数据库失败");
            ErrorDic.Add(75, "查询数据库失败");
            ErrorDic.Add(76, "打开服务器中的配置文件失败");
            ErrorDic.Add(77, "动态申请空间失败");
            ErrorDic.Add(78, "重复增加该公司");
            ErrorDic.Add(79, "授权非法");

            ErrorDic.Add(100, "注册成功,等待审核");
            ErrorDic.Add(101, "注册成功,审核通过");

            ErrorDic.Add(200, "未知异常");
            ErrorDic.Add(201, "查询数据库失败");
            ErrorDic.Add(202, "动态申请空间失败");

            ErrorDic.Add(400, "未知异常");
            ErrorDic.Add(401, "打开的示波器超出限制");
            ErrorDic.Add(402, "该变流器/逆变器示波器正在运行");

            ErrorDic.Add(600, "未知异常");
            ErrorDic.Add(601, "查询数据库失败");
            ErrorDic.Add(602, "动态申请空间失败");

            ErrorDic.Add(800, "未知异常");
            ErrorDic.Add(801, "未知异常");
            ErrorDic.Add(802, "查询数据库失败");
            ErrorDic.Add(803, "插入数据库失败");
            ErrorDic.Add(804, "动态申请空间失败");

            ErrorDic.Add(2000, "未知异常");
            ErrorDic.Add(2001, "未知异常");
            ErrorDic.Add(2002, "查询数据库失败");
            ErrorDic.Add(2003, "插入数据库失败");
        }

        public void StartHeartBeat()
        {
            // Checking Enabled first makes repeated calls harmless.
            if (heartbeattimer.Enabled == false)
            {
                heartbeattimer.Start();
            }
        }

        public void StopHeartBeat()
        {
            if (heartbeattimer.Enabled == true)
            {
                heartbeattimer.Stop();
            }
        }

        public void StartRealTimer()
        {
            // Every start resets the interval to 5000 ms, so a slowdown set before the timer was
            // stopped does not carry over.
            if (realtimer.Enabled == false)
            {
                realtimer.Interval = 5000;
                realtimer.Start();
            }
        }

        public void StopRealTimer()
        {
            if (realtimer.Enabled == true)
            {
                realtimer.Stop();
            }
        }

        public void SlowDownRealTimer()
        {
            // Only changes the interval. It neither starts nor stops the timer.
            realtimer.Interval = 10000;
        }

        public void NormalRateRealTimer()
        {
            realtimer.Interval = 5000;
        }

        void realtimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a timer thread. The identify code is discarded, so responses to these polls
            // are only reached through ResponseList.
            int ret = Instance.SendGetOverviewParamMsg();
        }

        private void heartbeattimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Server 0 always gets a heartbeat. Server 1 gets one too only while IsInMaintainView
            // is true.
            Instance.SendHeartBeatMsg(0);
            if (Instance.IsInMaintainView == true)
            {
                Instance.SendHeartBeatMsg(1);
            }
        }
        private int NoMessageTimes = 0;

        /// <summary>
        /// Stored details for a free login that other code fills in. Until then the numeric fields
        /// stay at −1 and the references at null or empty.
        /// </summary>
        public bool bFreeLogin = false;
        public string FreeUserName = "";
        public int[] FreeUserRight = null;
        public string FreeCellPhone = "";
        public byte[] FreePassword = null;
        public Int16 FreeCompanyId = -1;
        public int FreeUserID = -1;
        /// <summary>
        /// 服务器拒绝登录时的错误码(见ErrorDic)
        /// </summary>
        public int LoginErrorCode;

        /// <summary>
        /// 连接服务器并登录，成功后取产品定义
        /// </summary>
        public bool Open(string user, string pwd, string Ip, string phonenum, out ConnectError error)
        {
            // Registers a single type-0 server at port 60502 and logs in with no roles. Identify
            // code 0 gives Refused, and no reply within about 6 s gives Timeout. A notice of type
            // 1 means rejection, with the reason kept in LoginErrorCode. Otherwise the role from
            // the notice goes through the UserRole setter, the phone number is stored, and
            // GetFanInfo blocks for up to another 6 s before true is returned.
            error = ConnectError.Success;
            TestAssociateEx(1, new List<string> { Ip }, new List<int> { 60502 }, new List<int> { 0 });
            uint identifycode = (uint)SendLoginMsg(new int[0], user, Encoding.UTF8.GetBytes(pwd), phonenum, string.Empty);
            if (identifycode == 0 || !SearchRespInList(identifycode))
            {
                error = identifycode == 0 ? ConnectError.Refused : ConnectError.Timeout;
                return false;
            }
            ST_HWNTP_NEW_NOTICE_MSG notice = ResponseList[identifycode].ResponseList[0] as ST_HWNTP_NEW_NOTICE_MSG;
            if (notice.nNoticeType == 1)
            {
                LoginErrorCode = notice.lNoticeReason;
                error = ConnectError.LoginFailed;
                return false;
            }
            UserRole = notice.stNoticeData.lValue;
            PresentPhoneNum = phonenum;
            GetFanInfo();
            return true;
        }

        /// <summary>
        /// 连接服务器并注册用户(本公司，无权限)，返回服务器应答的提示(见ErrorDic)
        /// </summary>
        public string Register(string user, string pwd, string Ip, string phonenum)
        {
            // Follows the same connect-and-send steps as Open, but registers using the current
            // CompanyID, no rights and user id 0. Failure to post, or no reply within about 6 s,
            // returns the connection-failed text. Otherwise the notice's reason is looked up in
            // ErrorDic; for example, 100 gives that key's text, and an unlisted code gives the
            // text for 50.
            TestAssociateEx(1, new List<string> { Ip }, new List<int> { 60502 }, new List<int> { 0 });
            uint identifycode = (uint)SendRegisterMsg(user, Encoding.UTF8.GetBytes(pwd), CompanyID, phonenum, string.Empty, new int[0], 0, 0);
            if (identifycode == 0 || !SearchRespInList(identifycode))
            {
                return "连接服务器失败";
            }
            ST_HWNTP_NEW_NOTICE_MSG notice = ResponseList[identifycode].ResponseList[0] as ST_HWNTP_NEW_NOTICE_MSG;
            string reason;
            return ErrorDic.TryGetValue(notice.lNoticeReason, out reason) ? reason : ErrorDic[50];
        }
        #endregion Helper


        #region tcp服务所用的参数
        private String[] provinces = new string[] { "澳门", "香港", "台湾", "广东", "广西", "海南", "云南", "福建",
            "江西", "湖南", "贵州", "浙江", "安徽", "上海", "江苏", "湖北", "西藏", "青海", "甘肃", "新疆", "陕西", 
            "河南", "山西", "山东", "河北", "天津", "北京", "宁夏", "内蒙古", "辽宁", "吉林", "黑龙江", "重庆", "四川"};


        /// <summary>
        /// Requests posted to server type 0 are recorded here by PostDataEx, which keeps about the
        /// last 100 of them.
        /// </summary>
        public Dictionary<uint, IGetBuffer> RequestList = new Dictionary<uint, IGetBuffer>();

        #endregion

        private void tcpchanel_StateChanged(object sender, ConnectionStatesArgs e)
        {
        }
        private void Checktimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }
        private void Tcpchanel_Report(object sender, ReportArgs e)
        {
        }



        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given arguments if anyone has subscribed. With no
        /// subscribers it does nothing.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, args);
        }
    }
}
