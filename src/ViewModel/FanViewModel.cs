/*
 * Backs the turbine overview screen. It reads the turbine list from the shared TcpProvider
 * singleton and keeps one turbine active. Between OnStart and OnStop, a one-second timer refreshes
 * that turbine's alarm and diagnosis lists from a thread-pool thread, and the alarm list is pushed
 * to the WPF dispatcher. Commands add, remove and deselect turbines, load a background image, save
 * turbine positions through the provider, and store the chosen main and detail point indices as
 * comma-separated app settings keyed by server type. Diagnosis details are requested from the
 * server asynchronously, cached in an encrypted file and shown in a modal window.
 */
namespace Zaltetec.Monitoring.View.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Serialization;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;
    using Zaltetec.Monitoring.Client;
    using Zaltetec.Monitoring.Utility;
    using Zaltetec.Monitoring.View.Model;
    using Zaltetec.Monitoring.View.Provider;
    using Zaltetec.Monitoring.View.Util;
    using Zaltetec.Monitoring.View.Views;
    using Zaltetec.Monitoring.View.HWChannel;

    /// <summary>
    /// 风机视图模型类
    /// </summary>
    [Serializable]
    public class FanViewModel : HWViewModelBase, ISerializable
    {
        /// <summary>
        /// Starts at DisplayMode.All. Changing it through the property may move ActiveFan to
        /// another turbine.
        /// </summary>
        private DisplayMode selectedDisplayMode = DisplayMode.All;

        /// <summary>
        /// The timer fires once a second but only runs after OnStart. The same object serves as the
        /// lock for every refresh, start, stop and clear, so those steps never interleave.
        /// </summary>
        private System.Timers.Timer timer = new Timer(1000);

        /// <summary>
        /// OnStart, OnStop and the refresh methods replace these two collections rather than
        /// editing them, and OnStop sets both to null. Code that uses them checks for null first.
        /// </summary>
        private ObservableCollection<AlarmModel> dispAlarms = new ObservableCollection<AlarmModel>();
        
        private ObservableCollection<IntllgntDgnssListModel> dispIntlDgns = new ObservableCollection<IntllgntDgnssListModel>();

        /// <summary>
        /// This index is -1 when no row is selected. UpdateList reads it before clearing DispAlarms
        /// and writes it back after refilling, so the index raised to the view is kept across each
        /// refresh.
        /// </summary>
        public int selectedIdx = -1;
                
        public FanViewModel(IFanProvider provider)
            : base(provider)
        {
            // The commands hold a reference back to this view model, so they must be created here
            // before the view binds to them.
            AddCommandModel = new AddCommand(this);
            EditCommandModel = new EditCommand(this);
            DeleteCommandModel = new DeleteCommand(this);
            AddPicCommandModel = new AddPicCommand(this);
            OverviewTable = new OverviewTableModel();
            // Picking a point in the overview table copies its index into the Pointid of every
            // turbine, so all turbines show the same point.
            OverviewTable.SelectIndexChanged += overviewTableModel_SelectIndexChanged;

            // The handler is attached here, but no ticks arrive until OnStart calls timer.Start.
            this.timer.Elapsed += Timer_Elapsed;
        }

        /// <summary>
        /// 模式（全部，并网，停机，故障）
        /// </summary>
        public DisplayMode SelectedDisplayMode
        {
            get { return this.selectedDisplayMode; }
            set
            {
                if (selectedDisplayMode != value)
                {
                    this.selectedDisplayMode = value;
                    this.NotifyPropertyChanged(() => this.SelectedDisplayMode);

                    // If the active turbine is hidden under the new mode, the first visible
                    // turbine becomes active. If none is visible, ActiveFan becomes null and both
                    // refreshes return early. Reading Fans here can itself set ActiveFan, but the
                    // FirstOrDefault result overrides that.
                    if (this.ActiveFan == null || !this.ActiveFan.IsVisible(selectedDisplayMode))
                    {
                        this.ActiveFan = this.Fans.FirstOrDefault(item => item.IsVisible(selectedDisplayMode));
                    }
                }
            }
        }

        /// <summary>
        /// 显示界面宽度
        /// </summary>
        private int width;
        /// <summary>
        /// 显示界面宽度
        /// </summary>
        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        /// <summary>
        /// 显示界面高度
        /// </summary>
        private int heighth;
        /// <summary>
        /// 显示界面高度
        /// </summary>
        public int Heighth
        {
            get { return this.heighth; }
            set { this.heighth = value; }
        }

        private byte[] imagebyte;
        public byte[] Imagebyte
        {
            get
            {
                // The image is loaded from the provider on the first read. If the provider returns
                // null, every later read asks the provider again.
                if (this.imagebyte == null)
                {
                    this.imagebyte = this.provider.GetImage();
                }

                return this.imagebyte;
            }
            set
            {
                // This is a reference comparison on arrays: a new array with identical bytes still
                // counts as a change and raises the notification.
                if (this.imagebyte != value)
                {
                    this.imagebyte = value;
                    NotifyPropertyChanged(() => Imagebyte);
                }
            }
        }

        private bool editable;
        public bool Editable
        {
            get
            {
                return this.editable;
            }
            set
            {
                if (this.editable != value)
                {
                    this.editable = value;
                    // Turning editing off clears the Isselected flag on every turbine through
                    // Deslect.
                    if (!this.editable)
                    {
                        this.Deslect();
                    }
                    NotifyPropertyChanged(() => Editable);
                }
            }
        }

        /// <summary>
        /// 新建配置指针
        /// </summary>
        public FanModel NewFanModel
        {
            get
            {
                // Pointid is the highest existing Pointid, and X and Y are 10 more than the
                // smallest existing coordinates. Example: turbines at (40,80) and (200,30) give
                // (50,40). Max and Min throw InvalidOperationException when Fans is empty.
                var id = this.Fans.Max(f => f.Pointid);
                var x = this.Fans.Min(f => f.X) + 10;
                var y = this.Fans.Min(f => f.Y) + 10;

                return new FanModel
                {
                    Pointid = id,
                    X = x,
                    Y = y
                };
            }
        }

        /// <summary>
        /// 定时更新展示报警集合
        /// </summary>
        public ObservableCollection<AlarmModel> DispAlarms
        {
            get { return this.dispAlarms; }
            set
            {
                // There is no equality check: every assignment swaps the bound instance and
                // notifies, including the null set by OnStop.
                this.dispAlarms = value;
                this.NotifyPropertyChanged(() => this.DispAlarms);
            }
        }
        
        /// <summary>
        /// 定时更新展示智能诊断集合
        /// </summary>
        public ObservableCollection<IntllgntDgnssListModel> DispIntlDgns
        {
            get { return this.dispIntlDgns; }
            set
            {
                this.dispIntlDgns = value;
                this.NotifyPropertyChanged(() => this.DispIntlDgns);
            }
        }

        private FanModel activeFan;

        public FanModel ActiveFan
        {
            get
            {
                return this.activeFan;
            }
            set
            {
                // The check is by reference. When the Fans getter assigns an equal but newly built
                // instance, the IsActive flags still move and both display lists are cleared.
                if (!object.ReferenceEquals(this.activeFan, value))
                {
                    if (this.activeFan != null)
                    {
                        this.activeFan.IsActive = false;
                    }

                    this.activeFan = value;

                    if (this.activeFan != null)
                    {
                        this.activeFan.IsActive = true;
                    }

                    // The lock waits for an in-progress timer refresh to finish before clearing,
                    // so the old turbine's entries are removed rather than interleaved with a
                    // refresh. The next tick then fills the lists for the new turbine. After
                    // OnStop both lists are null and there is nothing to clear.
                    lock (this.timer)
                    {
                        if (this.DispAlarms != null)
                        {
                            this.DispAlarms.Clear();
                            this.DispIntlDgns.Clear();
                        }
                    }

                    this.NotifyPropertyChanged(() => this.ActiveFan);
                }
            }
        }

        private ObservableCollection<PointModel> points;

        /// <summary>
        /// 点列表
        /// </summary>
        public ObservableCollection<PointModel> Points
        {
            get
            {
                if (this.points == null)
                {
                    // The list is loaded once from the provider on the first read and never
                    // refreshed afterwards.
                    this.points = provider.GetOverviewTablePoints();
                }

                return this.points;
            }
        }

        /// <summary>
        /// 总览表：选中的点位显示在各风机的进度条上
        /// </summary>
        public OverviewTableModel OverviewTable { get; private set; }

        public StatisticModel Statistic
        {
            // This reads through to the singleton each time; the view model keeps no copy.
            get { return TcpProvider.Instance.Statistic; }
        }

        #region Command

        public CommandModel AddCommandModel { get; private set; }

        public CommandModel AddPicCommandModel { get; private set; }

        public CommandModel EditCommandModel { get; private set; }

        public CommandModel DeleteCommandModel { get; private set; }
        
        #endregion

        ObservableCollection<IMovableItem> items;

        /// <summary>
        /// 拖拽对象集合
        /// </summary>
        public ObservableCollection<IMovableItem> Items
        {
            get
            {
                // This returns null only when the singleton's list is null.
                if (this.Fans == null)
                {
                    return null;
                }

                // Each read builds a new collection around the same turbine objects. Selection
                // flags set on the items reach the turbines, but items added to or removed from
                // this collection do not reach Fans.
                return new ObservableCollection<IMovableItem>(this.Fans.OfType<IMovableItem>()); 
            }
        }


        /// <summary>
        /// 当前选中的风机模型
        /// </summary>
        [NonSerialized]
        private FanModel _currentFanModel;
        /// <summary>
        /// AddCommand sets this to the turbine it added, and DeleteCommand removes whatever it
        /// holds from Fans.
        /// </summary>
        public FanModel CurrentFanModel
        {
            get
            {
                return this._currentFanModel;
            }
            set
            {
                if (this._currentFanModel != value)
                {
                    this._currentFanModel = value;
                    this.NotifyPropertyChanged(() => this.CurrentFanModel);
                }
            }
        }

        public ObservableCollection<FanModel> Fans
        {
            get
            {
                // Every read re-syncs ActiveFan with the singleton's list. If no turbine is
                // active, or the active Fanid is gone, the first turbine becomes active. Otherwise
                // the instance with the same Fanid replaces the old one, which matters when the
                // provider rebuilds the list with new objects. Single throws if two turbines share
                // that Fanid.
                var list = TcpProvider.Instance.Fans;

                if ((this.ActiveFan == null) || (TcpProvider.Instance.Fans.Count(f => f.Fanid == this.ActiveFan.Fanid) == 0))
                {
                    if (TcpProvider.Instance.Fans!=null && TcpProvider.Instance.Fans.Count > 0)
                    {
                        this.ActiveFan = TcpProvider.Instance.Fans[0];
                    }
                
                }
                else 
                {
                    var fan = TcpProvider.Instance.Fans.Single(f => f.Fanid == this.ActiveFan.Fanid);
                    this.ActiveFan = fan;
                }
                
                return list;
            }
        }

        public int SelectedIdx
        {
            get { return this.selectedIdx; }
            set
            {
                // There is no equality check, so every write notifies, including the restore done
                // by UpdateList.
                this.selectedIdx = value;
                this.NotifyPropertyChanged(() => this.SelectedIdx);
            }
        }

        #region 报警和智能诊断定时刷新

        public void OnStart(object obj)
        {
            // OnStart creates fresh collections and fills them once straight away, so the view
            // doesn't wait a second for the first tick. Only then does it start the timer.
            lock (this.timer)
            {
                this.DispAlarms = new ObservableCollection<AlarmModel>();
                this.DispIntlDgns = new ObservableCollection<IntllgntDgnssListModel>();
                this.UpdateAlarms();
                this.UpdateIntlDgns();
                this.timer.Start();
            }
        }

        public void OnStop(object obj)
        {
            lock (this.timer)
            {
                // The timer is stopped before the lists are nulled. A dispatcher update already
                // queued by UpdateAlarms then finds DispAlarms null and does nothing.
                this.timer.Stop();
                this.DispAlarms = null;
                this.DispIntlDgns = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread of System.Timers.Timer. The timer is stopped while the
        /// refresh runs and restarted afterwards, so a refresh that takes longer than the
        /// one-second interval never overlaps the next tick. The lock on the timer object
        /// serialises this with OnStart, OnStop and the clearing done in ActiveFan; a tick that
        /// was waiting while OnStop stopped the timer does nothing.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (this.timer)
            {
                if (!this.timer.Enabled)
                {
                    return;
                }
                this.timer.Stop();
                this.UpdateAlarms();
                this.UpdateIntlDgns();
                this.timer.Start();
            }
        }

        private void UpdateIntlDgns()
        {
            if (this.ActiveFan == null)
            {
                return;
            }

            List<IntllgntDgnssListModel> fanDgnsList = new List<IntllgntDgnssListModel>();
            // Only diagnoses for the active turbine are kept, taken from the provider's current
            // recent list.
            foreach (IntllgntDgnssListModel dgns in TcpProvider.Instance.RectIntllDgnsList)
            {
                if (dgns.FanID == this.ActiveFan.Fanid)
                {
                    fanDgnsList.Add(dgns);
                }
            }

            //相同摘要的诊断只显示一条
            List<IntllgntDgnssListModel> distinctList = new List<IntllgntDgnssListModel>();
            // Only the first entry for each DgnssAbstract value is kept, in the provider's order.
            // Example: abstracts A, B, A, C become A, B, C.
            foreach (IntllgntDgnssListModel dgns in fanDgnsList)
            {
                bool isNew = true;
                foreach (IntllgntDgnssListModel existing in distinctList)
                {
                    if (existing.DgnssAbstract == dgns.DgnssAbstract)
                    {
                        isNew = false;
                    }
                }

                if (isNew)
                {
                    distinctList.Add(dgns);
                }
            }

            int index = 1;
            foreach (IntllgntDgnssListModel dgns in distinctList)
            {
                // Numbering starts at 1 in display order, so A, B, C get Index 1, 2, 3. These are
                // the provider's own objects, so each tick renumbers them in place.
                dgns.Index = index;
                index++;
            }

            // A new collection replaces the old one rather than the old one being edited, so the
            // view rebinds to the full list at once.
            this.DispIntlDgns = new ObservableCollection<IntllgntDgnssListModel>(distinctList);
        }

        private void UpdateAlarms()
        {
            List<AlarmModel> alarms = new List<AlarmModel>();
            if (this.ActiveFan == null)
            {
                return;
            }

            // The active turbine is copied to a local once, so a concurrent change of ActiveFan
            // cannot mix two turbines within one pass.
            FanModel fan = this.ActiveFan;

            if (fan.AlarmPoints != null)
            {
                foreach (ParaPointBase point in fan.AlarmPoints)
                {
                    BinPoint binPoint = point as BinPoint;
                    if (binPoint != null)
                    {
                        // Each BinPoint expands to one entry per detail returned by GetDetial.
                        // Points that are not BinPoint are skipped.
                        foreach (AlarmDetail detail in binPoint.GetDetial())
                        {
                            alarms.Add(new AlarmModel
                            {
                                FanName = fan.Name,
                                AlarmType = "故障",
                                Level = detail.Level,
                                Detail = detail.Desc,
                                SourceID = binPoint.DeviceID,
                                Source = binPoint.DeviceName,
                                FileName = detail.FileName
                            });
                        }
                    }
                }
            }

            //存在3级故障时，其余故障降低显示优先级
            bool hasLevel3 = alarms.Any(item => item.Level == 3);
            // If any fault has level 3, every other fault gets DisplayLevel 2 so it sorts after
            // the level-3 faults; otherwise all faults get 0. Example: levels 3, 1, 2 give
            // DisplayLevels 0, 2, 2. This runs before warnings are added, so warnings keep the
            // DisplayLevel they are created with.
            foreach (AlarmModel alarm in alarms)
            {
                alarm.DisplayLevel = 0;
                if (hasLevel3 && alarm.Level != 3)
                {
                    alarm.DisplayLevel = 2;
                }
            }

            if (fan.WarningPoints != null)
            {
                foreach (ParaPointBase point in fan.WarningPoints)
                {
                    BinPoint binPoint = point as BinPoint;
                    if (binPoint != null)
                    {
                        foreach (AlarmDetail detail in binPoint.GetDetial())
                        {
                            // Warning entries carry no SourceID, unlike fault entries.
                            alarms.Add(new AlarmModel
                            {
                                FanName = fan.Name,
                                AlarmType = "告警",
                                Level = detail.Level,
                                Detail = detail.Desc,
                                Source = binPoint.DeviceName,
                                FileName = detail.FileName
                            });
                        }
                    }
                }
            }

            // Entries are sorted by DisplayLevel, then by SourceID. OrderBy is stable, so ties
            // keep their insertion order, with faults before warnings.
            var sorted = alarms.OrderBy(alrm => alrm.DisplayLevel).ThenBy(alrm => alrm.SourceID);

            // The list is built with ToList on the timer thread and handed to the UI thread,
            // because DispAlarms is bound to the view. BeginInvoke doesn't wait, so the update can
            // arrive after OnStop.
            Application.Current.Dispatcher.BeginInvoke(new Action<List<AlarmModel>>(obj => this.UpdateList(obj)), sorted.ToList());
        }

        private void UpdateList(List<AlarmModel> alrms)
        {
            // DispAlarms is null after OnStop; a queued update is then dropped.
            if (this.DispAlarms == null)
            {
                return;
            }

            int idx = this.SelectedIdx;
            this.DispAlarms.Clear();

            // With no alarms, the list stays cleared and SelectedIdx is not written back.
            if (alrms == null || alrms.Count == 0)
            {
                return;
            }

            for (int i = 0; i < alrms.Count; i++)
            {
                // Copying stops at the first null entry, so nothing after it is shown.
                if (alrms[i] == null)
                {
                    break;
                }

                this.DispAlarms.Add(alrms[i]);
            }

            // The saved index is written back as it was, even if the new list is shorter than the
            // old one.
            this.SelectedIdx = idx;
        }

        #endregion

        void overviewTableModel_SelectIndexChanged(object sender, IndexChangedArgs e)
        {
            OverviewTableModel overviewTableModel = sender as OverviewTableModel;
            if (overviewTableModel == null)
            {
                return;
            }

            // Reading Fans here can also re-sync ActiveFan as a side effect.
            foreach (var fan in this.Fans)
            {
                fan.Pointid = overviewTableModel.Selectedpointidx;
            }
        }

        public IEnumerable<IMovableItem> SelectedFans
        {
            get
            {
                // The query is deferred and runs over a fresh Items collection each time it is
                // enumerated. It throws if Items is null.
                var selecteds = this.Items.Where(item => item.Isselected).Select(item => item);
                return selecteds;
            }
        }

        /// <summary>
        /// 全部取消选中
        /// </summary>
        public void Deslect()
        {
            // The flags are changed on the turbine objects. The collection being enumerated is a
            // fresh copy and is not changed, so the enumeration stays valid.
            foreach (var item in this.SelectedFans)
            {
                item.Isselected = false;
            }
        }

        [NonSerialized]
        ICommand deselect;
        public ICommand Deselect
        {
            get
            {
                // Commands are created lazily on first read and marked NonSerialized, so they are
                // rebuilt rather than serialized.
                if (deselect == null)
                {
                    deselect = new RelayCommand(this.OnDeselect);
                }

                return deselect;
            }
        }

        [NonSerialized]
        ICommand saveLocal;
        public ICommand SaveLocal
        {
            get
            {
                if (this.saveLocal == null)
                {
                    this.saveLocal = new RelayCommand(this.OnSaveLocal);
                }

                return this.saveLocal;
            }
        }

        [NonSerialized]
        ICommand editMainPointsCmd;
        public ICommand EditMainPointsCmd
        {
            get
            {
                if (this.editMainPointsCmd == null)
                {
                    this.editMainPointsCmd = new RelayCommand(this.OnEditMainPoints);
                }

                return this.editMainPointsCmd;
            }
        }

        [NonSerialized]
        ICommand editDetailPointsCmd;
        public ICommand EditDetailPointsCmd
        {
            get
            {
                if (this.editDetailPointsCmd == null)
                {
                    this.editDetailPointsCmd = new RelayCommand(this.OnDetailPoints);
                }

                return this.editDetailPointsCmd;
            }
        }

        [NonSerialized]
        ICommand activeFanCmd;
        public ICommand ActiveFanCmd
        {
            get
            {
                if (this.activeFanCmd == null)
                {
                    this.activeFanCmd = new RelayCommand(this.OnActive);
                }

                return this.activeFanCmd;
            }
        }

        #region 主要点位设置

        private void OnDetailPoints(object obj)
        {
            // Mode 1 opens the dialog for detail points. OnEditMainPoints uses the same window in
            // mode 0.
            MainPointsConfigWindow configWnd = new MainPointsConfigWindow();
            configWnd.Owner = Application.Current.MainWindow;
            configWnd.bCfgMode = 1;

            if (configWnd.ShowDialog()==true)
            {

                List<int> selectedDetailPointlist = new List<int>();
                string result = "";
                selectedDetailPointlist.Clear();

                foreach (var selectedItem in configWnd.FanSel.SelectedItems)
                {
                    // Each stored value is the position of the item in FanSel.Items, not a point
                    // ID. These positions replace the detail list of the active turbine only.
                    selectedDetailPointlist.Add(configWnd.FanSel.Items.IndexOf(selectedItem));
                }

                this.ActiveFan.Detailpointlist = selectedDetailPointlist;

                foreach (var id in selectedDetailPointlist)
                {
                    // Selected positions 0, 3 and 5 give "0,3,5," here, and the trailing comma is
                    // removed below. An empty selection stores an empty string.
                    result += string.Format("{0},", id);
                }

                if (result.Length > 0)
                {
                    result = result.Remove(result.Length - 1);
                }

                // The setting key depends on the server type. Any type not listed uses the same
                // key as SingleDFIG.
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        ConfigMgr.SetAppSetting("DeatilPoints", result);
                        break;
                    case ServerType.SingleFullPower:
                        ConfigMgr.SetAppSetting("FPDeatilPoints", result);
                        break;
                    case ServerType.SingleSolar:
                        ConfigMgr.SetAppSetting("SolarDeatilPoints", result);
                        break;
                    default:
                        ConfigMgr.SetAppSetting("DeatilPoints", result);
                        break;
                }

            }
        }

        private void OnEditMainPoints(object obj)
        {
            MainPointsConfigWindow configWnd = new MainPointsConfigWindow();
            configWnd.Owner = Application.Current.MainWindow;
            configWnd.bCfgMode = 0;

            if (configWnd.ShowDialog() == true)
            {
                List<int> selectedMainPointlist = new List<int>();
                string result = "";
                selectedMainPointlist.Clear();

                foreach (var selectedItem in configWnd.FanSel.SelectedItems)
                {
                    selectedMainPointlist.Add(configWnd.FanSel.Items.IndexOf(selectedItem));
                }
                // Main points are held in a static list on FanModel, shared by every turbine, so
                // each turbine's UpdateMainPoints is called to apply the new list.
                FanModel.Mainpointslist = selectedMainPointlist;

                foreach (FanModel fan in this.Fans)
                {
                    fan.UpdateMainPoints();
                }

                foreach (var id in  selectedMainPointlist)
                {
                    result += string.Format("{0},",  id);
                }

                if (result.Length > 0)
                {
                    result = result.Remove(result.Length - 1);
                }

                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        ConfigMgr.SetAppSetting("MainPoints", result);
                        break;
                    case ServerType.SingleFullPower:
                        ConfigMgr.SetAppSetting("FPMainPoints", result);
                        break;
                    case ServerType.SingleSolar:
                        ConfigMgr.SetAppSetting("SolarMainPoints", result);
                        break;
                    default:
                        ConfigMgr.SetAppSetting("MainPoints", result);
                        break;
                }

            }
        }
        #endregion

        #region 保存风机坐标位置
        public void OnSaveLocal(object obj)
        {
            // Positions are saved by Fanid, then the image is saved. Reading Imagebyte loads it
            // from the provider if nothing has been loaded yet.
            var xys = this.Fans.Select(item => new FanXYCfg { Fanid = item.Fanid, X = item.X, Y = item.Y });
            this.provider.SaveFansXY(xys.ToList());

            this.provider.SaveIamge(this.Imagebyte);
        }
        #endregion

        public void OnActive(object obj)
        {
            // A parameter that is not a FanModel sets ActiveFan to null, and both refreshes then
            // stop filling the lists.
            this.ActiveFan = obj as FanModel;
        }

        private IntllgntDgnssListModel diagnosisfile;
        public IntllgntDgnssListModel DiagnosisFile
        {
            get
            {
                return diagnosisfile;
            }
            set
            {
                diagnosisfile = value;
                this.NotifyPropertyChanged(() => this.DiagnosisFile);
            }
        }

        public void OnDiagnosis()
        {
            //获取风机列表中的ID
            short sWindFieldID = TcpProvider.Instance.WindFieldID;
            FanModel info = ActiveFan;
            // ActiveFan must be set here; a null turbine throws on this line.
            short sFanID = info.Fanid;

            //发送报文至服务器
            uint itfIdx = (uint)CldTcpProvider.Instance.SendGetDiagnosisDataMsg(sWindFieldID, sFanID, 0, -1, -1);

            Func<uint, bool> getWinIDAsync = msgidx => CldTcpProvider.Instance.SearchRespInList(msgidx);

            // The lookup runs on a thread-pool thread through asynchronous delegate invocation, a
            // .NET Framework feature, so the UI is not blocked while waiting for the server.
            getWinIDAsync.BeginInvoke(itfIdx, QueryComplete, itfIdx);
        }
        private void QueryComplete(IAsyncResult itfAR)
        {
            // The delegate is recovered from the AsyncResult so that EndInvoke can return the
            // lookup result. True means responses were found for the message index.
            Func<uint, bool> NUD_MiddleOGConfrim_Dlg = (Func<uint, bool>)((AsyncResult)(itfAR)).AsyncDelegate;
            bool files = NUD_MiddleOGConfrim_Dlg.EndInvoke(itfAR);
            // This body runs on the UI thread and walks the responses in order. A notice of type
            // 1, or a result code of 1 or 2, shows a message box and returns, which skips the
            // InvalidateRequerySuggested call at the end.
            Action action = () =>
            {
                if (files)
                {
                    foreach (IResponse resp in CldTcpProvider.Instance.ResponseList[(uint)((AsyncResult)(itfAR)).AsyncState].ResponseList)
                    {
                        var respNotice = resp as ST_HWNTP_NEW_NOTICE_MSG;
                        if (respNotice != null)
                        {
                            if (((ST_HWNTP_NEW_NOTICE_MSG)(resp)).nNoticeType == 1)
                            {
                                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "该故障当前没有生成诊断信息！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return; //表明该故障目前没有生成诊断信息 
                            }
                        }
                        else if (resp is HWNTP_GET_DIAGNOSIS_DATA_RESPONSE)
                        {
                            HWNTP_GET_DIAGNOSIS_DATA_RESPONSE info = (resp as HWNTP_GET_DIAGNOSIS_DATA_RESPONSE);
                            if (info.nResult == 1 || info.nResult == 2)
                            {
                                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "获取诊断信息失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return;
                            }
                            else
                            {
                                short sWindFieldID = TcpProvider.Instance.WindFieldID;
                                // The diagnosis model is built from the returned record and the
                                // window opens at once. The loop then carries on, so any later
                                // response in the list is also handled.
                                DiagnosisFile = TcpProvider.Instance.BuildFormIDList(info.stRecordInfo, sWindFieldID);
                                OpenDiagnosisWindow();
                            }
                        }
                    }
                }
                else//文件获取失败
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "与服务器通信失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                // This is reached after a success or a communication failure, but not after the
                // early returns above.
                CommandManager.InvalidateRequerySuggested();
            };
            Application.Current.Dispatcher.BeginInvoke(action);
        }


        public void OpenDiagnosisWindow()
        {
            int resultID;
            string strUntreatedInfo = string.Empty;
            // The summary text comes from the diagnosis table by ResultID1. An unknown ID gets a
            // fallback text that contains the ID.
            resultID = DiagnosisFile.ResultID1;
            DiagnosisTxt diagnosisTxt;
            if (!IntelligentDiagnosisViewModel.Instance.DiagnosisTable.TryGetValue(resultID, out diagnosisTxt))
            {
                strUntreatedInfo = string.Format("未知诊断(ResultID:{0})", resultID);
            }
            else
            {
                strUntreatedInfo = diagnosisTxt.resume;
            }
            DiagnosisFile.DgnssAbstract = strUntreatedInfo;


            string strUntreatedDetailInfo = string.Empty;
            if (DiagnosisFile.CheckFlag == CHECK_FLAG.HAVE_CHECK_FLAG)
            {//老故障
                string cfgFullFn = DiagnosisFile.AnalyticFileName;
                // For a name such as diag.cfg, the text up to and including the last dot is kept
                // and "dll" is added, giving diag.dll. The decrypted XML is written to that
                // temporary file so XDocument can load it.
                int nDotPos = cfgFullFn.LastIndexOf(@".");

                string strFilter = cfgFullFn.Substring(0, nDotPos + 1);
                string strDLLFn = strFilter + "dll";

                //获取文件流
                byte[] bytes = EncryptUtil.DecryptOldCfgFile(cfgFullFn);
                File.WriteAllBytes(strDLLFn, bytes);

                //反序列化
                var xDoc = XDocument.Load(strDLLFn, LoadOptions.None);
                var xCfg = from serverInfo in xDoc.Descendants("diagnosis")
                           select serverInfo;

                // Each diagnosis element with an id attribute equal to resultID sets the detail
                // text, so the last match wins. With no match, the detail stays empty.
                foreach (var xElement in xCfg)
                {
                    int nRID;
                    if (int.TryParse(xElement.Attribute("id").Value, out nRID))
                    {
                        if (nRID == resultID)
                        {
                            strUntreatedDetailInfo = xElement.Element("detail").Value;
                        }
                    }
                }

                // The temporary file is removed after parsing. This branch has no try/catch, so a
                // failed decrypt, write or load leaves the method before the window opens.
                File.Delete(strDLLFn);
            }
            else
            {//全新模式
                try
                {
                    // The folder is created before the encrypted file is written to it.
                    Directory.CreateDirectory(DiagnosisFile.AnalyticFilePath);

                    if (!IntelligentDiagnosisViewModel.Instance.DiagnosisTable.TryGetValue(resultID, out diagnosisTxt))
                    {
                        strUntreatedDetailInfo = string.Format("未知诊断(ResultID:{0})", resultID);
                        // If the ID is unknown, nothing is written. The flag stays NOT_CHECK_FLAG
                        // so a later opening takes this branch again instead of reading a file
                        // that doesn't exist.
                        DiagnosisFile.CheckFlag = CHECK_FLAG.NOT_CHECK_FLAG;
                    }
                    else
                    {
                        strUntreatedDetailInfo = diagnosisTxt.detail;
                        XElement xCfg = new XElement("diagnosis",
                                                    new XAttribute("id", resultID),
                                                    new XElement("detail", strUntreatedDetailInfo));


                        XDocument xDoc = new XDocument(xCfg);
                        string fn = DiagnosisFile.AnalyticFileName;
                        MemoryStream memoryStream = new MemoryStream();
                        xDoc.Save(memoryStream);

                        // The XML is saved to memory first, so only the encrypted bytes ever reach
                        // the disk.
                        byte[] bytes = EncryptUtil.EncryptOldCfg(memoryStream.ToArray());

                        File.WriteAllBytes(fn, bytes);
                        memoryStream.Close();

                        // Once the file exists, the next opening of this diagnosis reads it
                        // through the branch above.
                        DiagnosisFile.CheckFlag = CHECK_FLAG.HAVE_CHECK_FLAG;
                    }

                }
                catch (Exception ex)
                {
                    // Any failure here is logged and the flag is cleared. The window still opens
                    // with whatever detail text was set before the failure.
                    Log.SingletonLogger.Instance.Error(ex.Message);
                    DiagnosisFile.CheckFlag = CHECK_FLAG.NOT_CHECK_FLAG;
                }

            }

            DiagnosisDetailsWindowViewModel.Instance.VeracityStr = DiagnosisFile.SelfEstimateStr1;
            DiagnosisDetailsWindowViewModel.Instance.TitleStr = DiagnosisFile.DgnssAbstract;
            // IsHandled and Untreated are always set as opposites, from HandleFlag.
            DiagnosisDetailsWindowViewModel.Instance.IsHandled = (DiagnosisFile.HandleFlag == HANDLE_FLAG.IS_HANDLE_FLAG) ? true : false;
            DiagnosisDetailsWindowViewModel.Instance.Untreated = !DiagnosisDetailsWindowViewModel.Instance.IsHandled;
            DiagnosisDetailsWindowViewModel.Instance.FeedbackStr = string.Empty;

            // Every line is indented by eight spaces and given Windows line endings. Example:
            // "a\nb" becomes "        a\r\n        b".
            string strUntreatedDetailInfo1 = strUntreatedDetailInfo.Replace("\n", "\r\n        ");
            strUntreatedDetailInfo1 = "        " + strUntreatedDetailInfo1;

            DiagnosisDetailsWindowViewModel.Instance.AnalyseStr = strUntreatedDetailInfo1;

            DiagnosisDetailsWindowViewModel.Instance.IntllgntDgnssFile = DiagnosisFile;

            DiagnosisDetailsWindow diagwnd = new DiagnosisDetailsWindow();
            diagwnd.Owner = Application.Current.MainWindow;
            diagwnd.DataContext = DiagnosisDetailsWindowViewModel.Instance; //智能诊断详情窗口，数据上下文联编
            // The window is modal and bound to the shared singleton view model, so this call
            // blocks until the user closes it.
            diagwnd.ShowDialog();
        }



        private void OnDeselect(object obj)
        {
            this.Deslect();
        }

        #region ISerializable Members
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {

        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Serializes the specified info.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="ctxt">The CTXT.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Reading Fans for serialization can also reassign ActiveFan as a side effect.
            info.AddValue("Fans", this.Fans);
        }
        #endregion

        #region 删除文件
        /// <summary>
        /// 删除程序下生成的所有chm文件
        /// </summary>
        public void ClearChmFile()
        {
            // The folder is FaultGuide\Cfg under the startup folder. GetFiles throws if that
            // folder doesn't exist.
            String currentPath = System.Windows.Forms.Application.StartupPath;
            String filepath = "FaultGuide\\Cfg";
            String fullPath = String.Format("{0}\\{1}", currentPath, filepath);
            String fileNames = "";
            DirectoryInfo folder = new DirectoryInfo(fullPath);
            foreach (FileInfo file in folder.GetFiles())
            {
                // The suffix is the text after the last dot, compared case-sensitively. "b.chm" is
                // deleted but "a.CHM" is kept. A name with no dot is compared whole.
                String fileSuffix = file.Name.Substring(file.Name.LastIndexOf(".") + 1);
                if (fileSuffix == "chm")
                {
                    File.Delete(fullPath + "\\" + file.Name);
                    fileNames = fileNames + file.Name + ",";
                }
            }
            if (fileNames != "")
                fileNames = fileNames.Substring(0, fileNames.Length - 1);//去除最后一个逗号
            String[] fileNameArr = fileNames.Split(new char[] { ',' });
        }
        #endregion


        #region Command Implementions

        /// <summary>
        /// The picture command is always enabled.
        /// </summary>
        private class AddPicCommand : CommandModel
        {
            private FanViewModel _viewModel;

            public AddPicCommand(FanViewModel viewModel)
            {
                this._viewModel = viewModel;
            }

            public override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = true;
                e.Handled = true;
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e)
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                #region 文件选择
                dlg.Title = "选择文件";
                dlg.Filter = "图像文件|*.jpg;*.jpeg;*.png";
                dlg.FileName = String.Empty;
                dlg.FilterIndex = 1;
                dlg.RestoreDirectory = true;
                dlg.DefaultExt = "jpg";
                #endregion

                // ShowDialog returns a nullable bool; cancelling gives false and the command
                // returns without changes.
                if (!dlg.ShowDialog().Value)
                {
                    return;
                }
                try
                {
                    // The whole file is read into Imagebyte, which raises the change notification.
                    this._viewModel.Imagebyte = File.ReadAllBytes(dlg.FileName);
                }
                catch
                {
                    // If the read fails, the image is reset to null, so the next read of Imagebyte
                    // loads it from the provider again.
                    this._viewModel.Imagebyte = null;
                }
            }
        }

        private class AddCommand : CommandModel
        {
            private FanViewModel _viewModel;

            public AddCommand(FanViewModel viewModel)
            {
                this._viewModel = viewModel;
            }

            public override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                // The parameter must be a FanModel. Any other value, or null, cannot be added.
                var model = e.Parameter as FanModel;

                // A model that has a non-empty Name, Desc and Type can be added.
                e.CanExecute = model != null &&
                    !String.IsNullOrEmpty(model.Name) &&
                    !String.IsNullOrEmpty(model.Desc) &&
                    !String.IsNullOrEmpty(model.Type);

                e.Handled = true;
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e)
            {
                var model = e.Parameter as FanModel;

                // This adds the turbine to the singleton's list, which other readers of
                // TcpProvider.Instance.Fans also see. Reading Fans first re-syncs ActiveFan.
                this._viewModel.Fans.Add(model);

                this._viewModel.CurrentFanModel = model;
            }
        }

        private class EditCommand : CommandModel
        {
            private FanViewModel _viewModel;

            public EditCommand(FanViewModel viewModel)
            {
                this._viewModel = viewModel;
            }

            public override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                var model = e.Parameter as FanModel;

                // Uses the same enabling rule as AddCommand.
                e.CanExecute = model != null &&
                    !String.IsNullOrEmpty(model.Name) &&
                    !String.IsNullOrEmpty(model.Desc) &&
                    !String.IsNullOrEmpty(model.Type);

                e.Handled = true;
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e)
            {
                var model = e.Parameter as FanModel;
            }
        }

        private class DeleteCommand : CommandModel
        {
            private FanViewModel _viewModel;

            public DeleteCommand(FanViewModel viewModel)
            {
                this._viewModel = viewModel;
            }

            public override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                // Delete is always enabled, even when nothing is current.
                e.CanExecute = true;
                e.Handled = true;
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e)
            {
                var model = this._viewModel.CurrentFanModel;

                // This removes the current turbine from the shared list. If CurrentFanModel is
                // null or not in the list, Remove returns false and nothing changes.
                this._viewModel.Fans.Remove(model);

                e.Handled = true;
            }
        }

        #endregion

    }
}
