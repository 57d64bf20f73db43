/*
 * Edits which parameters belong to the quick set, the detail set, the common list and two
 * user-defined lists. These are flags on the rows of ParamCfgViewModel.ParamCfgOption, shown in
 * ParaCfgGrid. LoadCfg turns comma-separated row indexes from application settings, chosen by
 * server type, into true flags. It also sets the headers of columns 3 to 5 from settings and
 * copies the flags into SavedCfg as a baseline. Finish checks for changes against that baseline
 * and the stored headers, saves through the view model and takes a new baseline. Reset clears the
 * flags and loads again, while cell clicks and check boxes edit flags, with at most three quick
 * parameters.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zaltetec.Monitoring.View.Model;
using System.Linq;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// ParamCfgView.xaml 的交互逻辑
    /// </summary>
    public partial class ParamCfgView : UserControl
    {
        /// <summary>
        /// Snapshot of the flags as last loaded or saved. It is held as separate ParamCfgModel
        /// copies, so edits to the live rows do not change it, and IsCfgChanged compares against it
        /// by position.
        /// </summary>
        ObservableCollection<ParamCfgModel> SavedCfg;
        /// <summary>
        /// When set, the next Loaded event reloads from settings and clears the flag.
        /// </summary>
        private bool CfgFileChanged = false;
        /// <summary>
        /// Loaded fires each time the control is put back into the visual tree. This flag limits
        /// the initial load to the first time, so unsaved ticks survive later reloads of the view.
        /// </summary>
        private bool FirstLoaded = false;
        public ParamCfgView()
        {
            InitializeComponent();
            this.DataContext = new ParamCfgViewModel(TcpProvider.Instance);
            SavedCfg = new ObservableCollection<ParamCfgModel>();
        }

        /// <summary>
        /// Clears SavedCfg and refills it with new objects carrying each row's five flags and name,
        /// so SavedCfg keeps the same order as CfgToSave.
        /// </summary>
        private void SaveCfg2Container(ObservableCollection<ParamCfgModel> CfgToSave)
        {
            this.SavedCfg.Clear();
            foreach (ParamCfgModel item in CfgToSave)
            {
                ParamCfgModel tmp = new ParamCfgModel();
                tmp.InBaseParam = item.InBaseParam;
                tmp.InQuickParam = item.InQuickParam;
                tmp.InCommonList = item.InCommonList;
                tmp.InDefineList1 = item.InDefineList1;
                tmp.InDefineList2 = item.InDefineList2;
                tmp.ParamName = item.ParamName;
                this.SavedCfg.Add(tmp);
            }
        }

        /// <summary>
        /// Reports a change when a header of columns 3, 4 or 5 differs from its stored setting,
        /// when the row counts differ, or when any of the five flags differs at the same index;
        /// ParamName is not compared. Renaming only one header through the dialog is therefore
        /// enough to count as a change.
        /// </summary>
        private bool IsCfgChanged(ObservableCollection<ParamCfgModel> CfgToCompare)
        {

            if (
                ConfigMgr.GetAppSetting("DefaultHeaderName") !=
                this.ParaCfgGrid.ColumnFromDisplayIndex(3).Header as string
                ||
                ConfigMgr.GetAppSetting("DefineHeaderName1") !=
                this.ParaCfgGrid.ColumnFromDisplayIndex(4).Header as string
                ||
                ConfigMgr.GetAppSetting("DefineHeaderName2") !=
                this.ParaCfgGrid.ColumnFromDisplayIndex(5).Header as string)
            {
                return true;
            }
            else if (!(CfgToCompare.Count == this.SavedCfg.Count))
            {
                return true;
            }

            // The count check above guarantees equal lengths, so SavedCfg[i] stays in range.
            for (int i = 0; i < CfgToCompare.Count; i++)
            {
                if (
                    CfgToCompare[i].InBaseParam != SavedCfg[i].InBaseParam
                    ||
                    CfgToCompare[i].InCommonList != SavedCfg[i].InCommonList
                    ||
                    CfgToCompare[i].InDefineList1 != SavedCfg[i].InDefineList1
                    ||
                    CfgToCompare[i].InDefineList2 != SavedCfg[i].InDefineList2
                    ||
                    CfgToCompare[i].InQuickParam != SavedCfg[i].InQuickParam)
                {
                    return true;
                }
            }
            return false;
        }

 
        /// <summary>
        /// Only ever sets flags to true, so flags that are already on stay on; ParamCfg_Reset
        /// therefore clears the rows before calling it. Each list setting is a comma-separated
        /// string of row indexes, for example "0,5,12" marks rows 0, 5 and 12.
        /// </summary>
        private void LoadCfg()
        {
            try
            {
                string ParaQuickPoints = "";
                // The server type picks the setting key: DFIG and any unlisted type use the plain
                // key, full power the FP-prefixed key and solar the Solar-prefixed key. The same
                // choice repeats for the other four lists.
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        ParaQuickPoints = ConfigMgr.GetAppSetting("MainPoints");
                        break;
                    case ServerType.SingleFullPower:
                        ParaQuickPoints = ConfigMgr.GetAppSetting("FPMainPoints");
                        break;
                    case ServerType.SingleSolar:
                        ParaQuickPoints = ConfigMgr.GetAppSetting("SolarMainPoints");
                        break;
                    default:
                        ParaQuickPoints = ConfigMgr.GetAppSetting("MainPoints");
                        break;
                }
                // Tokens that are not integers, such as the single empty token produced by an
                // empty setting, fail TryParse and are skipped.
                string[] ParaQuickPts = ParaQuickPoints.Split(new char[] { ',' });
                int QuickPt = 0;
                foreach (string id in ParaQuickPts)
                {
                    if (int.TryParse(id, out QuickPt))
                    {
                        (this.DataContext as ParamCfgViewModel).ParamCfgOption.ElementAt(QuickPt).InQuickParam = true;
                    }
                }

                string ParaDetailPoints = "";
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        ParaDetailPoints = ConfigMgr.GetAppSetting("DeatilPoints");
                        break;
                    case ServerType.SingleFullPower:
                        ParaDetailPoints = ConfigMgr.GetAppSetting("FPDeatilPoints");
                        break;
                    case ServerType.SingleSolar:
                        ParaDetailPoints = ConfigMgr.GetAppSetting("SolarDeatilPoints");
                        break;
                    default:
                        ParaDetailPoints = ConfigMgr.GetAppSetting("DeatilPoints");
                        break;
                }

                string[] ParaDetailPts = ParaDetailPoints.Split(new char[] { ',' });
                int DetailPt = 0;
                foreach (string id in ParaDetailPts)
                {
                    if (int.TryParse(id, out DetailPt))
                    {
                        // Detail indexes at or beyond the row count are skipped rather than
                        // applied.
                        if (DetailPt < (this.DataContext as ParamCfgViewModel).ParamCfgOption.Count)
                        {
                            (this.DataContext as ParamCfgViewModel).ParamCfgOption.ElementAt(DetailPt).InBaseParam = true;
                        }
                    }
                }
                string DefaultParamListStr = "";
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        DefaultParamListStr = ConfigMgr.GetAppSetting("DefaultParamList");
                        break;
                    case ServerType.SingleFullPower:
                        DefaultParamListStr = ConfigMgr.GetAppSetting("FPDefaultParamList");
                        break;
                    case ServerType.SingleSolar:
                        DefaultParamListStr = ConfigMgr.GetAppSetting("SolarDefaultParamList");
                        break;
                    default:
                        DefaultParamListStr = ConfigMgr.GetAppSetting("DefaultParamList");
                        break;
                }
                string[] DefaultPoints = DefaultParamListStr.Split(new char[] { ',' });
                int DefaultPt = 0;
                foreach (string id in DefaultPoints)
                {
                    if (int.TryParse(id, out DefaultPt))
                    {
                        (this.DataContext as ParamCfgViewModel).ParamCfgOption.ElementAt(DefaultPt).InCommonList = true;
                    }
                }

                // The three header names come from keys that do not depend on the server type,
                // unlike the lists.
                string DefaultHeaderName = "";
                DefaultHeaderName = ConfigMgr.GetAppSetting("DefaultHeaderName");
                this.ParaCfgGrid.ColumnFromDisplayIndex(3).Header = DefaultHeaderName;

                string DefinedParamListStr1 = "";
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        DefinedParamListStr1 = ConfigMgr.GetAppSetting("DefineParamList1");
                        break;
                    case ServerType.SingleFullPower:
                        DefinedParamListStr1 = ConfigMgr.GetAppSetting("FPDefineParamList1");
                        break;
                    case ServerType.SingleSolar:
                        DefinedParamListStr1 = ConfigMgr.GetAppSetting("SolarDefineParamList1");
                        break;
                    default:
                        DefinedParamListStr1 = ConfigMgr.GetAppSetting("DefineParamList1");
                        break;
                }
                string[] DefinedPoints1 = DefinedParamListStr1.Split(new char[] { ',' });
                int DefinedPt1 = 0;
                foreach (string id in DefinedPoints1)
                {
                    if (int.TryParse(id, out DefinedPt1))
                    {
                        (this.DataContext as ParamCfgViewModel).ParamCfgOption.ElementAt(DefinedPt1).InDefineList1 = true;
                    }
                }

                string DefineHeaderName1 = "";
                DefineHeaderName1 = ConfigMgr.GetAppSetting("DefineHeaderName1");
                this.ParaCfgGrid.ColumnFromDisplayIndex(4).Header = DefineHeaderName1;

                string DefinedParamListStr2 = "";
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        DefinedParamListStr2 = ConfigMgr.GetAppSetting("DefineParamList2");
                        break;
                    case ServerType.SingleFullPower:
                        DefinedParamListStr2 = ConfigMgr.GetAppSetting("FPDefineParamList2");
                        break;
                    case ServerType.SingleSolar:
                        DefinedParamListStr2 = ConfigMgr.GetAppSetting("SolarDefineParamList2");
                        break;
                    default:
                        DefinedParamListStr2 = ConfigMgr.GetAppSetting("DefineParamList2");
                        break;
                }
                string[] DefinedPoints2 = DefinedParamListStr2.Split(new char[] { ',' });
                int DefinedPt2 = 0;

                foreach (string id in DefinedPoints2)
                {
                    if (int.TryParse(id, out DefinedPt2))
                    {
                        (this.DataContext as ParamCfgViewModel).ParamCfgOption.ElementAt(DefinedPt2).InDefineList2 = true;
                    }
                }

                string DefineHeaderName2 = "";
                DefineHeaderName2 = ConfigMgr.GetAppSetting("DefineHeaderName2");
                this.ParaCfgGrid.ColumnFromDisplayIndex(5).Header = DefineHeaderName2;

                // The baseline is taken only after all flags and headers are applied, so a Finish
                // straight after loading finds no change.
                SaveCfg2Container((this.DataContext as ParamCfgViewModel).ParamCfgOption);

            }

            catch (Exception e)
            {
                // Any exception ends loading at that point: the message is logged as fatal and the
                // stack trace at debug level. The snapshot step is then skipped, so SavedCfg keeps
                // its previous contents.
                Log.SingletonLogger.Instance.Fatal(e.Message);
                Log.SingletonLogger.Instance.Debug(e.StackTrace);
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // If both conditions hold on the first Loaded, LoadCfg runs twice; because it only
            // sets flags, the second pass gives the same flags and baseline.
            if (!FirstLoaded)
            {
                this.LoadCfg();
                FirstLoaded = true;
            }

            if (CfgFileChanged)
            {
                this.LoadCfg();
                CfgFileChanged = false;
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// 完成：配置有修改时把各列表和列表名写入配置，并以当前状态为新的比较基准
        /// </summary>
        private void ParamCfg_Finish(object sender, RoutedEventArgs e)
        {
            ParamCfgViewModel vm = this.DataContext as ParamCfgViewModel;
            // Nothing is written when no difference is found; the user is told and the method
            // returns.
            if (!IsCfgChanged(vm.ParamCfgOption))
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "当前配置没有修改！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Saves the current headers along with the flags held in the view model. Taking a new
            // snapshot right after makes the saved state the baseline for the next Finish.
            vm.SaveCfg(this.ParaCfgGrid.ColumnFromDisplayIndex(3).Header as string, this.ParaCfgGrid.ColumnFromDisplayIndex(4).Header as string, this.ParaCfgGrid.ColumnFromDisplayIndex(5).Header as string);
            SaveCfg2Container(vm.ParamCfgOption);
            MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "参数配置保存成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void ParamCfg_Reset(object sender, RoutedEventArgs e)
        {
            // CheckedReset runs on every row before LoadCfg, which never clears a flag. This
            // discards unsaved ticks and header renames in favour of the stored settings.
            foreach (var item in (this.DataContext as ParamCfgViewModel).ParamCfgOption)
            {
                item.CheckedReset();

            }
            this.LoadCfg();
        }

        private void ListParam_Modify(object sender, RoutedEventArgs e)
        {
            ParaListModifyView win = new ParaListModifyView();
            win.Owner = (Application.Current as App).MainWindow;
            // 对话框编辑三个列表的列标题，完成时才写入配置
            ObservableCollection<ParaListModifyData> names = (win.DataContext as ParaListModifyViewModel).ParaModifyData;
            // Entry i of the dialog data is paired with the column at display index i + 3, so the
            // first three entries map to the common list and the two defined lists.
            for (int i = 0; i < names.Count; i++)
            {
                names[i].ParagroupName = this.ParaCfgGrid.ColumnFromDisplayIndex(i + 3).Header as string;
            }
            // Headers change only on a true result and only in the grid. They reach the settings
            // on the next Finish, where IsCfgChanged sees them differ from the stored names.
            if (win.ShowDialog() == true)
            {
                for (int i = 0; i < names.Count; i++)
                {
                    this.ParaCfgGrid.ColumnFromDisplayIndex(i + 3).Header = names[i].ParagroupName;
                }
            }
           
        }

        private void QuickParam_Checked(object sender, RoutedEventArgs e)
        {
            // Counts ticks after the new one is applied. With three quick parameters already set,
            // ticking a fourth gives 4, which shows the warning and undoes it; the third tick
            // gives 3 and is kept.
            int checkframes = 0;

            foreach (var item in (this.DataContext as ParamCfgViewModel).ParamCfgOption)
            {
                if (item.InQuickParam == true)
                {
                    checkframes++;
                }
            }

            if (checkframes > 3)
            {

                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "最多设置3个快捷参数！","提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);

                // Undoes the tick on the row whose check box raised the event. When that row cannot
                // be found, falls back to the selected row, which assumes the row order matches
                // ParamCfgOption. With neither, the excess tick stays.
                FrameworkElement source = e.OriginalSource as FrameworkElement;
                ParamCfgModel row = source != null ? source.DataContext as ParamCfgModel : null;
                if (row != null)
                {
                    row.InQuickParam = false;
                }
                else if (this.ParaCfgGrid.SelectedIndex != -1)
                {
                    (this.DataContext as ParamCfgViewModel).ParamCfgOption[this.ParaCfgGrid.SelectedIndex].InQuickParam = false;
                }
            }

        }

        /// <summary>
        /// Toggles one flag of the selected row when the left button is released over a Border in a
        /// cell, so a click beside a check box acts like a click on it. Nothing happens without
        /// both a selected row and a current column.
        /// </summary>
        private void ParaCfgGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.ParaCfgGrid.SelectedItem == null || this.ParaCfgGrid.CurrentColumn == null)
            {
                return;
            }

            // Only a Border as the exact element under the pointer counts; clicks whose original
            // source is any other element are ignored here.
            if (!(e.OriginalSource is Border))
            {
                return;
            }

            ParamCfgModel newchecked = this.ParaCfgGrid.SelectedItem as ParamCfgModel;

            // Maps display index to flag: 1 quick, 2 InBaseParam (the detail set that LoadCfg
            // fills), 3 common list, 4 first defined list, 5 second. Column 0 and any other index
            // fall to default and change nothing.
            switch (this.ParaCfgGrid.CurrentColumn.DisplayIndex)
            {
                case 1:
                    if (newchecked.InQuickParam == true)
                    {
                        newchecked.InQuickParam = false;
                    }
                    else
                    {
                        newchecked.InQuickParam = true;
                    }
                    break;
                case 2:
                    if (newchecked.InBaseParam == true)
                    {
                        newchecked.InBaseParam = false;
                    }
                    else
                    {
                        newchecked.InBaseParam = true;
                    }
                    break;
                case 3:
                    if (newchecked.InCommonList == true)
                    {
                        newchecked.InCommonList = false;
                    }
                    else
                    {
                        newchecked.InCommonList = true;
                    }
                    break;
                case 4:
                    if (newchecked.InDefineList1 == true)
                    {
                        newchecked.InDefineList1 = false;
                    }
                    else
                    {
                        newchecked.InDefineList1 = true;
                    }
                    break;
                case 5:
                    if (newchecked.InDefineList2 == true)
                    {
                        newchecked.InDefineList2 = false;
                    }
                    else
                    {
                        newchecked.InDefineList2 = true;
                    }
                    break;
                default:
                    return;
                
            }

        }




    }
}
