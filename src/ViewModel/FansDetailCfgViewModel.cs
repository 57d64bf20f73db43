/*
 * Keeps two copies of the device configuration. The baseline (savedCfg, savedWFName) comes from
 * the server through LoadProverFantype, or from the edited copy through SaveCfg. The editable copy
 * (FansDetailData, WFName) is what the grid binds to. LoadCfg rebuilds the editable copy from
 * fresh copies of the baseline rows, so edits never touch baseline objects. The check methods
 * return coded ints, where 1000+i flags an IP problem in row i and -2 means no problem.
 * SendChangedToServer sends the full configuration, while SendWFName sends only the station name
 * together with the baseline rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 设备配置：场站名称和各设备的启用、名称、IP。服务器上的配置是比较修改的基准，
    /// 设置成功后新的配置成为基准。
    /// </summary>
    public class FansDetailCfgViewModel : HWViewModelBase
    {
        /// <summary>
        /// A shared instance, created during type initialisation with TcpProvider.Instance as its
        /// provider.
        /// </summary>
        public static FansDetailCfgViewModel Instance = new FansDetailCfgViewModel(TcpProvider.Instance);

        #region 字段
        //基准配置(服务器上的)
        private List<FansDetailCfgModel> savedCfg = new List<FansDetailCfgModel>();
        /// <summary>
        /// Both the baseline name and the edited name start empty, so IsWfNameChanged reports false
        /// until one of them is set.
        /// </summary>
        private string savedWFName = string.Empty;

        /// <summary>
        /// The collection is replaced as a whole by LoadCfg rather than edited in place, and the
        /// setter notifies the grid of the new collection.
        /// </summary>
        private ObservableCollection<FansDetailCfgModel> fansDetailData = new ObservableCollection<FansDetailCfgModel>();
        private string wfName = string.Empty;
        private bool isBusy = false;
        #endregion

        #region 构造函数
        public FansDetailCfgViewModel(IFanProvider provider) : base(provider)
        {
        }
        #endregion

        #region 属性
        /// <summary>
        /// 界面上编辑的设备配置
        /// </summary>
        public ObservableCollection<FansDetailCfgModel> FansDetailData
        {
            get { return fansDetailData; }
            set
            {
                fansDetailData = value;
                NotifyPropertyChanged(() => FansDetailData);
            }
        }

        /// <summary>
        /// 界面上编辑的场站名称
        /// </summary>
        public string WFName
        {
            get { return wfName; }
            set
            {
                wfName = value;
                NotifyPropertyChanged(() => WFName);
            }
        }

        /// <summary>
        /// 与主窗口的忙状态同步
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // The main window's busy flag is set before the local one, so the main window's
                // busy state follows this view.
                MainWindowViewModel.Instance.IsBusy = value;
                isBusy = value;
                NotifyPropertyChanged(() => IsBusy);
            }
        }
        #endregion

        #region 读取与显示
        /// <summary>
        /// 显示基准配置，放弃未设置的修改
        /// </summary>
        public void LoadCfg()
        {
            // Copy makes new row objects. Without it, grid edits would also change savedCfg, and
            // IsCfgChanged would compare each row with itself and report 0.
            FansDetailData = new ObservableCollection<FansDetailCfgModel>(Copy(savedCfg));
            WFName = savedWFName;
        }

        /// <summary>
        /// 从服务器读取设备配置和场站名称作为基准；没有未设置的修改时刷新显示。未连接时不变。
        /// </summary>
        public void LoadProverFantype()
        {
            string plantname;
            List<AdapterCfg> cfgs = TcpProvider.Instance.GetAdapterCfg(0, out plantname);
            if (cfgs == null)
            {
                return;
            }
            // This is computed against the old baseline before that baseline is replaced.
            // Otherwise a change on the server would look like a user edit and the refresh would
            // be skipped, and real user edits would be overwritten.
            bool edited = IsCfgChanged() != 0;
            // Number is the text of ConvID, any nonzero Enable counts as enabled, and the IP is
            // stored as dotted text.
            savedCfg = cfgs.Select(c => new FansDetailCfgModel { Number = c.ConvID.ToString(), IsEnable = c.Enable != 0, Name = c.ConvName, IpAddr = c.IpAddr.ToString() }).ToList();
            savedWFName = plantname;
            if (!edited)
            {
                LoadCfg();
            }
        }

        /// <summary>
        /// 设置成功后把新配置用到程序的设备上
        /// </summary>
        public void ShowFans()
        {
            // ToAdapterCfgs parses Number as a short and the IP with IPAddress.Parse, so it throws
            // on rows that HasILegalCfg would reject. The checks must therefore pass first.
            TcpProvider.Instance.UpdateFansCfg(ToAdapterCfgs(FansDetailData));
            ShowWFName();
        }

        /// <summary>
        /// 设置成功后界面上的配置成为基准，并保存到本地
        /// </summary>
        public void SaveCfg()
        {
            // Copying again keeps later grid edits from changing the new baseline.
            savedCfg = Copy(FansDetailData);
            SaveWFName();
        }

        public void ShowWFName()
        {
            TcpProvider.Instance.PlantName = WFName;
        }

        public void SaveWFName()
        {
            savedWFName = WFName;
            SaveLocalCfg();
        }

        /// <summary>
        /// 把基准配置、场站名称和配置版本写入本地的AdapterConfig.xml，下次启动时从中读取
        /// </summary>
        private void SaveLocalCfg()
        {
            try
            {
                // The file is expected next to the executable. If it is missing or cannot be
                // parsed, Load throws, the catch below logs it, and nothing is saved.
                string path = System.Windows.Forms.Application.StartupPath + "\\AdapterConfig.xml";
                XDocument xdoc = XDocument.Load(path);
                // Only the first params element is updated; if there is none, ElementAt throws and
                // the save is logged and abandoned.
                XElement root = xdoc.Descendants("params").ElementAt(0);
                root.SetAttributeValue("Version", TcpProvider.Instance.LoaclAdapterCfgVersion);
                root.SetAttributeValue("WFname", savedWFName);
                foreach (FansDetailCfgModel cfg in savedCfg)
                {
                    // Rows are matched to param elements by invid against Number. Existing param
                    // elements for devices that are not in savedCfg are left unchanged.
                    XElement param = root.Elements("param").FirstOrDefault(p => p.Attribute("invid").Value == cfg.Number);
                    if (param == null)
                    {
                        // 本地没有的设备：型号和协议未知，读取时按-1
                        param = new XElement("param", new XAttribute("invid", cfg.Number), new XAttribute("DeviceModel", -1), new XAttribute("MntrProtocal", -1));
                        root.Add(param);
                    }
                    param.SetAttributeValue("name", cfg.Name);
                    param.SetAttributeValue("Enabled", cfg.IsEnable ? 1 : 0);
                    // The IP is trimmed before it is written, matching the trimming done by
                    // ToAdapterCfgs.
                    param.SetAttributeValue("ip", cfg.IpAddr.Trim());
                }
                xdoc.Save(path);
            }
            catch (Exception ex)
            {
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Fatal(ex.Message);
                Zaltetec.Monitoring.Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// 生产控制的设备柱状图按设备数重建
        /// </summary>
        public void InitProductControlFans()
        {
            ProductControlViewModel.Instance.InitFansDetail(FansDetailData.Count);
        }
        #endregion

        #region 检查
        public bool AllFanDisable()
        {
            // All returns true for an empty collection, so with no rows this reports that every
            // device is disabled.
            return FansDetailData.All(f => !f.IsEnable);
        }

        /// <summary>
        /// -1：场站名称为空；-2：没有空项；其他：第一个名称或IP为空的行
        /// </summary>
        public int HasEmptyCfg()
        {
            // The station name is checked before the rows. Rows are checked top-down, so an empty
            // IP in row 0 is reported as 0 even if row 2 has an empty name.
            if (string.IsNullOrWhiteSpace(WFName))
            {
                return -1;
            }
            for (int i = 0; i < FansDetailData.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(FansDetailData[i].Name) || string.IsNullOrWhiteSpace(FansDetailData[i].IpAddr))
                {
                    return i;
                }
            }
            return -2;
        }

        /// <summary>
        /// 0：没有修改；1：只修改了场站名称；2：修改了设备配置
        /// </summary>
        public int IsCfgChanged()
        {
            // A different number of rows counts as a device change even when the overlapping rows
            // are equal.
            if (FansDetailData.Count != savedCfg.Count)
            {
                return 2;
            }
            for (int i = 0; i < FansDetailData.Count; i++)
            {
                if (IsSelectCfgChanged(i))
                {
                    return 2;
                }
            }
            // The name is compared only when every row matches, so changing both the name and a
            // row returns 2.
            return IsWfNameChanged() ? 1 : 0;
        }

        /// <summary>
        /// 1000+行：该行IP不合法；-1：场站名称超过64字节；-2：合法；其他：名称超过32字节的行
        /// </summary>
        public int HasILegalCfg()
        {
            IPAddress ip;
            for (int i = 0; i < FansDetailData.Count; i++)
            {
                // IPAddress.TryParse also accepts shortened forms such as "192.168.1", so the
                // split requires exactly four dotted parts. For example, "192.168.1" in row 3
                // gives 1003. IP errors in any row are reported before any name or station name
                // error.
                if (!IPAddress.TryParse(FansDetailData[i].IpAddr, out ip) || FansDetailData[i].IpAddr.Split('.').Length != 4)
                {
                    return 1000 + i;
                }
            }
            for (int i = 0; i < FansDetailData.Count; i++)
            {
                // Encoding.Default is the system ANSI code page, so the limit counts bytes, not
                // characters. On a double-byte code page, 17 Chinese characters take 34 bytes and
                // fail the check.
                if (Encoding.Default.GetBytes(FansDetailData[i].Name).Length > 32)
                {
                    return i;
                }
            }
            if (Encoding.Default.GetBytes(WFName).Length > 64)
            {
                return -1;
            }
            return -2;
        }

        public bool IsWfNameChanged()
        {
            return WFName != savedWFName;
        }

        /// <summary>
        /// 1000+行：该行IP与前面的行重复；-2：没有重复；其他：名称与前面的行重复的行
        /// </summary>
        public int HasRepeatCfg()
        {
            for (int i = 1; i < FansDetailData.Count; i++)
            {
                // IPs are trimmed before comparison, but names are compared exactly. Each row is
                // compared only with the rows before it, so the later duplicate is reported. For
                // example, if rows 0 and 3 share an IP, the result is 1003.
                if (FansDetailData.Take(i).Any(f => f.IpAddr.Trim() == FansDetailData[i].IpAddr.Trim()))
                {
                    return 1000 + i;
                }
            }
            for (int i = 1; i < FansDetailData.Count; i++)
            {
                if (FansDetailData.Take(i).Any(f => f.Name == FansDetailData[i].Name))
                {
                    return i;
                }
            }
            return -2;
        }

        /// <summary>
        /// 第index行与基准不同
        /// </summary>
        public bool IsSelectCfgChanged(int index)
        {
            FansDetailCfgModel now = FansDetailData[index];
            // A row beyond the end of the baseline always counts as changed.
            FansDetailCfgModel old = index < savedCfg.Count ? savedCfg[index] : null;
            return old == null || now.Number != old.Number || now.IsEnable != old.IsEnable || now.Name != old.Name || now.IpAddr != old.IpAddr;
        }
        #endregion

        #region 发送
        /// <summary>
        /// 把界面上的设备配置和场站名称设置到服务器，成功时记下新的配置版本
        /// </summary>
        public bool SendChangedToServer()
        {
            List<AdapterCfg> cfgs = ToAdapterCfgs(FansDetailData);
            int version;
            // The second argument is the largest ConvID. Max throws when the list is empty, so at
            // least one row is required. The version returned by the server is stored only on
            // success, so the next send uses the new version.
            bool ret = TcpProvider.Instance.SaveAdapterCfg(TcpProvider.Instance.LoaclAdapterCfgVersion, cfgs.Max(c => c.ConvID), WFName, cfgs, out version);
            if (ret)
            {
                TcpProvider.Instance.LoaclAdapterCfgVersion = (uint)version;
            }
            return ret;
        }

        /// <summary>
        /// 只修改场站名称：以基准的设备配置发送，返回消息标识
        /// </summary>
        public int SendWFName()
        {
            List<AdapterCfg> cfgs = ToAdapterCfgs(savedCfg);
            // The baseline rows are sent instead of the grid rows, so device edits that have not
            // been saved are not included. Max needs at least one baseline row.
            return CldTcpProvider.Instance.SendSetAdapterCfgMsg(TcpProvider.Instance.LoaclAdapterCfgVersion, cfgs.Max(c => c.ConvID), WFName, cfgs);
        }
        #endregion

        #region 辅助函数
        private static List<FansDetailCfgModel> Copy(IEnumerable<FansDetailCfgModel> cfgs)
        {
            return cfgs.Select(c => new FansDetailCfgModel { Number = c.Number, IsEnable = c.IsEnable, Name = c.Name, IpAddr = c.IpAddr }).ToList();
        }

        private static List<AdapterCfg> ToAdapterCfgs(IEnumerable<FansDetailCfgModel> cfgs)
        {
            // short.Parse and IPAddress.Parse throw on text that fails the checks above. The IP is
            // trimmed first, so surrounding spaces are accepted.
            return cfgs.Select(c => new AdapterCfg { ConvID = short.Parse(c.Number), Enable = (short)(c.IsEnable ? 1 : 0), ConvName = c.Name, IpAddr = IPAddress.Parse(c.IpAddr.Trim()) }).ToList();
        }
        #endregion
    }
}
