/*
 * Connects the monitoring views to a wind-field server through a single shared instance that uses
 * two TCP channels: one for login, pushed reports and configuration requests, and one that each
 * event or history query opens for its own use. Two timers poll the field view parameters and the
 * diagnosis list through CldTcpProvider. View-parameter responses, whether pushed by the channel
 * or fetched by the poll, go into a locked queue that a thread-pool worker drains into the
 * statistic counters and into each FanModel's points and status. The fan list comes from local XML
 * and a serialized layout file, or from server adapter configs, and Fans and Fandic are both
 * derived from it. The point-name properties read the PointsConfig that LoadCfg builds, and the
 * login method starts the timers that Close stops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.View.HWChannel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.ViewModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.View.Provider;
using System.Timers;
using System.Net;

namespace Zaltetec.Monitoring.View.Provider
{
    /// <summary>
    /// Implements IFanProvider over the server channels and raises PropertyChanged for Fans, Fandic
    /// and PlantName, so bound views refresh when those lists or names are replaced rather than
    /// edited.
    /// </summary>
    internal sealed class TcpProvider : IFanProvider, INotifyPropertyChanged
    {
        #region 单例
        /// <summary>
        /// 单例类型对象
        /// </summary>
        public static TcpProvider Instance = new TcpProvider();

        /// <summary>
        /// 构造函数
        /// </summary>
        public TcpProvider()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            tcpchanel.Report += new EventHandler<ReportArgs>(Tcpchanel_Report);

            tcpchanel.StateChanged += tcpchanel_StateChanged;

            realtimer.Elapsed += new ElapsedEventHandler(realtimer_Elapsed);
            IsInsideHopeView = false;
            GetDgnstimer.Elapsed += new ElapsedEventHandler(GetDgnstimer_Elapsed);
        }
        
        #endregion

        #region 心跳处理
        
        /// <summary>
        /// Polls the field view parameters every 2000 ms by default. Elapsed fires on a thread-pool
        /// thread. The rate methods below switch the interval between 2000 and 10000 ms.
        /// </summary>
        private System.Timers.Timer realtimer = new System.Timers.Timer(2000);
        
        /// <summary>
        /// The port 60502 channel carries login, the pushed Report messages and every
        /// configuration, version and chart request, and its state drives IsOpen.
        /// </summary>
        private TcpChannel tcpchanel = new TcpChannel(60502);
        /// <summary>
        /// The port 60503 channel is opened only inside the event and history queries. It receives
        /// the same password as the real-time channel whenever Password is set.
        /// </summary>
        private TcpChannel tcpchanelhistory = new TcpChannel(60503);

        protected Dispatcher dispatcher;

        /// <summary>
        /// Requests the view parameters for the current WindFieldID. When CldTcpProvider holds a
        /// response for the returned transaction id, the first message of that response is handed
        /// to Tcpchanel_Report as if the channel had pushed it. Polled and pushed data therefore
        /// share one queue, one worker and one parsing path in UpateRealData.
        /// </summary>
        private void realtimer_Elapsed(object sender, ElapsedEventArgs e)
        {
           
            int ret = CldTcpProvider.Instance.SendGetWindFieldViewParamMsg(Instance.WindFieldID);
            if (CldTcpProvider.Instance.SearchRespInList((uint)ret))
            {
                Tcpchanel_Report(this, new ReportArgs { Message = CldTcpProvider.Instance.ResponseList[(uint)ret].ResponseList[0] as MessageBase });
            }
        }

        /// <summary>
        /// Starts polling only when the timer is not already running, and resets the interval to
        /// 2000 ms first, so a slowed rate set before a stop does not carry over into the restart.
        /// </summary>
        public void StartRealTimer()
        {
            if (!realtimer.Enabled)
            {
                realtimer.Interval = 2000;
                realtimer.Start();
            }
        }

        /// <summary>
        /// Stops polling if it is running. Messages already in the queue are still parsed by the
        /// worker; only Close empties the queue.
        /// </summary>
        public void StopRealTimer()
        {
            if(realtimer.Enabled)
            {
                realtimer.Stop();
            }
        }
        
        /// <summary>
        /// Stretches the poll to 10000 ms without starting or stopping the timer, so a stopped
        /// timer stays stopped.
        /// </summary>
        public void SlowDownRealTimer()
        {
            realtimer.Interval = 10000;
        }

        /// <summary>
        /// Restores the 2000 ms rate that the constructor and StartRealTimer use.
        /// </summary>
        public void NormalRateRealTimer()
        {
            realtimer.Interval = 2000;
        }

        #endregion

        #region 登录接口

        public event EventHandler<ConnectionStatesArgs> StateChanged;

        private string userName;
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        private string password;

        public string Password
        {
            get { return password; }
            set 
            {
                password = value;
                // Pushing the value into both channels keeps their credentials identical, so the
                // history channel opened later by a query uses the same password as the real-time
                // one.
                tcpchanel.Pwd = value;
                tcpchanelhistory.Pwd = value;                

            }
        }

        private string serverIp;

        public string ServerIp
        {
            get { return serverIp; }
            set { serverIp = value; }
        }
        private short wfid = 0;
        /// <summary>
        /// The field id sent by the view-parameter poll and by the diagnosis query. The login
        /// method sets it before starting the timers whose handlers read it.
        /// </summary>
        public short WindFieldID
        {
            get { return wfid; }
            set { wfid = value; }
        }
        private string windFieldName = "";
        public string WindFieldName
        {
            get { return windFieldName; }
            set { windFieldName = value; }
        }

        private bool _IsInsideHopeView = false;
        public bool IsInsideHopeView
        {
            get { return _IsInsideHopeView; }
            set { this._IsInsideHopeView = value; }
        }

        public ServerType? PresentServerType = null;//用来保存当前登录的服务器的类型

        /// <summary>
        /// Returns false only for SingleSolar. Every other value, including a null
        /// PresentServerType and any type not listed, falls to true, so the nullable result is
        /// never null as written.
        /// </summary>
        public bool? IsWindPower()
        {
            switch(this.PresentServerType)
            {
                case ServerType.hopeCloud:
                    return true;
                case ServerType.ClientMultiStations:
                    return true;
                case ServerType.SingleDFIG:
                    return true;
                case ServerType.SingleFullPower:
                    return true;
                case ServerType.SingleSolar:
                    return false;
                default:
                    return true; //default 是单风场 + 双馈
            }
        }
        private bool areadylogin = false;

        private int NoMessageTimes = 0;

        public string UserType = "---";

        /// <summary>
        /// Reads through to the real-time channel on every get; no copy is kept here.
        /// </summary>
        public int Copyrightstatus
        {
            get
            {
                return tcpchanel.Copyrightstatus;
            }
        }

        bool bClosed = false;

        #region 手动登录的返回值

        private bool isOpen;
        /// <summary>
        /// Kept in step with the real-time channel by tcpchanel_StateChanged. While it is false,
        /// the configuration, version, chart and file requests below return null or false without
        /// sending anything.
        /// </summary>
        public bool IsOpen //连接服务器是否已经成功
        {
            get { return isOpen; }

            set { isOpen = value; }
        }

        /// <summary>
        /// Resets the display to a no-data state. Every fan in Allfans gets Nodata, which may first
        /// build the list from the local files. Fans is then rebuilt from the enabled fans.
        /// FailCount is set to that visible count, and the other counters and both energy totals
        /// are set to zero, while TotalCount keeps its last value.
        /// </summary>
        public void ClearFansView()
        {
            foreach (FanModel speficfan in Allfans)
            {
                speficfan.Status = FanSts.Nodata;//这里是将allfans里的fan状态设置为nodata，但是如果之前已经有现场通讯故障，状态会覆盖掉
            }

            // Reads the allfans field directly; the Allfans loop just above has already filled it.
            // Assigning Fans through its setter raises a Fans change for the bound views.
            IEnumerable<FanModel> visiblefans = allfans.Where(fm => fm.IsEnbaled);
            this.Fans = new ObservableCollection<FanModel>(visiblefans);
            // With every visible fan in Nodata, all of them count as failed. For example, 12
            // enabled fans out of 15 give FailCount 12.
            this.statistic.FailCount = (uint)this.Fans.Count;
            this.statistic.AlarmCount = 0;
            this.statistic.NormalCount = 0;
            this.statistic.WarnStopCount = 0;
            this.statistic.WarnRunnigCount = 0;
            this.statistic.StopCount = 0;
            this.statistic.DayCumulativeGeneratCapacityInt = 0;
            this.statistic.CumulativeGeneratCapacityInt = 0;
        }

        private string serverVersion;

        public string ServerVersion
        {
            get { return serverVersion; }
            set { serverVersion = value; }
        }

        private bool isInternalServer = true;

        public bool IsInternalServer
        {
            get { return isInternalServer; }
            set { isInternalServer = value; }
        }

        #endregion

        #endregion

        #region 跟风场下的服务器建立连接，（该接口要支持云HOPE服务器登录）
        /// <summary>
        /// Opens the real-time channel for field wfid and returns false, with nothing started, if
        /// that fails. Otherwise it asks CldTcpProvider for the server software version, leaving
        /// ServerVersion unchanged when no response or a different message type comes back. It then
        /// starts the view-parameter poll, the CldTcpProvider heartbeat and the diagnosis timer,
        /// and returns true. WindFieldID is set first because the timer handlers read it.
        /// </summary>
        public bool Login_hopeView(short wfid)
        {
            ConnectError err;
            WindFieldID = wfid;
            if (!tcpchanel.Open(out err, true))
            {
                return false;
            }
            uint code = (uint)CldTcpProvider.Instance.SendGetServerSoftwareVerMsg();
            if (CldTcpProvider.Instance.SearchRespInList(code))
            {
                HWNTP_CFG_GET_SERVERSOFTWAREVER_RESPONSE ver = CldTcpProvider.Instance.ResponseList[code].ResponseList[0] as HWNTP_CFG_GET_SERVERSOFTWAREVER_RESPONSE;
                if (ver != null)
                {
                    ServerVersion = ver.Version;
                }
            }
            StartRealTimer();
            CldTcpProvider.Instance.StartHeartBeat();
            GetDgnstimer.Start();
            return true;
        }

        #endregion

        #region 实时相关
        /// <summary>
        /// The diagnosis poll runs every 2000 ms. The login method starts it and Close stops it.
        /// </summary>
        public System.Timers.Timer GetDgnstimer = new System.Timers.Timer(2000);

        /// <summary>
        /// Refreshes RectIntllDgnsList for the current field. It shows a prompt when at least one
        /// unhandled diagnosis (HandleFlag 0) has a FileID absent from the list held before the
        /// refresh. On the first run the previous list is the empty one the getter creates, so any
        /// unhandled diagnosis prompts. A failed refresh is only logged, and the previous list
        /// stays in place.
        /// </summary>
        public void GetDgnstimer_Elapsed(object sender,System.Timers.ElapsedEventArgs e)
        {
           
            // The timer stops itself before querying so a slow query cannot overlap the next tick,
            // and starts again once the query is done.
            lock (GetDgnstimer)
            {
                
                GetDgnstimer.Stop();
                // Holds the previous list object. GetRectIntlDgns assigns a new list instead of
                // editing this one, so the comparison below still sees the old contents.
                List<IntllgntDgnssListModel> oldlist = RectIntllDgnsList;
                if (!Instance.GetRectIntlDgns(Instance.WindFieldID))
                {
                    SingletonLogger.Instance.Info("获取智能诊断信息失败");
                }
                // 有未处理的新诊断时弹出提示
                else if (RectIntllDgnsList.Exists(d => d.HandleFlag == 0 && !oldlist.Exists(o => o.FileID == d.FileID)))
                {
                    // The prompt goes to UIHelper.BeginInvoke rather than being shown directly
                    // from the timer thread, and the handler does not wait for it before
                    // restarting the timer.
                    Util.UIHelper.BeginInvoke(() => Util.UIHelper.IfApplication(() => new Views.PushTips("有新的智能诊断信息，是否立即处理？", false, true).Show()));
                }
                GetDgnstimer.Start();
            }
        }

        //bFileViewLoad和bEventViewLoad见FileViewModel和EventViewModel的构造函数，初始化为false
        public bool bFileViewLoad = false;
        public bool bEventViewLoad = false;

        /// <summary>
        /// The counters shown by the views. UpateRealData overwrites them from each view-parameter
        /// message, ClearFansView zeroes them, and LoadWindFieldParamCfg fills their point list.
        /// </summary>
        private StatisticModel statistic = new StatisticModel();
        
        /// <summary>
        /// Reads each Param under Wfparams/Wfparam in WindFieldParaCfg.xml, taken from the working
        /// directory, into a StatisticParaBase, then replaces Statistic.WindFieldPoints with the
        /// whole list. A non-numeric no or scale becomes 0 through TryParse. A missing file or
        /// attribute throws and is logged. In that case WindFieldPoints keeps its earlier value,
        /// because it is assigned only after the loop completes.
        /// </summary>
        public void LoadWindFieldParamCfg()
        {
            List<StatisticParaBase> spb = new List<StatisticParaBase>();
            try
            {
                XDocument xdoc = XDocument.Load(@"WindFieldParaCfg.xml");
                IEnumerable<XElement> serverInfoElementList =
                                       from serverInfo in
                                        xdoc.Descendants("Wfparams").Descendants("Wfparam").Descendants("Param")
                                       select serverInfo;
                foreach (XElement element in serverInfoElementList)
                {
                    StatisticParaBase tempParm = new StatisticParaBase();
                    int no;
                    int.TryParse(element.Attribute("no").Value, out no);
                    tempParm.Num = no;

                    double scale;
                    double.TryParse(element.Attribute("scale").Value, out scale);
                    tempParm.Scale = scale;

                    tempParm.PointUnit = element.Attribute("unit").Value;
                    tempParm.PointName = element.Attribute("name").Value;
                    spb.Add(tempParm);

                }

                this.Statistic.WindFieldPoints = new ObservableCollection<StatisticParaBase>(spb);

            }
            catch (Exception ex)
            {
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }

        }

        /// <summary>
        /// Builds a fresh PointsConfig from CenterBasicParamCfg.xml. Each Protocol ver gets an
        /// empty point list keyed by ver shifted left 20 bits, and one adapter list is keyed by 100
        /// &lt;&lt; 20. The Param, FaultWord and AlarmWord addresses are then appended, in that
        /// order, to the list of their own ver, so each protocol list holds parameters first, then
        /// fault words, then alarm words. AdapterParam addresses go to the adapter list. Any
        /// exception is logged and stops loading, leaving the partly filled config in place.
        /// </summary>
        public void LoadCfg()
        {
            this.pointsConfig = new PointsConfig();
            this.pointsConfig.PointListDic = new Dictionary<int, PointListCfg>();
            this.pointsConfig.AdapterListDic = new Dictionary<uint, PointListCfg>();

            try
            {
                XDocument xdoc = XDocument.Load(@"CenterBasicParamCfg.xml");

                #region 加载协议到local定义
                IEnumerable<XElement> serverInfoElementList =
                                       from serverInfo in
                                        xdoc.Descendants("Convparams").Descendants("Protocols").Descendants("Protocol")
                                       select serverInfo;
                foreach (XElement element in serverInfoElementList)
                {
                    int protoVer = 0;
                    if(!int.TryParse(element.Attribute("ver").Value,out protoVer))
                    {
                        SingletonLogger.Instance.Error("无法解析协议版本");
                        continue;
                    }

                    // The key is ver << 20; for example, ver 3 gives 3145728. A repeated ver makes
                    // Dictionary.Add throw, which ends the whole load through the catch below.
                    pointsConfig.PointListDic.Add(protoVer << 20, new PointListCfg());
                }
                #endregion

                #region 加载配置到容器
                // Numbers the placeholder points made for addresses that fail to parse. The
                // counter is shared by all four sections, so each placeholder gets its own number
                // in load order.
                ushort falutIndex = 0;
                //暂时
                uint advVer = 100;
                // This is the only key in AdapterListDic. An AdapterParam address with any other
                // ver throws KeyNotFoundException further down and ends the load.
                this.pointsConfig.AdapterListDic.Add(advVer << 20, new PointListCfg());
                #region 参数表
                serverInfoElementList =
                        from serverInfo in
                        xdoc.Descendants("Paramlist").Descendants("Params").Descendants("Param")
                        select serverInfo;

                // Equals the Param count, which is the index where fault-word points start in a
                // protocol list when every Param has exactly one address for that ver.
                this.faultidx = serverInfoElementList.Count();

                // Each Param adds one entry to each of four name lists: the bare name, the unit,
                // the name with its unit in parentheses, and the shortname (or the name when
                // shortname is empty). For example, name Ua with unit V is stored as Ua(V); an
                // empty unit leaves just Ua. Because of this, all four lists share the same index
                // per parameter.
                foreach (XElement element in serverInfoElementList)
                {
                    string p = element.Attribute("name").Value;
                    pointsConfig.PointNameNoUnits.Add(p);
                    pointsConfig.PointUnits.Add(element.Attribute("unit").Value);

                    if (!string.IsNullOrEmpty(element.Attribute("unit").Value))
                    {
                        p = string.Format("{0}({1})", element.Attribute("name").Value, element.Attribute("unit").Value); 
                    }

                    pointsConfig.PointNameList.Add(p);

                    if (string.IsNullOrEmpty(element.Attribute("shortname").Value))
                    {
                        pointsConfig.PointNames.Add(element.Attribute("name").Value);
                    }
                    else
                    {
                        pointsConfig.PointNames.Add(element.Attribute("shortname").Value);
                    }



                    //协议地址

                    IEnumerable<XElement> ptPaths =
                       from path in
                       element.Descendants("ParamAddr")
                       select path;

                    // A ParamAddr whose ver does not parse is skipped. A parsed ver with no
                    // Protocol entry makes the dictionary indexer throw KeyNotFoundException,
                    // which ends the load.
                    foreach (XElement pPath in ptPaths)
                    {
                        int protoVer = 0;
                        byte device = 0x00;
                        ushort idgrp = 0;
                        ushort idpid = 0;


                        if (int.TryParse(pPath.Attribute("ver").Value, out protoVer))
                        {
                            int ver = protoVer << 20;
                            if (ushort.TryParse(pPath.Attribute("grp").Value, out idgrp) 
                              && byte.TryParse(pPath.Attribute("dev").Value, out device) 
                              && ushort.TryParse(pPath.Attribute("id").Value, out idpid))
                            {
                                SinglePointCfg spc = new SinglePointCfg(device, idgrp, idpid);
                                pointsConfig.PointListDic[ver].Points.Add(spc);
                            }
                            else
                            {
                                // When grp, dev or id does not parse, the address still adds one
                                // point: a placeholder with device 0xff, group 0xffff and the next
                                // falutIndex. The list therefore keeps one entry per address.
                                SinglePointCfg spc = new SinglePointCfg(0xff, 0xffff, falutIndex);
                                pointsConfig.PointListDic[ver].Points.Add(spc);
                                falutIndex++;
                            }                           

                        }

                        
                    }

                }
                #endregion

                #region 故障字
                serverInfoElementList =
                       from serverInfo in
                       xdoc.Descendants("Paramlist").Descendants("FaultWords").Descendants("FaultWord")
                       select serverInfo;

                // Marks where alarm-word points start: the Param count plus the FaultWord count.
                // For example, 40 params and 8 fault words give 48.
                this.warnidx = faultidx + serverInfoElementList.Count();

                // Fault words add only addresses, not names, so the name lists cover just the
                // parameter section while the point lists run longer.
                foreach (XElement element in serverInfoElementList)
                {

                    IEnumerable<XElement> ptPaths =
                       from path in
                       element.Descendants("ParamAddr")
                       select path;

                    foreach (XElement pPath in ptPaths)
                    {
                        int protoVer = 0;
                        byte device = 0x00;
                        ushort idgrp = 0;
                        ushort idpid = 0;


                        if (int.TryParse(pPath.Attribute("ver").Value, out protoVer))
                        {
                            int ver = protoVer << 20;
                            if (ushort.TryParse(pPath.Attribute("grp").Value, out idgrp) && byte.TryParse(pPath.Attribute("dev").Value, out device) && ushort.TryParse(pPath.Attribute("id").Value, out idpid))
                            {
                                SinglePointCfg spc = new SinglePointCfg(device, idgrp, idpid);
                                pointsConfig.PointListDic[ver].Points.Add(spc);
                            }
                            else
                            {
                                SinglePointCfg spc = new SinglePointCfg(0xff, 0xffff, falutIndex);
                                pointsConfig.PointListDic[ver].Points.Add(spc);
                                falutIndex++;
                            }
                        }

                        
                    }


                }

                #endregion

                #region 告警字
                serverInfoElementList =
                       from serverInfo in
                       xdoc.Descendants("Paramlist").Descendants("AlarmWords").Descendants("AlarmWord")
                       select serverInfo;

                // Alarm words likewise add only addresses, appended after the fault words of the
                // same ver.
                foreach (XElement element in serverInfoElementList)
                {
                    IEnumerable<XElement> ptPaths =
                       from path in
                       element.Descendants("ParamAddr")
                       select path;

                    foreach (XElement pPath in ptPaths)
                    {
                        int protoVer = 0;
                        byte device = 0x00;
                        ushort idgrp = 0;
                        ushort idpid = 0;


                        if (int.TryParse(pPath.Attribute("ver").Value, out protoVer))
                        {
                            int ver = protoVer << 20;
                            if (ushort.TryParse(pPath.Attribute("grp").Value, out idgrp) && byte.TryParse(pPath.Attribute("dev").Value, out device) && ushort.TryParse(pPath.Attribute("id").Value, out idpid))
                            {
                                SinglePointCfg spc = new SinglePointCfg(device, idgrp, idpid);
                                pointsConfig.PointListDic[ver].Points.Add(spc);
                            }
                            else
                            {
                                SinglePointCfg spc = new SinglePointCfg(0xff, 0xffff, falutIndex);
                                pointsConfig.PointListDic[ver].Points.Add(spc);
                                falutIndex++;
                            }
                        }



                    }

                }
                #endregion

                #region 扩展参数表
                serverInfoElementList =
                       from serverInfo in
                       xdoc.Descendants("Paramlist").Descendants("AdapterParams").Descendants("AdapterParam")
                       select serverInfo;

                // Adapter parameters fill the separate Adapter* name lists in the same four forms
                // as the Param section, so GetPoints can list them after the regular names.
                foreach (XElement element in serverInfoElementList)
                {
                    //全量模型名称集
                    string p = element.Attribute("name").Value;
                    pointsConfig.AdapterPointNameNoUnits.Add(p);
                    pointsConfig.AdapterPointUnits.Add(element.Attribute("unit").Value);
                    if (!string.IsNullOrEmpty(element.Attribute("unit").Value))
                    {
                        p = string.Format("{0}({1})", element.Attribute("name").Value, element.Attribute("unit").Value);
                    }
                    pointsConfig.AdapterPointNameList.Add(p);
                    if (string.IsNullOrEmpty(element.Attribute("shortname").Value))
                    {
                        pointsConfig.AdapterPointNames.Add(element.Attribute("name").Value);
                    }
                    else
                    {
                        pointsConfig.AdapterPointNames.Add(element.Attribute("shortname").Value);
                    }



                    //协议地址

                    IEnumerable<XElement> ptPaths =
                       from path in
                       element.Descendants("ParamAddr")
                       select path;

                    foreach (XElement pPath in ptPaths)
                    {
                        uint protoVer = 0;
                        byte device = 0x00;
                        ushort idgrp = 0;
                        ushort idpid = 0;


                        // The ver is parsed as uint here because AdapterListDic has uint keys. Any
                        // ver other than 100 finds no list.
                        if (uint.TryParse(pPath.Attribute("ver").Value, out protoVer))
                        {
                            uint ver = protoVer << 20;// 扩展参数表暂且放到协议100里面
                            if (ushort.TryParse(pPath.Attribute("grp").Value, out idgrp) && byte.TryParse(pPath.Attribute("dev").Value, out device) && ushort.TryParse(pPath.Attribute("id").Value, out idpid))
                            {
                                SinglePointCfg spc = new SinglePointCfg(device, idgrp, idpid);
                                this.pointsConfig.AdapterListDic[ver].Points.Add(spc);
                            }
                            else
                            {
                                SinglePointCfg spc = new SinglePointCfg(0xff, 0xffff, falutIndex);
                                this.pointsConfig.AdapterListDic[ver].Points.Add(spc);
                                falutIndex++;
                            }

                        }


                    }
                }

                #endregion

                #endregion

            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
            }

        }
        

        /// <summary>
        /// Mirrors the channel state into IsOpen, true only for Open, before forwarding the same
        /// args. Subscribers to StateChanged therefore already see the new IsOpen value.
        /// </summary>
        private void tcpchanel_StateChanged(object sender,ConnectionStatesArgs e)
        {
            IsOpen = e.State == ConnectionState.Open ? true : false;
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }
        /// <summary>
        /// Fixed at 3, whatever user has logged in.
        /// </summary>
        public int UserLevel
        {
            get { return 3; }
        }

        /// <summary>
        /// Closes the real-time channel, stops both polls and empties the queue under its lock. A
        /// worker that is still running finds the queue empty on its next GetNextRealMessage call
        /// and ends. The history channel is not touched here.
        /// </summary>
        public void Close() 
        {
            bClosed = true;
            tcpchanel.Close();
            StopRealTimer();
            GetDgnstimer.Stop();
            lock(realtimeQueue)
            {
                realtimeQueue.Clear();
            }
            
        }

        /// <summary>
        /// Returns the same object for the life of the instance, so views that bind to it see its
        /// fields change in place.
        /// </summary>
        public StatisticModel Statistic
        {
            get
            {
                return statistic;
            }
           
        }


        /// <summary>
        /// Unpacks a packed version. Bits 20 and up are the major part, bits 10 to 19 the minor
        /// part and bits 0 to 9 the fix part, each printed as three digits, followed by svnver as
        /// five digits. For example, version (1&lt;&lt;20)|(2&lt;&lt;10)|3 = 1050627 with svnver 45
        /// gives 001.002.003.00045. Both values zero give an empty string.
        /// </summary>
        private static string GetVersionString(int version,int svnver)
        {
            if(version == 0 && svnver == 0)
            {
                return string.Empty;
            }
            int mainver = (version >> 20);
            int minorver = ((version & 0xffc00) >> 10);
            int bugfixver = (version & 0x3ff);

            return string.Format("{0:D3}.{1:D3}.{2:D3}.{3:D5}", mainver, minorver, bugfixver, svnver);
        }

        /// <summary>
        /// The thread-pool worker that Tcpchanel_Report queues. It drains the queue one message at
        /// a time through UpateRealData. It exits when GetNextRealMessage reports the queue empty,
        /// which also clears updateDataThreadActive so the next arrival queues a new worker. A null
        /// entry in the queue stops it the same way.
        /// </summary>
        private void ParseQueuedMessages(object state)
        {
            MessageBase message;
            if (!GetNextRealMessage(out message))
                return;

            while (message != null)
            {
                UpateRealData(message);

                if (!GetNextRealMessage(out message))
                    return;
            }
        }
        /// <summary>
        /// Applies one HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE and ignores any other message. The
        /// field counters are read from fixed positions in the basic parameter array. Then, for
        /// each converter that Fandic knows, it updates the adapter version, the enabled flag, the
        /// point tables, the point values and the status. If any enabled flag changed, Fans is
        /// rebuilt once at the end.
        /// </summary>
        public void UpateRealData(object msg)
        {
            HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE response = msg as HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE;
            if (response == null) { return; }
            // The array positions used here are: 2 normal, 3 stop, 4 alarm, 5 fail, 6
            // warn-running, 7 warn-stop, 8 daily energy and 11 cumulative energy.
            this.statistic.AlarmCount = response.stWindFiledBasicParams.aulParamArray[4];
            this.statistic.WarnRunnigCount = response.stWindFiledBasicParams.aulParamArray[6];
            this.statistic.WarnStopCount = response.stWindFiledBasicParams.aulParamArray[7];
            this.statistic.NormalCount = response.stWindFiledBasicParams.aulParamArray[2];
            this.statistic.StopCount = response.stWindFiledBasicParams.aulParamArray[3];
            this.statistic.FailCount = response.stWindFiledBasicParams.aulParamArray[5];
            // TotalCount is the sum of the six counts. For example, 2 alarm, 1 warn-running, 0
            // warn-stop, 30 normal, 5 stop and 2 fail give 40.
            this.statistic.TotalCount = this.statistic.AlarmCount + this.statistic.WarnRunnigCount
                + this.statistic.WarnStopCount + this.statistic.NormalCount + this.statistic.StopCount + this.statistic.FailCount;
            this.statistic.DayCumulativeGeneratCapacityInt = response.stWindFiledBasicParams.aulParamArray[8];
            this.statistic.CumulativeGeneratCapacityInt = response.stWindFiledBasicParams.aulParamArray[11];
            // Fandic is null only while allfans has not been built. The field counters above are
            // still updated in that case; only the per-fan work is skipped.
            if (this.Fandic == null)
            {
                SingletonLogger.Instance.Debug("this.Fandic == null");
                return;
            }
            bool enablecfgchanged = false;
            // Only the first nConvNum entries are read. Converters missing from Fandic are
            // skipped, so ids the local fan list does not know never create fans here.
            for (int idx = 0; idx < response.stConvBasicParams.nConvNum; ++idx)
            {
                var convparm = response.stConvBasicParams.stConvBasicParam[idx];
                
                if(!this.Fandic.ContainsKey((byte)convparm.nConvID))
                {
                    continue;
                }

                // Fandic builds a new dictionary on each read, but its values are the FanModel
                // objects held in allfans, so changes made to fm also reach Fans.
                FanModel fm = this.Fandic[(byte)convparm.nConvID];

                // The communication-state byte is cast straight to FanSts. For a fan in ComOK, the
                // run-state switch at the end replaces it as the status.
                FanSts sts = (FanSts)convparm.ucConvAdapterCommState;

                fm.AdapterVer = GetVersionString(convparm.lAdapterVer, convparm.lAdapterSvnVer);

                // Disable clears IsEnbaled and any other state sets it. enablecfgchanged records
                // that at least one flag flipped, so Fans is rebuilt once after the loop.
                if (sts == FanSts.Disable)
                {
                    if (fm.IsEnbaled)
                    {
                        fm.IsEnbaled = false;
                        enablecfgchanged = true;
                    }
                }
                else
                {
                    if (!fm.IsEnbaled)
                    {
                        fm.IsEnbaled = true;
                        enablecfgchanged = true;
                    }
                }



                // For UnknownProtocol, the reported protocol version and model are stored on the
                // fan as they are.
                if (sts == FanSts.UnknownProtocol)
                {
                    fm.ProtocolVer = convparm.lConvProVer;
                    fm.FanType = convparm.lConvModel;
                }

                // When either the protocol or the model is reported as zero, only the status is
                // taken. No point table or value is touched for that fan.
                if (convparm.lConvProVer == 0 || convparm.lConvModel == 0)
                {
                    fm.Status = sts;
                    continue;
                }
                else
                {
                    // The shared FanModel.ParaListDic is cleared once per instance, on the first
                    // converter that reports both a protocol and a model, so tables loaded before
                    // real data arrived are dropped.
                    if (!bClearParaListDic)
                    {
                        FanModel.ParaListDic.Clear();
                        bClearParaListDic = true;
                    }
                    
                    // Until the first message has been fully processed, every such fan rebuilds
                    // its points from the reported protocol and model. After that, a fan rebuilds
                    // only when its protocol version changes; otherwise only its model is updated.
                    if(!bCoverByRealData)
                    {
                        fm.SetPoints(convparm.lConvProVer, convparm.lConvModel);
                    }
                    else
                    {
                        if(fm.ProtocolVer != convparm.lConvProVer)
                        {
                            fm.SetPoints(convparm.lConvProVer, convparm.lConvModel);
                        }
                        else
                        {
                            fm.FanType = convparm.lConvModel;
                        }                                               
                    }

                    //协议支持扩展功能表
                    uint adaptercfg = 100u << 20;
                    // Adapter points always use the 100 << 20 key that LoadCfg registers.
                    // SetAdapterPoints is called only when the fan's AdapterProtocolVer differs
                    // from that key.
                    if(fm.AdapterProtocolVer != adaptercfg)
                    {
                        fm.SetAdapterPoints(adaptercfg, convparm.lConvModel);
                    }

                    // A fan whose communication state is not ComOK keeps that state as its status,
                    // and its point values are left unchanged.
                    if (sts != FanSts.ComOK)
                    {
                        fm.Status = sts;
                        continue;
                    }
                }

                // Point values need a point table, so a fan without one is skipped.
                if(this.Fandic[(byte)convparm.nConvID].Points == null)
                {
                    continue;
                }

                

                // Without an adapter list, the value array fills Points from index 0 until either
                // the array or the point list runs out.
                if(!this.Fandic[(byte)convparm.nConvID].AdapterListExit)
                {
                    for (int idxpoint = 0; idxpoint < convparm.aulParamArray.Length; ++idxpoint)
                    {
                        if (idxpoint >= this.Fandic[(byte)convparm.nConvID].Points.Count)
                        {
                            break;
                        }
                        fm.Points[idxpoint].UIntValue = convparm.aulParamArray[idxpoint];
                    }
                }
                else
                {
                    // With an adapter list, the array is split. The first Points.Count values go
                    // to Points, the next AdapterPoints.Count values go to AdapterPoints, and the
                    // rest are ignored. For example, 40 points, 10 adapter points and 64 values
                    // fill Points[0..39], fill AdapterPoints[0..9] from values 40 to 49, and stop
                    // at index 50.
                    int  pointslocalcount = (this.Fandic[(byte)convparm.nConvID].Points.Count);
                    int  serverpointslocalcount = this.Fandic[(byte)convparm.nConvID].Points.Count + this.Fandic[(byte)convparm.nConvID].AdapterPoints.Count;
                    for (int idxpoint = 0; idxpoint < convparm.aulParamArray.Length; ++idxpoint)
                    {
                        if(idxpoint < pointslocalcount)
                        {
                            fm.Points[idxpoint].UIntValue = convparm.aulParamArray[idxpoint];
                        }
                        else if(idxpoint >= pointslocalcount && idxpoint < serverpointslocalcount)
                        {
                            fm.AdapterPoints[idxpoint - pointslocalcount].UIntValue = convparm.aulParamArray[idxpoint];
                        }

                        if (idxpoint >= serverpointslocalcount)
                        {
                            break;
                        }
                        
                    }
                }

                

                if (sts != FanSts.ComOK)
                {
                    continue;
                }

                // The run state sets the final status of a ComOK fan. Values 0 to 5 map to
                // Nodata1, Stop, ComOK, Alarm, Warn and WarnStop, and any other value maps to
                // Nodata.
                switch (convparm.ucConvRunState)
                {
                    case 0:
                        fm.Status = FanSts.Nodata1;
                        break;
                    case 1:
                        fm.Status = FanSts.Stop;
                        break;
                    case 2:
                        fm.Status = FanSts.ComOK;
                        break;
                    case 3:
                        fm.Status = FanSts.Alarm;
                        break;
                    case 4:
                        fm.Status = FanSts.Warn;
                        break;
                    case 5:
                        fm.Status = FanSts.WarnStop;
                        break;
                    default:
                        fm.Status = FanSts.Nodata;
                        break;
                }
            }//for

            // Set after the first message even when no converter in it reported a protocol, so the
            // rebuild-on-change rule applies from the second message on.
            if(!bCoverByRealData)
            {
                bCoverByRealData = true;
            }

            // Fans is replaced only when a flag changed, so bound lists are not rebuilt on every
            // message.
            if(enablecfgchanged)
            {
                IEnumerable<FanModel> visiblefans = Allfans.Where(fm => fm.IsEnbaled);
                this.Fans = new ObservableCollection<FanModel>(visiblefans);
            }


        }


        #endregion


        #region 风机数据相关

        /// <summary>
        /// Holds pushed and polled view-parameter messages in arrival order. It is also the lock
        /// object that guards updateDataThreadActive, and Close clears it.
        /// </summary>
        private LinkedList<MessageBase> realtimeQueue = new LinkedList<MessageBase>();
        private int faultidx = 0;
        private int warnidx = 0;
        public bool bCoverByRealData = false;//从本地配置参数表 转变为 根据服务器实时数据参数表
        private bool bClearParaListDic = false;
        /// <summary>
        /// True while a worker is draining the queue. It is read and written only under the
        /// realtimeQueue lock, and Tcpchanel_Report checks it to decide whether a new worker is
        /// needed.
        /// </summary>
        private bool updateDataThreadActive = false;
        public bool RefreshThreadActive
        {
            get { return refreshThreadActive; }
            private set { refreshThreadActive = value; }
        }
        private bool refreshThreadActive = false;
        private object refreshLock = new object();

        /// <summary>
        /// Dequeues the head message under the lock. When the queue is empty or the head is null,
        /// it returns false and clears updateDataThreadActive; otherwise it sets the flag and
        /// returns the message. Clearing the flag inside the same lock as the empty check lets
        /// Tcpchanel_Report start a new worker for the next message instead of leaving that message
        /// waiting in the queue.
        /// </summary>
        private bool GetNextRealMessage(out MessageBase message)
        {
            lock (realtimeQueue)
            {
                if (realtimeQueue.Count == 0)
                {
                    message = null;
                    updateDataThreadActive = false;
                    return false;
                }

                message = realtimeQueue.First.Value;

                realtimeQueue.RemoveFirst();
                if (message != null)
                {
                    updateDataThreadActive = true;

                    return true;
                }
                else
                {
                    updateDataThreadActive = false;
                }

            }
            return false;
        }


        /// <summary>
        /// Time of the last view-parameter message, whether pushed or polled.
        /// </summary>
        private DateTime lastRealDataTime;

        private void Tcpchanel_Report(object sender, ReportArgs e)
        {


            switch (e.Message.Header.MsgType)
            {
                case (ushort)MessageType.HWNTP_GET_WINDFIELD_VIEWPARAM_RESPONSE:
                    lastRealDataTime = DateTime.Now;
                    lock (realtimeQueue)
                    {
                        realtimeQueue.AddLast(e.Message);
                        if (realtimeQueue.Count == 1 && !updateDataThreadActive )
                        {
                            ThreadPool.QueueUserWorkItem(ParseQueuedMessages);
                        }
                    }


                    break;
                case (ushort)MessageType.HWNTP_SERVER_FEEDBACK_COPYRIGHT_STATUS:
                    UpdateCopyRight(e.Message);
                    break;
            }
        }

        

        /// <summary>
        /// Once areadylogin is true, any status other than 4 is logged as invalid, and the main
        /// window's CloseAll runs synchronously at Send priority on the dispatcher captured in the
        /// constructor. The remaining time and the status are then passed to the main view model
        /// whether or not the login flag is set.
        /// </summary>
        private void UpdateCopyRight(object msg)
        {
            var tmp = msg as CopyRightInfoReport;

            if(this.areadylogin)
            {
                if (tmp.Status != 4)
                {
                    string s = string.Format("服务器授权无效，授权码{0}", tmp.Status);
                    SingletonLogger.Instance.Fatal(s);
                    // Invoke(DispatcherPriority, Delegate): Mono's WindowsBase (tests) lacks Invoke(Action)
                    this.dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate()
                    {
                        (System.Windows.Application.Current.MainWindow as MainWindow).CloseAll();
                    }));
                }
            }
            
            MainWindowViewModel.Instance.CopyRightInfo.SetData(tmp.Lefttime,tmp.Status);
        }


        #endregion   



        #region 风机站点相关

        /// <summary>
        /// 风机站点迭代器,不能在初始化的时候调用
        /// </summary>
        public Dictionary<byte,FanModel> Fandic
        {
            // Built from allfans on every read, keyed by Fanid. It does not trigger the lazy load
            // in Allfans, so it stays null until something builds the list. Two fans with the same
            // Fanid make ToDictionary throw ArgumentException.
            get 
            {
                if(allfans == null)
                {
                    return null;
                }
                return allfans.ToDictionary(c => c.Fanid, c => c);
            }
            // Assignments are discarded; the dictionary always reflects allfans.
            set { }
        }

        /// <summary>
        /// The backing list of all configured fans, enabled or not. Fans and Fandic are both
        /// derived from it.
        /// </summary>
        private List<FanModel> allfans;

        public List<FanModel> Allfans
        {
            // The first read with no list builds it from the local layout and adapter files
            // through GetFans.
            get 
            {
                if (allfans == null)
                {
                    GetFans();
                }
                return allfans;
            }
            // Replacing the list rebuilds Fans from the enabled fans and raises a Fandic change,
            // since Fandic is derived from this list.
            set
            {
                allfans = value;
                IEnumerable<FanModel> visiblefans = allfans.Where(fm => fm.IsEnbaled);
                this.Fans = new ObservableCollection<FanModel>(visiblefans);
                OnPropertyChanged(new PropertyChangedEventArgs("Fandic"));
            }
        }

        /// <summary>
        /// Applies server adapter settings to existing fans matched by ConvID: the enabled flag
        /// (any nonzero Enable means enabled), the name and the IP text. Configs for unknown ids
        /// are ignored, and nothing happens at all before allfans exists. Fans is rebuilt
        /// afterward, so shown and hidden fans follow the new flags.
        /// </summary>
        public void UpdateFansCfg(List<AdapterCfg> changedcfgs)
        {
            if(allfans == null)
            {
            }
            else
            {
                foreach (AdapterCfg cfg in changedcfgs)
                {
                    var tmpfan = this.allfans.Find(fm => fm.Fanid == cfg.ConvID);
                    if (tmpfan != null)
                    {
                        tmpfan.IsEnbaled = (cfg.Enable == 0) ? false : true;
                        tmpfan.Name = cfg.ConvName;
                        tmpfan.IpAddrStr = cfg.IpAddr.ToString();
                    }
                }
                IEnumerable<FanModel> visiblefans = allfans.Where(fm => fm.IsEnbaled);
                this.Fans = new ObservableCollection<FanModel>(visiblefans);

            }            
        }



        private ObservableCollection<FanModel> fans;

        /// <summary>
        /// 界面显示的风机列表
        /// </summary>
        public ObservableCollection<FanModel> Fans
        {
            // Built lazily from the enabled fans of Allfans, which may itself load from the local
            // files on this first read.
            get
            {
                if (fans == null)
                {
                    IEnumerable<FanModel> visiblefans = Allfans.Where(fm => fm.IsEnbaled);
                    fans = new ObservableCollection<FanModel>(visiblefans);
                }
                return fans;
            }
            // Raises a Fans change for the bindings. Every caller here replaces the collection
            // rather than editing it, so this setter is where views learn of changes in
            // visibility.
            set
            {
                fans = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Fans"));
            }
        }

        #region 风机点位
        /// <summary>
        /// This getter and the three adapter ones below dereference PointsConfig directly, so
        /// LoadCfg must have run first. PointNameList instead returns an empty list before then.
        /// </summary>
        public List<string> PointNameNoUnits
        {
            get { return PointsConfig.PointNameNoUnits; }
        }

        public List<string> PointUnits
        {
            get { return PointsConfig.PointUnits; }
        }

        public List<string> AdapterPointNameNoUnits
        {
            get
            {
                return PointsConfig.AdapterPointNameNoUnits;
            }
        }

        public List<string> AdapterPointUnits
        {
            get
            {
                return PointsConfig.AdapterPointUnits;
            }
        }

        /// <summary>
        /// Faultidx is where fault-word points begin in a protocol point list, and Warnidx is where
        /// alarm-word points begin, both as counted by LoadCfg.
        /// </summary>
        public int Faultidx
        {
            get { return faultidx; }
        }
        public int Warnidx
        {
            get { return warnidx; }
        }


        public List<string> PointNameList //变量点位的 (单位名)
        { 
            get
            {
                if (PointsConfig != null)
                {
                    return PointsConfig.PointNameList;
                }
                else
                {
                    return new List<string>();
                }
                
            }
        }

        public List<string> AdapterPointNameList
        {
            get
            {
                return PointsConfig.AdapterPointNameList;
            }
        }

        /// <summary>
        /// Null until LoadCfg runs; each LoadCfg call replaces it with a new object.
        /// </summary>
        private PointsConfig pointsConfig;
        public PointsConfig PointsConfig 
        {
            get { return pointsConfig; }
        }

        #endregion

        private List<FanCfg> fanConfigs;
        /// <summary>
        /// 读配置文件
        /// </summary>
        public List<FanCfg> FanConfigs
        {
            // Re-reads AdapterConfig.xml beside the executable on every get and returns a new list
            // each time. An invid that does not parse becomes fan id 0. A load or attribute error
            // is logged, and the fans read before it are returned.
            get 
            {
                fanConfigs = new List<FanCfg>();

                try
                {
                    XDocument xdoc = XDocument.Load(System.Windows.Forms.Application.StartupPath + "\\AdapterConfig.xml");
                    IEnumerable<XElement> serverInfoElementList =
                                           from serverInfo in
                                            xdoc.Descendants("params").Descendants("param")
                                           select serverInfo;
                    foreach (XElement element in serverInfoElementList)
                    {
                        FanCfg tempFanInfo = new FanCfg();
                        byte a;
                        byte.TryParse(element.Attribute("invid").Value, out a);
                        tempFanInfo.Fanid = a;
                        tempFanInfo.Name = element.Attribute("name").Value;
                        fanConfigs.Add(tempFanInfo);
                    }

                }
                catch (Exception ex)
                {
                    Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                    Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                }
                List<FanCfg> tempCfg = fanConfigs;

                return tempCfg; 
            }
        }
        
        /// <summary>
        /// Reads each param element of AdapterConfig.xml into an ADAPER_INFO. invid and Enabled are
        /// parsed with TryParse and become 0 on failure. ip is parsed as an IPAddress and packed
        /// with IpToInt. DeviceModel and MntrProtocal become -1 when they do not parse. An
        /// exception on any element is logged, and the entries read before it are returned.
        /// </summary>
        private List<ADAPER_INFO> GetLocalAdapterCfg()
        {
            List<ADAPER_INFO> ret = new List<ADAPER_INFO>();
            try
            {
                XDocument xdoc = XDocument.Load(System.Windows.Forms.Application.StartupPath + "\\AdapterConfig.xml");
                IEnumerable<XElement> serverInfoElementList =
                                       from serverInfo in
                                        xdoc.Descendants("params").Descendants("param")
                                       select serverInfo;
                foreach (XElement element in serverInfoElementList)
                {
                    ADAPER_INFO tempAdaper = new ADAPER_INFO();
                    short convid = 0;
                    short.TryParse(element.Attribute("invid").Value,out convid);
                    tempAdaper.nConvID = convid;
                    tempAdaper.cConvName = element.Attribute("name").Value;

                    short enable = 0;
                    short.TryParse(element.Attribute("Enabled").Value,out enable);
                    tempAdaper.nEnable = enable;

                    IPAddress ip;
                    IPAddress.TryParse(element.Attribute("ip").Value,out ip);
                    tempAdaper.uIpAddr = HopeTools.IpToInt(ip.ToString());

                    int i= -1;
                    if(!int.TryParse(element.Attribute("DeviceModel").Value, out i))
                    {
                        tempAdaper.lDeviceModel = -1;
                    }
                    else
                    {
                        tempAdaper.lDeviceModel = i;
                    }

                    i = -1;
                    if(!int.TryParse(element.Attribute("MntrProtocal").Value, out i))
                    {
                        tempAdaper.lMntrProtocal = -1;
                    }
                    else
                    {
                        tempAdaper.lMntrProtocal = i;
                    }
   
                    ret.Add(tempAdaper);
                }

            }
            catch (Exception ex)
            {
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }

            return ret;
        }

        /// <summary>
        /// uint.MaxValue marks the version as not yet read.
        /// </summary>
        private uint localparalistcfgversion = uint.MaxValue;

        public uint LoaclParalistCfgVersion
        {
            get
            {

                // The version is set to 0 before reading, so a missing file or an unparsable
                // version attribute leaves 0, and the file is not read again unless the setter
                // puts uint.MaxValue back.
                if (localparalistcfgversion == uint.MaxValue)
                {
                    this.localparalistcfgversion = 0;
                    try
                    {
                        // The version comes from the version attribute of the first Protocols
                        // element.
                        XDocument xdoc = XDocument.Load(@"CenterBasicParamCfg.xml");
                        IEnumerable<XElement> cfgEle =
                                               from serverInfo in
                                                xdoc.Descendants("Protocols")
                                               select serverInfo;
                        if (cfgEle.Count() > 0)
                        {
                            XElement element = cfgEle.ElementAt(0);
                            uint ver = 0;
                            if (uint.TryParse(element.Attribute("version").Value, out ver))
                            {
                                this.localparalistcfgversion = ver;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                        Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                    }

                }


                return this.localparalistcfgversion;
            }

            set
            {
                this.localparalistcfgversion = value;
            }
        }


        private uint localadaptercfgversion = uint.MaxValue;

        public uint LoaclAdapterCfgVersion
        {
            get
            {

                // Unlike the parameter-list version, a failed read leaves uint.MaxValue here, so
                // the next get tries the file again.
                if (localadaptercfgversion == uint.MaxValue)
                {
                    this.localadaptercfgversion = uint.MaxValue;
                    try
                    {
                        XDocument xdoc = XDocument.Load(System.Windows.Forms.Application.StartupPath + "\\AdapterConfig.xml");
                        IEnumerable<XElement> cfgEle =
                                               from serverInfo in
                                                xdoc.Descendants("params")
                                               select serverInfo;
                        if (cfgEle.Count() > 0)
                        {
                            XElement element = cfgEle.ElementAt(0);
                            uint ver = 0;
                            if (uint.TryParse(element.Attribute("Version").Value, out ver))
                            {
                                this.localadaptercfgversion = ver;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                        Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                    }

                }
                return this.localadaptercfgversion;
            }
            set
            {
                this.localadaptercfgversion = value;
            }
        }

       
        /// <summary>
        /// Queries the diagnosis list for field wfid over the month up to now, passing -1 for the
        /// converter and the diagnosis type, and finds the response through CldTcpProvider. It
        /// returns false when no response is found, when a notice of type 1 comes back, when a list
        /// response has nRecordResult 1 or 2, or on any exception. Each list response met before
        /// that replaces RectIntllDgnsList with its records.
        /// </summary>
        public bool GetRectIntlDgns(short wfid)
        {
            try
            {
                DateTime endtime = DateTime.Now;
                DateTime startTime = endtime.AddMonths(-1);
                if (startTime >= endtime)
                {
                    return false;
                }

                short convid = -1; sbyte diagnosisType = -1;

                uint transid = (uint)CldTcpProvider.Instance.SendGetDiagnosisListMsg(startTime, endtime, convid, diagnosisType, wfid);

                bool ret = CldTcpProvider.Instance.SearchRespInList(transid);

                if (ret == false)
                    return false;
                foreach (var x in CldTcpProvider.Instance.ResponseList[transid].ResponseList)
                {
                    if (x is ST_HWNTP_NEW_NOTICE_MSG)
                    {
                        if ((x as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                            return false;
                    }
                    else if (x is HWNTP_GET_DIAGNOSIS_LIST_RESPONSE)
                    {
                        var r = x as HWNTP_GET_DIAGNOSIS_LIST_RESPONSE;
                        if (r.nRecordResult == 1 || r.nRecordResult == 2)
                        {
                            return false;
                        }

                        short wfID = wfid;
                        List<IntllgntDgnssListModel> intllDgnsList = new List<IntllgntDgnssListModel>();
                        // The index numbers the rows from 1 in the order the server sent them.
                        var index = 1;
                        foreach (var item in r.astRecord)
                        {
                            IntllgntDgnssListModel model = Instance.BuildFormIDList(item, wfID);
                            model.Index = index;
                            model.WaveRecord = item;
                            // The summary text comes from the first result id, looked up in
                            // IntelligentDiagnosisViewModel's diagnosis table. An unknown id gives
                            // a placeholder that shows the id, so a row is never left without a
                            // summary.
                            int id = model.WaveRecord.nResultDescribeID[0];
                            string s = string.Empty;
                            DiagnosisTxt dt;
                            if (!IntelligentDiagnosisViewModel.Instance.DiagnosisTable.TryGetValue(id, out dt))
                            {
                                s = string.Format("未知诊断(ResultID:{0})", id);
                            }
                            else
                            {
                                s = dt.resume;
                            }


                            model.DgnssAbstract = s;

                            intllDgnsList.Add(model);
                            index++;
                        }
                        this.RectIntllDgnsList = intllDgnsList;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                return false;
            }
        }

        private List<IntllgntDgnssListModel> rectintlldgnslist;
        /// <summary>
        /// Never null to readers, because the getter creates an empty list on first use.
        /// GetDgnstimer_Elapsed relies on the setter replacing the list object rather than editing
        /// it in place.
        /// </summary>
        public List<IntllgntDgnssListModel> RectIntllDgnsList
        {
            set
            {
                this.rectintlldgnslist = value;
            }
            get
            {
                if (rectintlldgnslist == null)
                {
                    
                    rectintlldgnslist = new List<IntllgntDgnssListModel>();                   
                }
                return this.rectintlldgnslist;
            }
        }

        private List<ADAPER_INFO> adapterConfigs;

        /// <summary>
        /// Loaded lazily from AdapterConfig.xml. A list set through the setter is used by GetFans
        /// instead of the file.
        /// </summary>
        public List<ADAPER_INFO> AdapterConfigs
        {
            set { this.adapterConfigs = value; }
            get 
            {
                if (adapterConfigs == null)
                {
                    try
                    {
                        adapterConfigs = GetLocalAdapterCfg();
                    }
                    catch
                    {
                        adapterConfigs = new List<ADAPER_INFO>();
                    }
                }
                return adapterConfigs;
            }
        }

        private List<FanXYCfg> fanXYConfigs;
        public List<FanXYCfg> FanXYConfigs
        {
            // Cached fan layout positions. When fanslist exists in the working directory, it is
            // deserialized with DataContractSerializer. Otherwise a default grid is made for the
            // fans in FanConfigs, six per row, 175 apart across and 80 apart down, with ids from 1
            // upward; for example, i = 7 gives X 180, Y 100 and Fanid 8. The default grid is
            // cached but not written to disk.
            get
            {
                if (fanXYConfigs == null)
                {
                    if (File.Exists("fanslist"))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(List<FanXYCfg>));

                        try
                        {
                            using (FileStream s = new FileStream("fanslist", FileMode.Open))
                            {
                                fanXYConfigs = serializer.ReadObject(s) as List<FanXYCfg>;
                                s.Close();
                            }
                        }
                        catch
                        {
                            // An unreadable fanslist leaves the field null, so the next read tries
                            // the file again; callers get an empty list for this read.
                            fanXYConfigs = null;
                            return new List<FanXYCfg>();
                        }                        
                    }
                    else
                    {
                        fanXYConfigs = new List<FanXYCfg>();
                        for (int i = 0; i < FanConfigs.Count; i++)
                        {
                            fanXYConfigs.Add(new FanXYCfg { X = i % 6 * 175 + 5, Y = 20 + i / 6 * 80, Fanid = (byte)(i + 1) });
                        }
                    }
                }

                return fanXYConfigs;
            }
        }


        /// <summary>
        /// The start flag is not read. An enable request is always sent to the channel, and true is
        /// returned.
        /// </summary>
        public bool EnableWfDataReport(bool start)
        { 
            WindfieldDataMessage wr = new WindfieldDataMessage();
 
            tcpchanel.EnableWfDataReport(wr);
            
            return true;
        }

        /// <summary>
        /// Same pattern as EnableWfDataReport, but for the converter communication-state report:
        /// the flag is not read and true is returned.
        /// </summary>
        public bool EnableInvReport(bool start)
        {
            InvComstsRequest ir = new InvComstsRequest();

            tcpchanel.EnableInvReport(ir);

            return true;
        }


        /// <summary>
        /// Builds fans from FanCfg entries, with positions from xyconfigs matched by Fanid. A fan
        /// with no saved position is placed at X = Fanid % 10 * 100 and Y = Fanid / 10 * 150 + 10;
        /// for example, id 23 goes to (300, 310). The field is set directly, so no change is raised
        /// and a Fans list built earlier keeps its old contents.
        /// </summary>
        public void BuildFanModelList(List<FanXYCfg> xyconfigs, List<FanCfg> configs)
        {
            List<FanModel> fanlist = new List<FanModel>();
            for (int i = 0; i < configs.Count; i++)
            {
                FanCfg fc = configs[i];
                FanXYCfg xyfc = xyconfigs.Find(element => element.Fanid == fc.Fanid);

                FanModel fm = new FanModel();
                fm.Fanid = fc.Fanid;
                fm.Name = fc.Name;

                if (xyfc != null)
                {
                    fm.X = xyfc.X;
                    fm.Y = xyfc.Y;
                }
                else
                {
                    fm.X = fm.Fanid % 10 * 100;
                    fm.Y = fm.Fanid / 10 * 150 + 10;
                }

                fanlist.Add(fm);

            }

            allfans = fanlist;

        }

        /// <summary>
        /// Builds fans from server adapter configs, with no positions, and assigns them through the
        /// Allfans setter, so Fans is rebuilt and a Fandic change is raised. ConvID is cast to a
        /// byte to form the fan id.
        /// </summary>
        public void BuildFanModelList(List<AdapterCfg> configs)
        {
            List<FanModel> fanlist = new List<FanModel>();
            for (int i = 0; i < configs.Count; i++)
            {
                AdapterCfg fc = configs[i];
                FanModel fm = new FanModel();
                fm.Fanid = (byte)fc.ConvID;
                fm.Name = fc.ConvName;
                fm.IpAddrStr = fc.IpAddr.ToString();
                fm.IsEnbaled = (fc.Enable == 0) ? false : true;                
                fanlist.Add(fm);
            }
            this.Allfans = fanlist;
        }

        /// <summary>
        /// Builds fans from local adapter entries: name, IP text, enabled flag, model and protocol.
        /// Each fan's point table is loaded through SetPoints with the protocol and model, which
        /// are -1 when the file had none. Positions follow the same rules as the FanCfg overload,
        /// and the field is again set without raising a change.
        /// </summary>
        public void BuildFanModelList(List<FanXYCfg> xyconfigs, List<ADAPER_INFO> configs)
        {
            List<FanModel> fanlist = new List<FanModel>();
            for (int i = 0; i < configs.Count; i++)
            {
                ADAPER_INFO fc = configs[i];
                FanXYCfg xyfc = xyconfigs.Find(element => element.Fanid == fc.nConvID);
                FanModel fm = new FanModel();
                fm.Fanid = (byte)fc.nConvID;
                fm.Name = fc.cConvName;
                fm.IpAddrStr = HopeTools.IntToIp(fc.uIpAddr);
                fm.IsEnbaled = (fc.nEnable == 0) ? false : true;
                fm.FanType = fc.lDeviceModel;
                fm.ProtocolVer = fc.lMntrProtocal;
                fm.SetPoints((int)fc.lMntrProtocal,(int) fc.lDeviceModel);
                if (xyfc != null)
                {
                    fm.X = xyfc.X;
                    fm.Y = xyfc.Y;
                }
                else
                {
                    fm.X = fm.Fanid % 10 * 100;
                    fm.Y = fm.Fanid / 10 * 150 + 10;
                }

                fanlist.Add(fm);

            }

            allfans = fanlist;

        }

        

        private void GetConfig()
        {

        }

        /// <summary>
        /// Rebuilds allfans from FanXYConfigs and AdapterConfigs and returns it. The Allfans getter
        /// calls it when no list exists yet.
        /// </summary>
        public List<FanModel> GetFans()
        {
            BuildFanModelList(FanXYConfigs, AdapterConfigs);
            return allfans;
        }

        /// <summary>
        /// 总览表的点位：每个工程参数一行，序号即风机Points中的序号
        /// </summary>
        public ObservableCollection<PointModel> GetOverviewTablePoints()
        {
            // Pairs each bare point name with the unit at the same index. LoadCfg fills both lists
            // together, one entry per Param, so the row index matches the fan's Points index for
            // the parameter section.
            return new ObservableCollection<PointModel>(this.PointNameNoUnits.Select((name, i) => new PointModel { PointName = name, PointUnit = this.PointUnits[i] }));
        }


        /// <summary>
        /// Overwrites fanslist in the working directory with xyconfigs. Write errors are not caught
        /// and reach the caller. The cached FanXYConfigs is not refreshed by this call.
        /// </summary>
        public bool SaveFansXY(List<FanXYCfg> xyconfigs)
        {
            //将 fanslist序列化保存
            DataContractSerializer serializer = new DataContractSerializer(typeof(List<FanXYCfg>));

            using (FileStream s = new FileStream("fanslist", FileMode.Create))
            {
                serializer.WriteObject(s, xyconfigs);
                s.Close();
            }

            return true;
        }

        /// <summary>
        /// Writes the bytes to a file named image in the working directory, replacing any earlier
        /// one. A failure is logged and reported as false.
        /// </summary>
        public bool SaveIamge(byte[] bytes)
        {
            try
            {
                File.WriteAllBytes("image", bytes);
            }
            catch (Exception e)
            {
                SingletonLogger.Instance.Error("Fail to write image.", e);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Returns null when the image file is absent or cannot be read; a read error is logged.
        /// </summary>
        public byte[] GetImage()
        {
            byte[] data = null;
            try
            {
                if (File.Exists("image"))
                {

                    data = File.ReadAllBytes("image");
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Instance.Error("Fail to read image.", e);
            }
            return data;

        }


        /// <summary>
        /// Lists the parameter names with units followed by the adapter names. This is the same
        /// order UpateRealData uses when it splits a value array between Points and AdapterPoints.
        /// </summary>
        public List<string> GetPoints()
        {
            List<string> l = new List<string>();
            foreach (string s in this.PointNameList)
            {
                l.Add(s);
            }
            foreach (string s in this.AdapterPointNameList)
            {
                l.Add(s);
            }
            return l;
        }

        /// <summary>
        /// Describes event code from device source on fan fanid. The fan's FanType and ProtocolVer
        /// select a table in FanModel.ParaListDic, source picks that table's event map, and code
        /// picks the entry. The resulting name is the device name joined to the event name with a
        /// dash. A missing fan, table or code, or any exception such as an absent source key, gives
        /// a placeholder naming the fan, the device and the code.
        /// </summary>
        public EventDes GetEventFromCode(int code, byte fanid, int source)
        {
            FanModel fan;
            EventDes ed = new EventDes();
            if(!this.Fandic.TryGetValue(fanid,out fan))
            {
                ed.EventName = string.Format("未知事件(FanID:{0};DeviceID:{1};Code:{2})", fanid, source, code);
                return ed;
            }

            try
            {
                Zaltetec.Monitoring.View.HWChannel.ParaList pl = null;
                if (FanModel.ParaListDic.TryGetValue(new stFanType { FanType = (int)fan.FanType, ProtocolVer =(int) fan.ProtocolVer }, out pl))
                {
                    Dictionary<int, EventDes> tmpedic = pl.EventMap[source];
                    EventDes tmped;
                    EventDes tmpeds = new EventDes();
                    string device = ParaList.devicenames[source];

                    if (!tmpedic.TryGetValue(code, out tmped))
                    {

                        tmpeds.EventName = string.Format("未知事件(FanID:{0};DeviceID:{1};Code:{2})", fanid, source, code);
                    }
                    else
                    {
                        tmpeds.EventName = string.Format("{0}-{1}", device, tmped.EventName);
                        tmpeds.Level = tmped.Level;
                        tmpeds.EventExplanation = tmped.EventExplanation;
                    }
                    ed = tmpeds;
                }
                else
                {
                    ed.EventName = string.Format("未知事件(FanID:{0};DeviceID:{1};Code:{2})", fanid, source, code);
                }
            }
            catch 
            {
                ed.EventName = string.Format("未知事件(FanID:{0};DeviceID:{1};Code:{2})", fanid, source, code);
                return ed;
            }

            
           
            return ed;
        }


        #region 统计
        public List<Zaltetec.Monitoring.View.Model.FaultStatisticModel> GetFaultStatics_Test(DateTime startTime, DateTime endTime)
        {
            return null;
        }

        public Result<FaultStatisticModel> GetFaultStatics(FaultRecordType type, int year, int requestdata = 0)
        {
            return null;
        }


        #endregion

        /// <summary>
        /// Opens the history channel, requests event records for the time range, converter and
        /// event type, and turns each record into an AlarmModel with a running index from 1. It
        /// returns null when the channel does not open or no response comes back. An exception
        /// during conversion is logged, and the records built so far are returned together with the
        /// result code.
        /// </summary>
        public Result<AlarmModel> GetEvents(DateTime starttime, DateTime endtime, short convID, sbyte eventtype)
        {
            Result<AlarmModel> result = new Result<AlarmModel>();
            List<AlarmModel> alarmList = new List<AlarmModel>();

            ConnectError err;
            // The using block disposes the shared history channel when the method leaves it. Each
            // query calls Open again at its start.
            using (TcpChannel tch = tcpchanelhistory)
            {
                if (tcpchanelhistory.Open(out err,false))
                {
                    try
                    {
                        EventRecordDataRequest er = new EventRecordDataRequest();
                        er.StartTime = HopeTools.ConvertDateTime2Int(starttime);
                        er.EndTime = HopeTools.ConvertDateTime2Int(endtime);
                        er.EventType = eventtype;
                        er.InvFrom = convID;


                        EventRecordDataResponse r = tcpchanelhistory.GetEventRecord(er);

                        if (r == null)
                        {
                            return null;
                        }

                        result.ResultCode = r.Result;

                        int i = 1;
                        foreach (EventRecord item in r.Record)
                        {
                            
                            AlarmModel a = new AlarmModel();
                            FanModel fm = null;
                            // A fan missing from Fandic is shown as 未知 and leaves fm null. The
                            // detail lookup below then throws, and its catch sets the 无法解析事件 text.
                            if (this.Fandic == null || (!this.Fandic.TryGetValue(item.InvFrom, out fm)))
                            {
                                a.FanName = "未知";
                            }
                            else
                            {
                                a.FanName = Fandic[item.InvFrom].Name;
                            }

                            a.Code = (ushort)item.EventCode;
                            a.Displayable = item.Display;

                            DateTime dtnow = new DateTime(1970, 1, 1);

                            // Event times are seconds from the Unix epoch, added without any
                            // time-zone conversion. An end time of zero leaves Enddatetime unset.
                            a.Datetime = (dtnow + TimeSpan.FromSeconds(item.EventTime)).ToString("yyyy-MM-dd HH:mm:ss");

                            if (item.EventEndTime > 0)
                            {
                                a.Enddatetime = (dtnow + TimeSpan.FromSeconds(item.EventEndTime)).ToString("yyyy-MM-dd HH:mm:ss");
                            }

                            

                            #region 3种状态

                            //bit0-2 代表 3中状态，   value 0 is fault;1 is warnning; 2 is event; 3 invalid                        
                            byte evbt = (byte)(item.EventDetail & 0x07);

                            switch (evbt)
                            {
                                case 0:
                                    a.AlarmType = "故障";
                                    break;
                                case 1:
                                    a.AlarmType = "告警";
                                    break;
                                case 2:
                                    a.AlarmType = "事件";
                                    break;
                                default:
                                    a.AlarmType = "未知";
                                    break;
                            }
                            #endregion

                            #region 状态
                            // Bits 3 and 4 give the state and bits 5 to 7 give the source. For
                            // example, detail 0x29 has type 1 (告警), state 1 (发生) and source 1
                            // (网侧).
                            switch ((byte)((item.EventDetail & 0x18) >> 3))
                            {
                                case 0:
                                    a.Status = string.Empty;
                                    break;
                                case 1:
                                    a.Status = "发生";
                                    break;
                                case 2:
                                    a.Status = "消失";
                                    break;
                                default:
                                    a.Status = "未知";
                                    break;
                            }
                            #endregion

                            #region 来源
                            byte source = (byte)((item.EventDetail & 0xe0) >> 5);

                            switch (source)
                            {
                                case 1:
                                    a.Source = "网侧";
                                    break;
                                case 2:
                                    a.Source = "机侧";
                                    break;
                                case 3:
                                    a.Source = "外围接口";
                                    break;
                                default:
                                    a.Source = "未知";
                                    break;
                            }
                            #endregion

                            try
                            {
                                Zaltetec.Monitoring.View.HWChannel.ParaList pl = null;
                                // The same table lookup as in GetEventFromCode, keyed by the
                                // record's source bits. An entry with a non-empty EventType
                                // replaces the type taken from the bits.
                                if (FanModel.ParaListDic.TryGetValue(new stFanType { FanType = (int)fm.FanType, ProtocolVer = (int)fm.ProtocolVer }, out pl))
                                {
                                    Dictionary<int, EventDes> tmpedic = pl.EventMap[(int)source];
                                    EventDes tmped;
                                    if (!tmpedic.TryGetValue((int)item.EventCode, out tmped))
                                    {
                                        a.Detail = "无法解析事件";
                                    }
                                    else
                                    {
                                        a.Detail = tmped.EventName;
                                        if (!string.IsNullOrEmpty(tmped.EventType))
                                        {
                                            a.AlarmType = tmped.EventType;
                                        }
                                    }
                                }
                                else
                                {
                                    a.Detail = "无法解析事件";
                                }
                            }
                            catch
                            {
                                a.Detail = "无法解析事件";
                            }
                           
                            a.Index = i;

                            alarmList.Add(a);
                            i++;
                        }
                    }
                    catch (Exception ex)
                    {
                        SingletonLogger.Instance.Fatal(ex.Message);
                        SingletonLogger.Instance.Debug(ex.StackTrace);
                    }
                }
                else
                {
                    SingletonLogger.Instance.Info("连接失败！");
                    return null;
                }
            }

            result.Records = alarmList;
            return result;

        }


        /// <summary>
        /// Requests values for the chosen points over the calendar month of month, from the 1st at
        /// 00:00:00 to the last day at 23:59:59, with both times converted to UTC. The start time
        /// in the reply is converted back to local time, and samples are treated as 6 hours apart.
        /// The result is null when the channel does not open, when no reply comes back or when an
        /// exception occurs.
        /// </summary>
        public HistData GetHistMonthData(DateTime month, List<HistPointDef> histpoints)
        {
            HistData results = new HistData();

            DateTime maxtime = month.AddMonths(1);
            // Takes the 1st of the next month at 23:59:59 and steps back one day, which lands on
            // the last day of this month whatever its length; for a 30-day month that is the 30th
            // at 23:59:59.
            DateTime maxdatetime = new DateTime(maxtime.Year, maxtime.Month, 1, 23, 59, 59);
            DateTime datetime = (maxdatetime.AddDays(-1)).ToUniversalTime();
            DateTime mindatetime = new DateTime(month.Year, month.Month, 1,0,0,0).ToUniversalTime();

            ConnectError err;
            using (TcpChannel tch = tcpchanelhistory)
            {
                if (tcpchanelhistory.Open(out err,false))
                {
                    try
                    {
                        HistDataMonthRequest reqm = new HistDataMonthRequest();
                        reqm.MinTime = HopeTools.ConvertDateTime2Int(mindatetime);
                        reqm.MaxTime = HopeTools.ConvertDateTime2Int(datetime);
                        // ParamNum is a byte, so more than 255 points wrap around; for example,
                        // 300 points send only the first 44.
                        reqm.ParamNum = (byte)histpoints.Count;
                        reqm.HistPointInfos = new List<HistDataPointInfo>();
                        for (int i = 0; i < reqm.ParamNum; i++)
                        {
                            HistDataPointInfo hpi = new HistDataPointInfo();
                            hpi.InvID = histpoints[i].InvID;
                            hpi.ParamID = (byte)(histpoints[i].PointID + 1); //服务器约定点位号在1 - 63 ， 终端约定点位号在0 = 63
                            reqm.HistPointInfos.Add(hpi);
                        }

                        HistDataMonthResponse r = tcpchanelhistory.GetHisMonthData(reqm);

                        if (r == null)
                        {
                            return null;
                        }

                        results.Starttime = HopeTools.ConvertInt2DateTime(r.MinTime).ToLocalTime();
                        results.DataSpan = TimeSpan.FromHours(6);
                        results.RecordNum = r.RecordNum;
                        results.PointNum = r.ParamPointNum;
                        results.SinglePointDatas = new List<SingleHistPointData>();

                        foreach (HisDataPointMonthRecord h in r.HistDayRecords)
                        {

                            // Records for converter 0, or for a converter missing from Fandic, are
                            // dropped.
                            if (h.HistParamInfo.InvID ==0)
                            {
                                continue;

                            }
                            FanModel tempfan;
                            if(!this.Fandic.TryGetValue(h.HistParamInfo.InvID,out tempfan))
                            {
                                continue;
                            }

                            SingleHistPointData shpd = new SingleHistPointData();
                            shpd.HistPoint = new HistPointDef();
                            shpd.HistPoint.InvID = h.HistParamInfo.InvID;
                            shpd.HistPoint.PointID = (byte)(h.HistParamInfo.ParamID - 1); //服务器约定点位号在1 - 63 ， 终端约定点位号在0 = 63

                            // Each record gets PointNum values. When the fan has a point table,
                            // each raw value goes through that point's GetDoubleVlaue. Otherwise
                            // 0x80000000 becomes NaN and every other value is copied unchanged.
                            shpd.Datas = new double[results.PointNum];

                            for (int idx = 0; idx < results.PointNum; idx++)
                            {
                                if (tempfan.Points != null)
                                {
                                    shpd.Datas[idx] = tempfan.Points[shpd.HistPoint.PointID].GetDoubleVlaue(h.ParamValue[idx]);                                
                                }
                                else
                                {
                                    uint abcd = (uint)h.ParamValue[idx];
                                    if (abcd == 0x80000000)
                                    {
                                        shpd.Datas[idx] = double.NaN;
                                    }
                                    else
                                    {
                                        shpd.Datas[idx] = h.ParamValue[idx];
                                    }
                                }
                            }

                            results.SinglePointDatas.Add(shpd);
                        }

                    }
                    catch (Exception ex)
                    {
                        SingletonLogger.Instance.Fatal(ex.Message);
                        SingletonLogger.Instance.Debug(ex.StackTrace);
                        results = null;
                    }


                }
                else
                {
                    SingletonLogger.Instance.Info("连接失败！");
                    results = null;
                }
            }

            return results;
        }

        /// <summary>
        /// Same flow as the monthly query, over the whole calendar year from its first second to
        /// its last second, with samples treated as 2 days apart.
        /// </summary>
        public HistData GetHistYearData(DateTime year, List<HistPointDef> histpoints)
        {
            HistData results = new HistData();

            DateTime datetime = (new DateTime(year.Year,12,31,23,59,59)).ToUniversalTime();
            DateTime mindatetime = new DateTime(year.Year, 1, 1,0,0,0).ToUniversalTime();

            ConnectError err;
            using (TcpChannel tch = tcpchanelhistory)
            {
                if (tcpchanelhistory.Open(out err,false))
                {
                    try
                    {
                        HistDataYearRequest reqy = new HistDataYearRequest();
                        reqy.MinTime = HopeTools.ConvertDateTime2Int(mindatetime);
                        reqy.MaxTime = HopeTools.ConvertDateTime2Int(datetime);
                        reqy.ParamNum = (byte)histpoints.Count;
                        reqy.HistPointInfos = new List<HistDataPointInfo>();
                        for (int i = 0; i < reqy.ParamNum; i++)
                        {
                            HistDataPointInfo hpi = new HistDataPointInfo();
                            hpi.InvID = histpoints[i].InvID;
                            hpi.ParamID = (byte)(histpoints[i].PointID+ 1); //服务器约定点位号在1 - 63 ， 终端约定点位号在0 = 63
                            reqy.HistPointInfos.Add(hpi);
                        }

                        HistDataYearResponse r = tcpchanelhistory.GetHisYearData(reqy);

                        if (r == null)
                        {
                            return null;
                        }

                        results.Starttime = HopeTools.ConvertInt2DateTime(r.MinTime).ToLocalTime();
                        results.DataSpan = TimeSpan.FromDays(2);
                        results.RecordNum = r.RecordNum;
                        results.PointNum = r.ParamPointNum;
                        results.SinglePointDatas = new List<SingleHistPointData>();

                        foreach (HisDataPointYearRecord h in r.HistDayRecords)
                        {

                            if (h.HistParamInfo.InvID == 0)
                            {
                                continue;

                            }
                            FanModel tempfan;
                            if (!this.Fandic.TryGetValue(h.HistParamInfo.InvID, out tempfan))
                            {
                                continue;
                            }

                            SingleHistPointData shpd = new SingleHistPointData();
                            shpd.HistPoint = new HistPointDef();
                            shpd.HistPoint.InvID = h.HistParamInfo.InvID;
                            shpd.HistPoint.PointID = (byte)(h.HistParamInfo.ParamID - 1); //服务器约定点位号在1 - 63 ， 终端约定点位号在0 = 63

                            shpd.Datas = new double[results.PointNum];

                            for (int idx = 0; idx < results.PointNum; idx++)
                            {
                                if (tempfan.Points != null)
                                {
                                    shpd.Datas[idx] = tempfan.Points[shpd.HistPoint.PointID].GetDoubleVlaue(h.ParamValue[idx]);                                
                                }
                                else
                                {
                                    uint abcd = (uint)h.ParamValue[idx];
                                    if (abcd == 0x80000000)
                                    {
                                        shpd.Datas[idx] = double.NaN;
                                    }
                                    else
                                    {
                                        shpd.Datas[idx] = h.ParamValue[idx];
                                    }
                                }
                            }

                            results.SinglePointDatas.Add(shpd);
                        }

                    }
                    catch (Exception ex)
                    {
                        SingletonLogger.Instance.Fatal(ex.Message);
                        SingletonLogger.Instance.Debug(ex.StackTrace);
                        results = null;
                    }


                }
                else
                {
                    SingletonLogger.Instance.Info("连接失败！");
                    results = null;
                }
            }

            return results;
        }

        /// <summary>
        /// Same flow as the monthly query for a single day, from 00:00:00 to 23:59:59 local time
        /// converted to UTC, with samples treated as 10 minutes apart.
        /// </summary>
        public HistData GetHistDayData(DateTime day, List<HistPointDef> histpoints)
        {

            HistData results = new HistData();

            DateTime datetime = (new DateTime(day.Year, day.Month, day.Day, 0, 0, 0)).ToUniversalTime();
            DateTime mindatetime = (new DateTime(day.Year, day.Month, day.Day, 23, 59, 59)).ToUniversalTime();

            ConnectError err;
            using (TcpChannel tch = tcpchanelhistory)
            {
                if (tcpchanelhistory.Open(out err,false))
                {
                    try
                    {
                        HistDataDayRequest reqy = new HistDataDayRequest();
                        reqy.MinTime = HopeTools.ConvertDateTime2Int(datetime);
                        reqy.MaxTime = HopeTools.ConvertDateTime2Int(mindatetime);
                        reqy.ParamNum = (byte)histpoints.Count;
                        reqy.HistPointInfos = new List<HistDataPointInfo>();
                        for (int i = 0; i < reqy.ParamNum; i++)
                        {
                            HistDataPointInfo hpi = new HistDataPointInfo();
                            hpi.InvID = histpoints[i].InvID;
                            hpi.ParamID = (byte)(histpoints[i].PointID + 1); //服务器约定点位号在1 - 63 ， 终端约定点位号在0 = 63
                            reqy.HistPointInfos.Add(hpi);
                        }

                        HistDataDayResponse r = tcpchanelhistory.GetHistDayData(reqy);

                        if (r == null)
                        {
                            return null;
                        }

                        results.Starttime = HopeTools.ConvertInt2DateTime(r.MinTime).ToLocalTime();
                        results.DataSpan = TimeSpan.FromMinutes(10);
                        results.RecordNum = r.RecordNum;
                        results.PointNum = r.ParamPointNum;
                        results.SinglePointDatas = new List<SingleHistPointData>();

                        foreach (HisDataPointDayRecord h in r.HistDayRecords)
                        {

                            if (h.HistParamInfo.InvID == 0)
                            {
                                continue;

                            }
                            FanModel tempfan;
                            if (!this.Fandic.TryGetValue(h.HistParamInfo.InvID, out tempfan))
                            {
                                continue;
                            }

                            SingleHistPointData shpd = new SingleHistPointData();
                            shpd.HistPoint = new HistPointDef();
                            shpd.HistPoint.InvID = h.HistParamInfo.InvID;
                            shpd.HistPoint.PointID = (byte)(h.HistParamInfo.ParamID - 1); //服务器约定点位号在1 - 63 ， 终端约定点位号在0 = 63

                            shpd.Datas = new double[results.PointNum];

                            for (int idx = 0; idx < results.PointNum; idx++)
                            {
                                if (tempfan.Points != null)
                                {
                                    shpd.Datas[idx] = tempfan.Points[shpd.HistPoint.PointID].GetDoubleVlaue(h.ParamValue[idx]);                               
                                }
                                else
                                {
                                    uint abcd = (uint)h.ParamValue[idx];
                                    if (abcd == 0x80000000)
                                    {
                                        shpd.Datas[idx] = double.NaN;
                                    }
                                    else
                                    {
                                        shpd.Datas[idx] = h.ParamValue[idx];
                                    }
                                }
                            }

                            results.SinglePointDatas.Add(shpd);
                        }

                    }
                    catch (Exception ex)
                    {
                        SingletonLogger.Instance.Fatal(ex.Message);
                        SingletonLogger.Instance.Debug(ex.StackTrace);
                        results = null;
                    }
                    

                }
                else
                {
                    SingletonLogger.Instance.Info("连接失败！");
                    results = null;
                }
            }

            return results;
        }

        public Result<FileListModel> GetFileList(DateTime starttime, DateTime endtime, ushort invID, ushort filetype)
        {
            return null;
        }

        public FileDataModel GetFileData(uint fileID)
        {
            return null;
        }

        /// <summary>
        /// Both version queries go through GetCfgVersionInternal, which returns null without
        /// sending a request while the real-time channel is not open.
        /// </summary>
        public uint? GetAdapterCfgVersion()
        {
            return GetCfgVersionInternal(4);
        }

        public uint? GetConverterParalistVersion()
        {
            return GetCfgVersionInternal(1);
           
        }


        /// <summary>
        /// The PV chart requests id 0, and GetConvPowerChart passes the converter id n. Both return
        /// null while the channel is closed.
        /// </summary>
        public List<int> GetPVPowerTrendChart()
        {
            return GetPowerTrendChart(0);
        }

        public List<int> GetConvPowerChart(byte n)
        {
            return GetPowerTrendChart(n);
        }


        /// <summary>
        /// Requests a configuration file of filetype over the real-time channel and returns its
        /// bytes. The result is null when the channel is not open, when no response comes back
        /// (logged as a timeout) or when an exception occurs.
        /// </summary>
        public byte[] GetServerConfigFile(int filetype)
        {
            if (!IsOpen)
            {
                return null;
            }

            try
            {
                GetServerFileConfRequest reqm = new GetServerFileConfRequest();
                reqm.FileType = filetype;

                GetServerFileConfResponse r = tcpchanel.GetServerConfigFile(reqm);
                if (r == null)
                {
                    SingletonLogger.Instance.Error("超时了！");
                    return null;
                }
                return r.FileDatas;
            }
            catch (Exception ex)
            {
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                return null;
            }
        }



        /// <summary>
        /// Fetches the adapter list for version. On success the field name goes to both the out
        /// parameter and PlantName, which raises a change when the name differs. The out parameter
        /// stays empty when the channel is closed or the request fails.
        /// </summary>
        public List<AdapterCfg> GetAdapterCfg(uint version, out string plantname)
        {
            plantname = string.Empty;
            if (!IsOpen)
            {
                return null;
            }

            try
            {
                GetAdapterCfgRequest reqm = new GetAdapterCfgRequest();
                reqm.Version = version;
                GetAdapterCfgResponse r = tcpchanel.GetAdaptorCfg(reqm);
                if (r == null)
                {
                    SingletonLogger.Instance.Error("GetAdapterCfg超时了！");
                    return null;
                }
                plantname = r.FieldName;
                this.PlantName = plantname;
                return r.Adapters;
            }
            catch (Exception ex)
            {
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Sends the full adapter list, with ConvNum set to its count. returnversion starts as the
        /// requested version and becomes the response's Rsv only when a response arrives. False
        /// means the channel was closed, no response came back or an exception occurred.
        /// </summary>
        public bool SaveAdapterCfg(uint version, short maxnum, string windfeildname, List<AdapterCfg> adapters, out int returnversion)
        {
            returnversion = (int)version;
            if (!IsOpen)
            {
                return false;
            }

            try
            {
                SetAdapterCfgRequest reqm = new SetAdapterCfgRequest();
                reqm.VerSion = version;
                reqm.MaxConvNum = maxnum;
                reqm.ConvNum = (short)adapters.Count;
                reqm.FieldName = windfeildname;

                reqm.Adapters = adapters;
                SetAdapterCfgResponse r = tcpchanel.SetAdaptorCfg(reqm);
                if (r == null)
                {
                    SingletonLogger.Instance.Error("SaveAdapterCfg超时了！");
                    return false;
                }

                returnversion = r.Rsv;

                                
                return true;
            }
            catch (Exception ex)
            {
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                return false;
            }
        }

        private uint? GetCfgVersionInternal(int type)
        {
            if (!IsOpen)
            {
                return null;
            }

            return tcpchanel.GetCfgVersion(type);
        }

        private List<int> GetPowerTrendChart(byte Id)
        {
            if (!IsOpen)
            {
                return null;
            }
            return tcpchanel.GetPowerChart(Id);
        }


        private string plantname;

        public string PlantName
        {
            // The first read with nothing set loads WFname from the first params element of
            // AdapterConfig.xml, and load errors are not caught here. The setter raises a change
            // only when the value differs.
            get
            {
                if (plantname == null)
                {
                    XDocument xdoc = XDocument.Load(System.Windows.Forms.Application.StartupPath + "\\AdapterConfig.xml");
                    XElement param = xdoc.Descendants("params").ElementAt(0);
                    plantname = param.Attribute("WFname").Value;
                }
                return plantname;
            }
            set
            {
                if (plantname != value)
                {
                    plantname = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("PlantName"));
                }
            }
        }

        /// <summary>
        /// Device names indexed by device number 1 to 3. Index 0 holds the unknown entry, which
        /// BuildFormFileList never reaches.
        /// </summary>
        private string[] devices = new string[] { "未知", "网侧", "机侧", "接口侧" };

        /// <summary>
        /// Turns a WAVE_RECORD into a list row: fan name from Fandic (or 未知), size in whole
        /// kilobytes, fault time from epoch seconds, and a type label from cOscFileType. A device
        /// outside 1 to 3 shows the file-type label instead of a device name. FileName is set only
        /// when DataFileName is among the files currently in FilePath.
        /// </summary>
        public FileListModel BuildFormFileList(WAVE_RECORD fl)
        {
            FileListModel model = new FileListModel();
            model.FanID = fl.nConvFrom;
            FanModel r;
            if (Fandic == null || !Fandic.TryGetValue((byte)fl.nConvFrom,out r) )
            {
                model.FanName = "未知";
            }
            else
            {
                model.FanName = Fandic[(byte)fl.nConvFrom].Name;
            }

            // Integer division truncates, so 2047 bytes show as 1 KB and 1023 bytes as 0 KB.
            model.Size = (fl.lWaveSize / 1024).ToString() + " KB";
            model.FileID = fl.ulFileIdentifyCode;
            DateTime dt = new DateTime(1970, 1, 1);
            model.Rawdatetime = dt + TimeSpan.FromSeconds(fl.lFaultTime);
            model.Datetime = model.Rawdatetime.ToString("yyyy-MM-dd HH:mm:ss");
            model.nFiletype = fl.cOscFileType;

            switch (fl.cOscFileType)
            {
                case 1:
                    model.FileType = "故障录波";
                    break;
                case 2:
                    model.FileType = "电网故障";
                    break;
                case 101:
                    model.FileType = "故障录波";
                    break;
                case 102:
                    model.FileType = "电网故障";
                    break;
                case 103:
                    model.FileType = "flash录波";
                    break;
                case 104:
                    model.FileType = "示波器数据";
                    break;
                case 120:
                    model.FileType = "频谱数据";
                    break;
                default:
                    model.FileType = "未知";
                    break;
            }

            model.Device = fl.cDevFrom;
            if (model.Device > 3 || model.Device < 1)
            {
                model.DeviceName = model.FileType;
            }
            else
            {
                model.DeviceName = this.devices[model.Device];
            }

            

            //是否下载

            if (Directory.Exists(model.FilePath))
            {
                // EnumerateFiles returns paths that begin with FilePath, so the match holds only
                // when DataFileName is that same full path.
                var names = Directory.EnumerateFiles(model.FilePath);
                if (names.Contains(model.DataFileName))
                {
                    model.FileName = new FileInfo(model.DataFileName).Name;
                }
            }

            return model;
        }

        /// <summary>
        /// Copies a DIAGNOSIS_ITEM into a list row: the four result ids, self-estimates and
        /// characteristic values, the three fault and result wave ids, the identify code as FileID,
        /// and the save and fault times. The summary set here is a placeholder that GetRectIntlDgns
        /// replaces. CheckFlag is 1 only when AnalyticFileName is among the files in
        /// AnalyticFilePath, and 0 otherwise.
        /// </summary>
        public IntllgntDgnssListModel BuildFormIDList(DIAGNOSIS_ITEM fl,short windFieldID)
        {
            IntllgntDgnssListModel model = new IntllgntDgnssListModel();

            model.WindFieldID = windFieldID;

            model.FanID = fl.nConvFromID;

            FanModel r;
            if (Fandic == null || !Fandic.TryGetValue((byte)fl.nConvFromID, out r))
            {
                model.FanName = "未知";
            }
            else
            {
                model.FanName = Fandic[(byte)fl.nConvFromID].Name;
            }

            model.HandleFlag = fl.nHandleFlag;
            model.DgnssAbstract = "诊断概要信息";
            model.ResultID1 = fl.nResultDescribeID[0];
            model.ResultID2 = fl.nResultDescribeID[1];
            model.ResultID3 = fl.nResultDescribeID[2];
            model.ResultID4 = fl.nResultDescribeID[3];
            model.SelfEstimate1 = fl.nSelfEstimate[0];
            model.SelfEstimate2 = fl.nSelfEstimate[1];
            model.SelfEstimate3 = fl.nSelfEstimate[2];
            model.SelfEstimate4 = fl.nSelfEstimate[3];
            model.CharValue1 = fl.nCharValue[0];
            model.CharValue2 = fl.nCharValue[1];
            model.CharValue3 = fl.nCharValue[2];
            model.CharValue4 = fl.nCharValue[3];

            model.FaultWaveID1 = fl.lFaultWaveID[0];
            model.FaultWaveID2 = fl.lFaultWaveID[1];
            model.FaultWaveID3 = fl.lFaultWaveID[2];
            model.ResultWaveID1 = fl.lResultWaveID[0];
            model.ResultWaveID2 = fl.lResultWaveID[1];
            model.ResultWaveID3 = fl.lResultWaveID[2];
            model.FileID = fl.lIdentifyCode;

            DateTime dt = new DateTime(1970, 1, 1);
            model.Rawdatetime = dt + TimeSpan.FromSeconds(fl.lSaveTime);
            model.Datetime = model.Rawdatetime.ToString("yyyy-MM-dd HH:mm:ss");
            model.Faultdatetime = dt + TimeSpan.FromSeconds(fl.lFaultTime);
            // Only file types 1 and 2 get their own label; any other value shows 未知.
            switch (fl.nFileType)
            {
                case 1:
                    model.FileType = "故障诊断";
                    break;
                case 2:
                    model.FileType = "故障预测";
                    break;
                default:
                    model.FileType = "未知";
                    break;
            }
            if (Directory.Exists(model.AnalyticFilePath))
            {
                var names = Directory.EnumerateFiles(model.AnalyticFilePath);
                if (names.Contains(model.AnalyticFileName))
                {
                    model.CheckFlag = 1;
                }
                else
                {
                    model.CheckFlag = 0;
                }
            }
            else
            {
                model.CheckFlag = 0;
            }
            return model;
        }

        #region 属性变化通知

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on the calling thread. The setters above call it only after
        /// storing their new value, so handlers read the updated property.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }
        #endregion
        #endregion
    }
}
