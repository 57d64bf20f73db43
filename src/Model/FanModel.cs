/*
 * Holds one monitored fan or inverter as a bindable view model: its position, identity,
 * communication status and two tables of live parameter points. SetPoints and SetAdapterPoints
 * turn a packed protocol version into a configuration folder. They build one ParaList per version
 * and device type into static dictionaries shared by every instance, then give each model its own
 * cloned points pointing back to it. NumericPoints, AlarmPoints, WarningPoints, MainPoints and
 * DetailPoints are rebuilt from the tables on every read, using split indexes from TcpProvider and
 * index lists read once from app settings. Losing communication invalidates the loaded points.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.View.HWChannel;
using System.Xml.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Windows.Forms;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.Utility.CommDefine;

namespace Zaltetec.Monitoring.View.Model
{
    [Serializable]
    public class FanModel : ViewModelBase, ISerializable, IMovableItem
    {
        /// <summary>
        /// Static cache of engineering point tables keyed by protocol version and device type,
        /// filled by SetPoints. All instances share it, and each fan works on copies made by
        /// DeepClone rather than on the cached points.
        /// </summary>
        public static Dictionary<stFanType, ParaList> ParaListDic = new Dictionary<stFanType, ParaList>(); //静态存储以协议为key的ParaList

        /// <summary>
        /// Same kind of cache for adapter point tables, filled by SetAdapterPoints; keeping it
        /// apart from ParaListDic stops an adapter key and an engineering key with equal numbers
        /// from sharing one table.
        /// </summary>
        public static Dictionary<stFanType, ParaList> AdapterListDic = new Dictionary<stFanType, ParaList>();

        /// <summary>
        /// Set only after a point table has actually been cloned in. Until then the points show
        /// "---".
        /// </summary>
        public bool Inialized { get; set; }

        public byte Fanid
        {
            get { return fanid; }
            set { fanid = value; }
        }
        /// <summary>
        /// Modbus转化板上的ID 唯一，按唯一确认
        /// </summary>
        private int pointid = 0;

        private string desc = string.Empty;

        private string type = string.Empty;

        private string name = string.Empty;

        /// <summary>
        /// Holds the device status, not only the link state; the default Nodata counts as not
        /// communicating, so IsComOK is false until a status arrives.
        /// </summary>
        private FanSts comStatus = FanSts.Nodata; //实际为风机状态

        private bool isActive = false;

        private bool isEnbaled = true;

        private byte fanid = 0;

        private float pointvalue = 0.0f;

        private double x = 0;

        private double y = 0;

        private double canvasX = 0;

        private double canvasY = 0;

        private bool controlChecked = false;

        [NonSerialized]
        private bool isselected = false;

        private int protocolVer = -1;

        private string adapterVer;

        private string protocolVerStr;

        private int fanType = -1;

        private string ipAddrStr;

        private uint adapterprotocolVer = 0;

        private string adapterprotocolVerStr;

        private ObservableCollection<ParaPointBase> adapterpoints;

        private ObservableCollection<ParaPointBase> points;

        private bool pointsLoaded = false;

        private bool adapterPointsLoaded = false;

        /// <summary>
        /// SetAdapterPoints clears this when the adapter protocol folder is missing; nothing in
        /// this class sets it back to true.
        /// </summary>
        public bool AdapterListExit = true;

        private ObservableCollection<string> values = null;

        /// <summary>
        /// Each instance gets its own collections, but they wrap the placeholder lists from
        /// ParaList, so every fan shares the same point objects until SetPoints or SetAdapterPoints
        /// replaces them.
        /// </summary>
        public FanModel()
        {
            Points = new ObservableCollection<ParaPointBase>(ParaList.Nullpoints);
            AdapterPoints = new ObservableCollection<ParaPointBase>(ParaList.Nulladapterpoints);
        }

        public bool IsComOK
        {
            get
            {
                // Six statuses count as not communicating; every other value, including Alarm,
                // Warn and Stop, counts as communicating. Nodata1 is included here but is not
                // among the statuses matched by the CommFail filter in IsVisible.
                if (this.Status == FanSts.Nodata ||
                    this.Status == FanSts.Fail ||
                    this.Status == FanSts.FailInv ||
                    this.Status == FanSts.Loss ||
                    this.Status == FanSts.UnknownProtocol ||
                    this.Status == FanSts.Nodata1)
                {
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// 风机状态
        /// </summary>
        public FanSts Status
        {
            get
            {
                return comStatus;
            }
            set
            {
                // Acts only on a real change, so repeated equal status updates neither invalidate
                // the points again nor raise notifications.
                if (comStatus != value)
                {
                    comStatus = value;
                    // Points are invalidated before the notifications, so views refreshing on
                    // Status already see invalid values; IsComOK is notified as well because it is
                    // computed from Status.
                    if (!IsComOK)
                    {
                        InvaluePoints();
                    }
                    NotifyPropertyChanged(() => this.Status);
                    NotifyPropertyChanged(() => IsComOK);
                }
            }
        }

        /// <summary>
        /// Marks every engineering and adapter point invalid when communication is lost. Each loop
        /// runs only once its own table has been loaded, so the shared placeholder points are never
        /// invalidated.
        /// </summary>
        private void InvaluePoints()
        {
            if (pointsLoaded)
            {
                foreach (ParaPointBase item in Points)
                {
                    item.Invalid();
                }
            }

            if (adapterPointsLoaded)
            {
                foreach (ParaPointBase item in AdapterPoints)
                {
                    item.Invalid();
                }
            }

        }

        /// <summary>
        /// 视图显示过滤
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool IsVisible(DisplayMode mode)
        {
            // Returns false for any mode not handled below. All matches every fan, CommFail
            // matches five failed statuses, and each other mode matches exactly one status; for
            // example, a fan in Warn shows under All and Warn only.
            bool status = false;
            switch (mode)
            {
                case DisplayMode.All:
                    status = true;
                    break;
                case DisplayMode.Alarm:
                    if (this.Status == FanSts.Alarm)
                    {
                        status = true;
                    }
                    break;
                case DisplayMode.Normal:
                    if (this.Status == FanSts.ComOK)
                    {
                        status = true;
                    }
                    break;
                case DisplayMode.Warn:
                    if (this.Status == FanSts.Warn)
                    {
                        status = true;
                    }
                    break;
                case DisplayMode.WarnStop:
                    if (this.Status == FanSts.WarnStop)
                    {
                        status = true;
                    }
                    break;
                case DisplayMode.Stop:
                    if (this.Status == FanSts.Stop)
                    {
                        status = true;
                    }
                    break;
                case DisplayMode.CommFail:
                    if (this.Status == FanSts.Nodata ||
                        this.Status == FanSts.Fail ||
                        this.Status == FanSts.Loss ||
                        this.Status == FanSts.UnknownProtocol ||
                        this.Status == FanSts.FailInv)
                    {
                        status = true;
                    }
                    break;
                default:
                    break;
            }
            return status;
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    NotifyPropertyChanged(() => this.IsActive);
                }
            }
        }

        public bool Isselected
        {
            get
            {
                return isselected;
            }
            set
            {
                if (isselected != value)
                {
                    isselected = value;
                    NotifyPropertyChanged(() => this.Isselected);
                }
            }
        }

        public double X
        {
            get
            {
                return x;
            }
            set
            {
                if (x != value)
                {
                    x = value;
                    NotifyPropertyChanged(() => this.X);
                }
            }
        }

        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                if (y != value)
                {
                    y = value;
                    NotifyPropertyChanged(() => this.Y);
                }
            }
        }

        /// <summary>
        /// Unlike X and Y, the canvas coordinates and ControlChecked raise a notification on every
        /// set, even when the value is unchanged.
        /// </summary>
        public double CanvasX
        {
            get
            {
                return canvasX;
            }
            set
            {
                canvasX = value;
                NotifyPropertyChanged(() => this.CanvasX);
            }
        }

        public double CanvasY
        {
            get
            {
                return canvasY;
            }
            set
            {
                canvasY = value;
                NotifyPropertyChanged(() => this.CanvasY);
            }
        }

        public bool ControlChecked
        {
            get
            {
                return controlChecked;
            }
            set
            {
                controlChecked = value;
                NotifyPropertyChanged(() => this.ControlChecked);
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                if (type != value)
                {
                    type = value;
                    NotifyPropertyChanged(() => this.Type);
                }
            }
        }

        public bool IsEnbaled
        {
            get
            {
                return isEnbaled;
            }
            set
            {
                if (isEnbaled != value)
                {
                    isEnbaled = value;
                    NotifyPropertyChanged(() => this.IsEnbaled);
                }
            }
        }

        /// <summary>
        /// 协议版本
        /// </summary>
        public string AdapterVer
        {
            get
            {
                return adapterVer;
            }
            set
            {
                if (adapterVer != value)
                {
                    adapterVer = value;
                    NotifyPropertyChanged(() => this.AdapterVer);
                }
            }
        }

        public int FanType
        {
            get
            {
                return fanType;
            }
            set
            {
                if (fanType != value)
                {
                    fanType = value;
                    NotifyPropertyChanged(() => this.FanType);
                }
            }
        }

        public uint AdapterProtocolVer
        {
            get
            {
                return adapterprotocolVer;
            }
            // Keeps the text form in step with the number by writing it as plain decimal, e.g.
            // 1050627 becomes "1050627"; assigning AdapterProtocolVerStr directly changes only the
            // text.
            set
            {
                adapterprotocolVer = value;
                adapterprotocolVerStr = String.Format("{0}", adapterprotocolVer);
                NotifyPropertyChanged(() => this.AdapterProtocolVer);
                NotifyPropertyChanged(() => this.AdapterProtocolVerStr);
            }
        }

        public string AdapterProtocolVerStr
        {
            get
            {
                return adapterprotocolVerStr;
            }
            set
            {
                adapterprotocolVerStr = value;
                NotifyPropertyChanged(() => this.AdapterProtocolVerStr);
            }
        }

        public int ProtocolVer
        {
            get
            {
                return protocolVer;
            }
            // Same pairing as AdapterProtocolVer: the decimal text is rebuilt and both properties
            // are notified on every set, even an unchanged one.
            set
            {
                protocolVer = value;
                protocolVerStr = String.Format("{0}", protocolVer);
                NotifyPropertyChanged(() => this.ProtocolVer);
                NotifyPropertyChanged(() => this.ProtocolVerStr);
            }
        }

        public string ProtocolVerStr
        {
            get
            {
                return protocolVerStr;
            }
            set
            {
                protocolVerStr = value;
                NotifyPropertyChanged(() => this.ProtocolVerStr);
            }
        }
        /// <summary>
        /// 本地连接IP
        /// </summary>
        public string IpAddrStr
        {
            get
            {
                return ipAddrStr;
            }
            set
            {
                ipAddrStr = value;
                NotifyPropertyChanged(() => this.IpAddrStr);
            }
        }

        /// <summary>
        /// 风机名称标示
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyPropertyChanged(() => this.Name);
                }
            }
        }

        /// <summary>
        /// 风机描述
        /// </summary>
        public string Desc
        {
            get
            {
                return desc;
            }
            set
            {
                if (desc != value)
                {
                    desc = value;
                    NotifyPropertyChanged(() => this.Desc);
                }
            }
        }

        /// <summary>
        /// id与ipaddress相同作用
        /// </summary>
        public int Pointid
        {
            get
            {
                return pointid;
            }
            set
            {
                if (pointid != value)
                {
                    pointid = value;
                    NotifyPropertyChanged(() => this.Pointid);
                }
            }
        }

        public float PointValue
        {
            get
            {
                return pointvalue;
            }
            set
            {
                if (pointvalue != value)
                {
                    pointvalue = value;
                    NotifyPropertyChanged(() => this.PointValue);
                }
            }
        }

        /// <summary>
        /// 根据协议版本解析显示点表
        /// </summary>
        public void SetPoints(int protoclidx,int convType)
        {
            // Version and type are recorded before any check, so they stay set even when no table
            // is loaded below.
            this.ProtocolVer = protoclidx;
            this.FanType = convType; //设置风机种类

            ParaList paraList = null;
            
            // Only device types whose parsed name contains the doubly-fed wind, full-power wind or
            // solar label get a point table; any other type returns here and keeps its current
            // points.
            string strFanType = HopeTools.ParseFanType(convType);
            if(strFanType.Contains("风能双馈") || strFanType.Contains("风能全功率") || strFanType.Contains("太阳能"))
            { 
            }
            else
            {
                return;
            }

            // The cache key pairs the packed protocol version with the device type, so the same
            // version under a different device type loads a separate table.
            stFanType keyValue = new stFanType() { ProtocolVer = protoclidx, FanType = convType };
            

            // The folder is located and the table built only on a cache miss; later fans with the
            // same key reuse the cached ParaList.
            if (!ParaListDic.TryGetValue(keyValue, out paraList))
            {
               
                try
                {
                    string filespliter="";

                    // Picks the configuration subfolder from the same category label: doubly-fed
                    // wind, full-power wind or photovoltaic inverter.
                    if(HopeTools.ParseFanType(convType).Contains("双馈"))
                    {
                        filespliter = "hopeInsight\\Cfg\\WindPower\\DFIG\\Protocol";
                    }
                    else if (HopeTools.ParseFanType(convType).Contains("全功率"))
                    {
                        filespliter = "hopeInsight\\Cfg\\WindPower\\FP\\Protocol";
                    }
                    else if (HopeTools.ParseFanType(convType).Contains("太阳能"))
                    {
                        filespliter = "hopeInsight\\Cfg\\Solar\\PVInverter\\Protocol";
                    }
                    else
                    {
                        return;
                    }

                    // Unpacks the version into three fields: bits 20 and up (12 bits), bits 10 to
                    // 19, and bits 0 to 9, each printed with at least three digits. For example,
                    // (1 << 20) | (2 << 10) | 3 = 1050627 gives the folder 001.002.003 under the
                    // startup directory.
                    string path = String.Format("{0}\\{1}\\{2:000}.{3:000}.{4:000}\\", Application.StartupPath, filespliter, (protoclidx >> 20) & 0xFFF, (protoclidx >> 10) & 0x3FF, protoclidx & 0x3FF);
                    
                    // A missing folder is logged and nothing is cached, so a later call with the
                    // same key checks the disk again; the fan keeps its current points.
                    if (!Directory.Exists(path)) 
                      {
                          Log.SingletonLogger.Instance.Fatal(String.Format("未知协议: {0}", path));
                          return;
                      }

                      // ParaList builds the table for this key, and it is cached only if
                      // construction does not throw; any exception is logged and leaves the points
                      // unchanged.
                      paraList = new ParaList(keyValue);
                      ParaListDic.Add(keyValue, paraList);
                     
                    
                }
                catch (Exception e)
                {
                    Log.SingletonLogger.Instance.Fatal(e.Message);
                    return;
                }
            }

            if (paraList != null)
            {
                // Each template point is cloned and given this fan as owner, so values written to
                // it belong to this fan only. Assigning the new collection at once fires the
                // Points notification and those of its derived views.
                List<ParaPointBase> pointTmp = new List<ParaPointBase>();

                if (paraList.Points != null)
                {
                    foreach (ParaPointBase item in paraList.Points)
                    {
                        
                        ParaPointBase paraPointTmp = item.DeepClone();
             
                        paraPointTmp.Fan = this;

                         pointTmp.Add(paraPointTmp);
                    }
                    Points = new ObservableCollection<ParaPointBase>(pointTmp);

                    // Set only when a real table has replaced the placeholders, which lets
                    // InvaluePoints touch these points; if the table's Points is null, both flags
                    // stay as they were.
                    pointsLoaded = true;
                    Inialized = true;
                }
            }
        }

        /// <summary>
        /// 根据adaptor协议版本解析显示点表
        /// </summary>
        public void SetAdapterPoints(uint adapterprotoclidx, int convType)
        {
            // Stored before any check, so the version is kept and notified even when no table is
            // loaded.
            AdapterProtocolVer = adapterprotoclidx;

            ParaList paraList = null;

            string strFanType = HopeTools.ParseFanType(convType);

            if (strFanType.Contains("风能双馈") || strFanType.Contains("风能全功率") || strFanType.Contains("太阳能"))
            { 
            }
            else
            {
                return;
            }

            
            // Cast to int to fit the shared key type; because adapter tables live in
            // AdapterListDic, they cannot meet engineering keys with the same numbers.
            stFanType keyValue = new stFanType() { ProtocolVer = (int)adapterprotoclidx, FanType = convType };
            

            if (!AdapterListDic.TryGetValue(keyValue, out paraList))
            {
               
                try
                {
                    string filespliter = "";
                    // The folder follows the current server type from TcpProvider, not convType:
                    // solar servers use the Solar folder, and every other server type uses
                    // WindPower.
                    switch (TcpProvider.Instance.PresentServerType)
                    {
                        case ServerType.SingleDFIG:
                        case ServerType.SingleFullPower:
                            filespliter = "AdapterCfg\\WindPower";
                            break;
                        case ServerType.SingleSolar:
                            filespliter = "AdapterCfg\\Solar";
                            break;
                        default:
                            filespliter = "AdapterCfg\\WindPower";
                            break;
                    }
                    // Same bit layout as in SetPoints: 1050627 again resolves to 001.002.003, here
                    // under the adapter configuration folder.
                    string path = String.Format("{0}\\{1}\\{2:000}.{3:000}.{4:000}\\", Application.StartupPath, filespliter, (adapterprotoclidx >> 20) & 0xFFF, (adapterprotoclidx >> 10) & 0x3FF, adapterprotoclidx & 0x3FF);
                    
                    // Besides logging, a missing folder clears AdapterListExit; as in SetPoints,
                    // nothing is cached, so a later call tries again.
                    if (!Directory.Exists(path)) 
                      {
                          this.AdapterListExit = false;
                          Log.SingletonLogger.Instance.Fatal(String.Format("未知协议: {0}", path));
                          return;
                      }

                      // Built with the AdapterdList flag; the loop below reads this table's
                      // AdapterPoints rather than its Points.
                      paraList = new ParaList(keyValue, (uint)AdapterListFlag.AdapterdList);
                      AdapterListDic.Add(keyValue, paraList);
                     
                    
                }
                catch (Exception e)
                {
                    Log.SingletonLogger.Instance.Fatal(e.Message);
                    return;
                }
            }

            if (paraList != null)
            {
                List<ParaPointBase> pointTmp = new List<ParaPointBase>();

                if (paraList.AdapterPoints != null)
                {
                    // Clones and owns the adapter points the same way SetPoints handles the
                    // engineering points; Inialized is set by whichever table loads first.
                    foreach (ParaPointBase item in paraList.AdapterPoints)
                    {
                        
                        ParaPointBase paraPointTmp = item.DeepClone();
             
                        paraPointTmp.Fan = this;

                         pointTmp.Add(paraPointTmp);
                    }
                    AdapterPoints = new ObservableCollection<ParaPointBase>(pointTmp);

                    adapterPointsLoaded = true;
                    Inialized = true;

                }
            }
        }

        /// <summary>
        /// 适配器参数点表
        /// </summary>
        public ObservableCollection<ParaPointBase> AdapterPoints
        {
            // Also notifies NumericPoints, MainPoints and DetailPoints, since those getters build
            // new collections from the point tables on each read.
            set
            {
                adapterpoints = value;
                NotifyPropertyChanged(() => this.AdapterPoints);
                NotifyPropertyChanged(() => this.NumericPoints);
                NotifyPropertyChanged(() => this.MainPoints);
                NotifyPropertyChanged(() => this.DetailPoints);

            }
            get
            {
                return adapterpoints;
            }
        }

        /// <summary>
        /// 工程参数点表
        /// </summary>
        public ObservableCollection<ParaPointBase> Points
        {
            // Only replacing the whole collection refreshes the derived views; changing items
            // inside it raises the collection's own events but none of these property
            // notifications.
            set
            {
                points = value;
                NotifyPropertyChanged(() => this.Points);
                NotifyPropertyChanged(() => this.NumericPoints);
                NotifyPropertyChanged(() => this.MainPoints);
                NotifyPropertyChanged(() => this.DetailPoints);
            }
            get
            {
                return points;
            }
        }

        /// <summary>
        /// 获得点表数值特征点
        /// </summary>
        public ObservableCollection<ParaPointBase> NumericPoints
        {
            get
            {
                try
                {
                    if(Points == null)
                    {
                        return null;
                    }
                    // Takes the first Faultidx points, the numeric section before the alarm bits.
                    // A Faultidx larger than the table returns all points, and any exception gives
                    // null. A new collection is built on every read.
                    return new ObservableCollection<ParaPointBase>(Points.Take(TcpProvider.Instance.Faultidx));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 从config获取需要详细查看的点表
        /// </summary>
        static List<int> detailpointlist;
        /// <summary>
        /// Writes the static list shared by all fans but notifies only this instance; assigning
        /// null makes the next DetailPoints read parse the app setting again.
        /// </summary>
        public List<int> Detailpointlist
        {
            set
            {
                detailpointlist = value;
                NotifyPropertyChanged(() => this.DetailPoints);

            }
        }

        /// <summary>
        /// 获得点表详细特征点
        /// </summary>
        public ObservableCollection<ParaPointBase> DetailPoints
        {
            get
            {
                try
                {
                    // When Points alone is null, the read of Points.Count below throws and the
                    // catch also returns null.
                    if (Points == null && AdapterPoints==null)
                    {
                        return null;
                    }

                    List<ParaPointBase> details = new List<ParaPointBase>();
                    //第一次获取Config中关于点表显示列表
                    if (detailpointlist == null)
                    {
                        detailpointlist = new List<int>();
                        string config = "";
                        // Parsed once per process into the static list; the setting name depends
                        // on the server type, with the doubly-fed setting as the default.
                        switch (TcpProvider.Instance.PresentServerType)
                        {
                            case ServerType.SingleDFIG:
                                config = ConfigMgr.GetAppSetting("DeatilPoints");
                                break;
                            case ServerType.SingleFullPower:
                                config = ConfigMgr.GetAppSetting("FPDeatilPoints");
                                break;
                            case ServerType.SingleSolar:
                                config = ConfigMgr.GetAppSetting("SolarDeatilPoints");
                                break;
                            default:
                                config = ConfigMgr.GetAppSetting("DeatilPoints");
                                break;
                        }
                        // Entries that are not integers are skipped, so "0,3,x,12" yields [0, 3,
                        // 12]; an empty setting yields an empty list and therefore an empty
                        // DetailPoints.
                        string[] pointlist = config.Split(new char[] { ',' });
                        int idx = 0;
                        foreach (string s in pointlist)
                        {
                            if (int.TryParse(s, out idx))
                            {
                                detailpointlist.Add(idx);
                            }
                        }

                    }
                    
                    int index = 0;
                    int pointcount = Points.Count;
                    // Each index is a position in the point tables. For wind power every index
                    // goes into Points; otherwise an index at or past the numeric count moves into
                    // AdapterPoints, so with 40 numeric points, index 45 picks AdapterPoints[5].
                    foreach (int i in detailpointlist)
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            details.Add(Points[i]);
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            if (i < this.NumericPoints.Count)
                            {
                                details.Add(Points[i]);
                            }
                            else
                            {
                                index = i - this.NumericPoints.Count;
                                details.Add(AdapterPoints[index]);
                            }
                        }
                    }

                    return new ObservableCollection<ParaPointBase>(details);
                }
                catch (Exception)
                {
                    // Any failure, such as an index beyond either table, makes the whole result
                    // null instead of a partial list.
                    return null;
                }
            }
        }


        /// <summary>
        /// Static like detailpointlist: parsed from app settings on the first MainPoints read, then
        /// shared by every fan.
        /// </summary>
        static List<int> mainpointslist;
        /// <summary>
        /// Setting it raises no notification; a fan's view shows the new selection only after
        /// UpdateMainPoints raises the MainPoints notification.
        /// </summary>
        public static List<int> Mainpointslist
        {
            set
            {
                mainpointslist = value;
            }
        }

        /// <summary>
        /// 手动查询
        /// </summary>
        public void UpdateMainPoints()
        {
            // Raises only the notification; the getter then recomputes the list from the current
            // points when it is read.
            NotifyPropertyChanged(() => this.MainPoints);
            
        }

        /// <summary>
        /// 获得点表关注特征点
        /// </summary>
        public ObservableCollection<ParaPointBase> MainPoints
        {
            get
            {
                try
                {
                    if (Points == null && AdapterPoints == null)
                    {
                        return null;
                    }

                    List<ParaPointBase> fistData = new List<ParaPointBase>();
                    // 获得第一次的预留点表
                    if (mainpointslist == null)
                    {
                        mainpointslist = new List<int>();
                        string config = "";
                        // Same one-time parse as DetailPoints, using the MainPoints setting names
                        // for each server type; entries that are not integers are skipped the same
                        // way.
                        switch (TcpProvider.Instance.PresentServerType)
                        {
                            case ServerType.SingleDFIG:
                                config = ConfigMgr.GetAppSetting("MainPoints");
                                break;
                            case ServerType.SingleFullPower:
                                config = ConfigMgr.GetAppSetting("FPMainPoints");
                                break;
                            case ServerType.SingleSolar:
                                config = ConfigMgr.GetAppSetting("SolarMainPoints");
                                break;
                            default:
                                config = ConfigMgr.GetAppSetting("MainPoints");
                                break;
                        }
                        string[] pointlist = config.Split(new char[] { ',' });
                        int idx = 0;
                        foreach (string s in pointlist)
                        {
                            if (int.TryParse(s, out idx))
                            {
                                mainpointslist.Add(idx);
                            }
                        }

                    }

                    // 再封装特征点
                    
                    int index=0;

                    // Same index mapping as DetailPoints: for non-wind servers, indexes at or past
                    // the numeric count go to AdapterPoints, and an index out of range makes the
                    // whole getter return null.
                    foreach (int i in mainpointslist)
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            fistData.Add(Points[i]);
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            if (i < this.NumericPoints.Count)
                            {
                                fistData.Add(Points[i]);
                            }
                            else
                            {
                                index = i - this.NumericPoints.Count;
                                fistData.Add(AdapterPoints[index]);
                            }
                        }
                    }

                    return new ObservableCollection<ParaPointBase>(fistData);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 故障
        /// </summary>
        public bool IsAlarm
        {
            get
            {
                bool bIsAlarm = false;
                 // True as soon as any point in the alarm section has a non-zero UIntValue; an
                 // empty or null section gives false.
                 if (AlarmPoints == null)
                {
                    return false;
                }
                foreach (ParaPointBase alarm in AlarmPoints)
                {
                    if (alarm.UIntValue != 0)
                    {
                        bIsAlarm = true;
                        break;
                    }
                }
                return bIsAlarm;
            }
        }

        /// <summary>
        /// 警告
        /// </summary>
        public bool IsWarning
        {
            get
            {
                bool bIsAlarm = false;
                if (AlarmPoints == null)
                {
                    return false;
                }
                // Same test over the warning section: any non-zero warning point makes this true.
                foreach (ParaPointBase alarm in WarningPoints)
                {
                    if (alarm.UIntValue != 0)
                    {
                        bIsAlarm = true;
                        break;
                    }
                }
                return bIsAlarm;
            }
        }

        /// <summary>
        /// 从config获取故障起始位
        /// </summary>
        public ObservableCollection<ParaPointBase> AlarmPoints
        {
            get
            {
                try
                {
                    if (Points == null)
                    {
                        return null;
                    }
                    // The alarm section lies between Faultidx and Warnidx: Faultidx 100 and
                    // Warnidx 150 give points 100 to 149, 50 in all. A Warnidx not above Faultidx
                    // gives an empty section.
                    return new ObservableCollection<ParaPointBase>(Points.Skip(TcpProvider.Instance.Faultidx)
                                                                                                       .Take(TcpProvider.Instance.Warnidx-TcpProvider.Instance.Faultidx));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 从config获取警告起始位
        /// </summary>
        public ObservableCollection<ParaPointBase> WarningPoints
        {
            get
            {
                try
                {
                    
                     if (Points == null)
                    {
                        return null;
                    } 
                    // Everything from Warnidx to the end of Points, so Points splits into numeric,
                    // alarm and warning sections with no gaps; a Warnidx past the end gives an
                    // empty collection.
                    return new ObservableCollection<ParaPointBase>(Points.Skip(TcpProvider.Instance.Warnidx));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public void Start()
        {
        }

        /// <summary>
        /// Saves only identity and position: Pointid, Desc, Type, Name, X and Y. Status, protocol
        /// versions and point tables are not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Pointid", this.pointid);
            info.AddValue("Desc", this.desc);
            info.AddValue("Type", this.type);
            info.AddValue("Name", this.name);
            info.AddValue("X", this.x);
            info.AddValue("Y", this.y);
        }

        /// <summary>
        /// Reads the six saved values straight into fields, so no change notifications fire. Field
        /// initializers still run, giving Nodata status. The parameterless constructor is not
        /// called, so Points and AdapterPoints stay null until a table is loaded.
        /// </summary>
        public FanModel(SerializationInfo info, StreamingContext ctxt)
        {
            this.pointid = (int)info.GetValue("Pointid", typeof(int));
            this.desc = (string)info.GetValue("Desc", typeof(string));
            this.type = (string)info.GetValue("Type", typeof(string));
            this.name = (string)info.GetValue("Name", typeof(string));
            this.x = (int)info.GetValue("X", typeof(Int32));
            this.y = (int)info.GetValue("Y", typeof(Int32));
            this.Start();
        }
    }
}
