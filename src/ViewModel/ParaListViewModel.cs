/*
 * Serves the parameter list page. The point names are loaded once from TcpProvider at
 * construction. The page also holds the available display lists, the selected list, a status
 * filter, and the filtered fan collection the grid binds to. The Fans getter rebuilds that
 * collection from TcpProvider.Instance.Fans on every read. Raising a change for Fans, when the
 * filter changes or a fan's Status changes, therefore makes the grid read it again and show the
 * refiltered set. OnOpenFan starts an external program for a fan that is communicating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 参数列表视图模型：可选的点位列表、状态过滤和表格中的风机
    /// </summary>
    public class ParaListViewModel : HWViewModelBase
    {
        /// <summary>
        /// 全部点位名称(工程参数和适配器参数)，配置中的列表序号即此处的序号
        /// </summary>
        public List<string> pointNames;

        private ObservableCollection<DisplayList> selectedpointNames;
        private DisplayList selectedpointName;
        private DisplayMode selectedDisplayMode = DisplayMode.All;
        private ObservableCollection<FanModel> fans = new ObservableCollection<FanModel>();
        private FanModel selectedFan;

        public ParaListViewModel(IFanProvider provider)
            : base(provider)
        {
            this.pointNames = TcpProvider.Instance.GetPoints();
        }

        /// <summary>
        /// 可选的点位列表：默认列表和两个自定义列表
        /// </summary>
        public ObservableCollection<DisplayList> SelectedpointNames
        {
            get { return this.selectedpointNames; }
            set
            {
                this.selectedpointNames = value;
                this.NotifyPropertyChanged(() => this.SelectedpointNames);
            }
        }

        /// <summary>
        /// 当前显示的点位列表
        /// </summary>
        public DisplayList SelectedpointName
        {
            get { return this.selectedpointName; }
            set
            {
                this.selectedpointName = value;
                this.NotifyPropertyChanged(() => this.SelectedpointName);
            }
        }

        /// <summary>
        /// 状态过滤
        /// </summary>
        public DisplayMode SelectedDisplayMode
        {
            get { return this.selectedDisplayMode; }
            set
            {
                this.selectedDisplayMode = value;
                this.NotifyPropertyChanged(() => this.SelectedDisplayMode);
                // Notifying Fans makes the grid read the getter again, which refills the
                // collection using the new filter.
                this.NotifyPropertyChanged(() => this.Fans);
            }
        }

        /// <summary>
        /// 按状态过滤后的风机。始终是同一个集合，重新填充时表格的列不会重建；风机状态变化时重新过滤
        /// </summary>
        public ObservableCollection<FanModel> Fans
        {
            get
            {
                // The same instance is cleared and refilled so the grid keeps its columns. Each
                // read therefore costs a full pass over all fans.
                this.fans.Clear();
                foreach (FanModel fan in TcpProvider.Instance.Fans)
                {
                    // Removing before adding keeps exactly one handler per fan, however many times
                    // the getter runs. Fans that are filtered out stay subscribed, so a later
                    // status change can bring them back into the list.
                    fan.PropertyChanged -= this.Fan_PropertyChanged;
                    fan.PropertyChanged += this.Fan_PropertyChanged;
                    if (fan.IsVisible(this.selectedDisplayMode))
                    {
                        this.fans.Add(fan);
                    }
                }

                return this.fans;
            }
        }

        private void Fan_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Status changes trigger refiltering; changes to other fan properties leave the
            // list as it is.
            if (e.PropertyName == "Status")
            {
                this.NotifyPropertyChanged(() => this.Fans);
            }
        }

        /// <summary>
        /// 表格中选中的风机
        /// </summary>
        public FanModel SelectedFan
        {
            get { return this.selectedFan; }
            set
            {
                this.selectedFan = value;
                this.NotifyPropertyChanged(() => this.SelectedFan);
            }
        }

        /// <summary>
        /// 打开风机：对通讯正常的风机启动hopeInsight
        /// </summary>
        public void OnOpenFan(object obj)
        {
            // The command parameter is used if it is a FanModel, otherwise the selected fan.
            // Nothing happens when there is no fan or the fan is not communicating.
            FanModel fan = obj as FanModel ?? this.SelectedFan;
            if (fan == null || !fan.IsComOK)
            {
                return;
            }

            var startinfo = new System.Diagnostics.ProcessStartInfo(string.Format("{0}\\hopeInsight\\hopeInsight.exe", System.Windows.Forms.Application.StartupPath));
            // Six comma-separated values are passed in this order: fan type, protocol version,
            // wind field ID, fan ID, fan name and user role.
            startinfo.Arguments = string.Format("{0},{1},{2},{3},{4},{5}", fan.FanType, fan.ProtocolVer, TcpProvider.Instance.WindFieldID, fan.Fanid, fan.Name, CldTcpProvider.Instance.UserRole);
            try
            {
                System.Diagnostics.Process.Start(startinfo);
            }
            catch (Exception ex)
            {
                // A failure to start the program, such as a missing executable, is only logged;
                // the user sees nothing.
                Log.SingletonLogger.Instance.Fatal(ex.Message);
            }
        }
    }
}
