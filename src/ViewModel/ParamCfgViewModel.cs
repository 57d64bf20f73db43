/*
 * Builds one row per point name taken from the TcpProvider singleton and, on save, turns each of
 * the five row flags into a comma-separated list of row positions written through ConfigMgr. The
 * row position is the point index that gets stored, so rows must stay in the order they were
 * created in for saved lists to stay meaningful. The server type is read when saving, not when the
 * rows are built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 参数配置：每个点是否为快捷参数、详细参数，是否在默认列表和两个自定义列表中
    /// </summary>
    internal class ParamCfgViewModel : HWViewModelBase
    {
        /// <summary>
        /// 每个点一行，顺序与TcpProvider.PointNameList相同，行号即配置中的点序号
        /// </summary>
        public ParamCfgViewModel(IFanProvider provider)
            : base(provider)
        {
            // The provider argument only goes to the base class; the point names come from
            // TcpProvider.Instance, not from it.
            ParamCfgOption = new ObservableCollection<ParamCfgModel>(TcpProvider.Instance.PointNameList.Select(name => new ParamCfgModel { ParamName = name }));
        }

        private ObservableCollection<ParamCfgModel> paramCfgOption;
        public ObservableCollection<ParamCfgModel> ParamCfgOption
        {
            get { return paramCfgOption; }
            // Only replacing the whole collection goes through this setter; changing a flag inside
            // a row does not.
            set
            {
                paramCfgOption = value;
                this.NotifyPropertyChanged(() => this.ParamCfgOption);
            }
        }

        /// <summary>
        /// 完成：按当前服务器类型把各列表(逗号分隔的点序号)和三个列表名写入配置，
        /// 全功率的键名前加FP，光伏的加Solar
        /// </summary>
        public void SaveCfg(string defaultHeaderName, string defineHeaderName1, string defineHeaderName2)
        {
            // Any server type other than SingleFullPower or SingleSolar gives an empty prefix; for
            // SingleSolar the keys become SolarMainPoints, SolarDeatilPoints and so on.
            string prefix = TcpProvider.Instance.PresentServerType == ServerType.SingleFullPower ? "FP" :
                            TcpProvider.Instance.PresentServerType == ServerType.SingleSolar ? "Solar" : "";
            ConfigMgr.SetAppSetting(prefix + "MainPoints", Indexes(m => m.InQuickParam));
            ConfigMgr.SetAppSetting(prefix + "DeatilPoints", Indexes(m => m.InBaseParam));
            ConfigMgr.SetAppSetting(prefix + "DefaultParamList", Indexes(m => m.InCommonList));
            ConfigMgr.SetAppSetting(prefix + "DefineParamList1", Indexes(m => m.InDefineList1));
            ConfigMgr.SetAppSetting(prefix + "DefineParamList2", Indexes(m => m.InDefineList2));
            // The three header names are stored without the prefix, so every server type shares
            // them.
            ConfigMgr.SetAppSetting("DefaultHeaderName", defaultHeaderName);
            ConfigMgr.SetAppSetting("DefineHeaderName1", defineHeaderName1);
            ConfigMgr.SetAppSetting("DefineHeaderName2", defineHeaderName2);
        }

        /// <summary>
        /// 选中行的行号，如"0,3,7"
        /// </summary>
        private string Indexes(System.Func<ParamCfgModel, bool> selected)
        {
            // Rows are scanned in order, so the list is ascending; for five rows flagged
            // false,true,false,true,true the result is "1,3,4", and with no flagged row
            // string.Join returns an empty string, which is what gets stored.
            List<int> idx = new List<int>();
            for (int i = 0; i < ParamCfgOption.Count; i++)
            {
                if (selected(ParamCfgOption[i]))
                {
                    idx.Add(i);
                }
            }
            return string.Join(",", idx);
        }
    }
}
