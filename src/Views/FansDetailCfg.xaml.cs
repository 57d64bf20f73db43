/*
 * Code-behind for a panel that edits the device list and farm name of a wind farm, checks the
 * edits and sends them to the server. A press of Set runs the view model's checks in a fixed order
 * and then picks a path from IsCfgChanged. A value of 1 sends only the farm name through
 * BeginEditWFName. A value of 2 sends the device list through SendChangedToServer, and when the
 * name also changed, EditWFComplete chains into that send so that Set_Complete reports both
 * results. The fields settype and setwfnamesuccess carry the chosen path and the result of the
 * name step from one async callback to the next. Editing handlers enable Set and Reset only on an
 * internal server, a 30-second timer reloads the adapter types while the control is shown, and CSV
 * export and import carry each row's number, enabled flag, name and IP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.Remoting.Messaging;

using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Provider;

using Microsoft.Win32;
using System.IO;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// FansDetailCfg.xaml 的交互逻辑
    /// </summary>
    public partial class FansDetailCfg : UserControl
    {
        #region 构造函数
        public FansDetailCfg()
        {
            InitializeComponent();

            // 设置数据模型
            this.DataContext = FansDetailCfgViewModel.Instance;

            //禁用风场、风机设备配置
            this.SetButton.IsEnabled = false;
            // Both buttons start disabled, and only the edit handlers below turn them on, after a
            // change the view model reports or a click on the enable column.
            this.ResetButton.IsEnabled = false;

            //只有内部服务器才允许用户修改
            if (!TcpProvider.Instance.IsInternalServer)
            {
                // On a server that is not internal, the required-field markers are hidden and the
                // farm-name box becomes read-only, unfocusable and shows an arrow cursor. Every
                // change handler below also returns early in this case.
                this.NameMustWrite.Visibility = Visibility.Collapsed;
                this.IpMustWrite.Visibility = Visibility.Collapsed;
                this.WFNameMustWrite.IsReadOnly = true;
                this.WFNameMustWrite.Focusable = false;
                this.WFNameMustWrite.Cursor = Cursors.Arrow;
            }
        }
        #endregion

        #region 枚举
        /// <summary>
        /// Created once on the first load and then reused. Unloaded stops it and each later Loaded
        /// starts it again, so the refresh runs only while the control is loaded.
        /// </summary>
        DispatcherTimer cfgRefreshTimer;

        /// <summary>
        /// Guards the one-time setup in UserControl_Loaded, because a UserControl can be loaded
        /// again after it has been unloaded.
        /// </summary>
        private bool cfgLoaded = false;
        /// <summary>
        /// The Set path in progress: 0 is farm name only, 1 is device list only, 2 is both, and -1
        /// holds before the first Set. The async callbacks read it to choose their messages and
        /// whether to continue.
        /// </summary>
        private int settype = -1;
        /// <summary>
        /// Result of the farm-name step: true on success, false on failure, null before any
        /// attempt. When settype is 2, Set_Complete combines it with the device result into a
        /// single message.
        /// </summary>
        bool? setwfnamesuccess = null;
        #endregion


        /// <summary>
        /// 第一次加载时读取配置；显示期间定时重新读取
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the first load creates the timer and loads the adapter types. Later loads just
            // restart the existing timer.
            if (!cfgLoaded)
            {
                (this.DataContext as FansDetailCfgViewModel).LoadProverFantype();
                cfgRefreshTimer = new DispatcherTimer();
                cfgRefreshTimer.Interval = TimeSpan.FromSeconds(30);
                cfgRefreshTimer.Tick += timer_Tick;
                cfgLoaded = true;
            }
            cfgRefreshTimer.Start();
        }


        #region 界面事件处理
       

        /// <summary>
        /// 按钮事件 - 设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private bool SwitchPageEnable = false;
        private bool SwitchBigPage = false;
        private int SwitchIndex = 0;
        /// <summary>
        /// Checks stop at the first failure with a warning and, where a row is at fault, select
        /// that row. The order is: at least one device enabled, no empty names or IPs, legal IPs
        /// and lengths, then no duplicates. After that the method dispatches on IsCfgChanged.
        /// </summary>
        private void FansCfg_Set(object sender, RoutedEventArgs e)
        {
            FansDetailCfgViewModel vm = this.DataContext as FansDetailCfgViewModel;

            if (vm.AllFanDisable())
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "请至少启用一台风机！", "提示",
                                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // HasEmptyCfg returns -1 for an empty farm name, -2 when nothing is empty, and
            // otherwise the index of the first row with an empty name or IP, which the grid then
            // selects.
            int index = vm.HasEmptyCfg();
            if (index == -1)
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "设置失败：风场名称不能为空！", "提示",
                                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else if (index != -2)
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "设置失败：设备名称、设备IP不能为空！", "提示",
                                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                this.FansDetailCfgGrid.SelectedIndex = index;
                return;
            }

            // Read before the validity checks, because the device-name length check and both
            // duplicate checks below block Set only when the device list itself changed (judge1 ==
            // 2).
            int judge1 = vm.IsCfgChanged();

            // HasILegalCfg encodes its result: 1000 plus a row index for a bad IP (1003 selects
            // row 3), -1 for a farm-name problem, -2 for none, and a plain row index for a device
            // name that is too long.
            int index2 = vm.HasILegalCfg();
            if (index2 >= 1000)
            {
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "设置失败：设备IP不合法！", "提示",
                                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                this.FansDetailCfgGrid.SelectedIndex = index2 - 1000;
                return;
            }
            else if (index2 == -1)
            {
                // The farm-name length error is raised only if the name was actually edited.
                if (vm.IsWfNameChanged())
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "设置失败：风场名称长度过长！", "提示",
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                
            }
            else if (index2 != -2)
            {
                if (judge1 == 2)
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "设置失败：设备名称长度过长！", "提示",
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    this.FansDetailCfgGrid.SelectedIndex = index2;
                    return;
                }
            }

            // HasRepeatCfg uses the same encoding: 1000 plus a row index for a duplicate IP, a
            // plain row index for a duplicate name, and -2 for none.
            int index3 = vm.HasRepeatCfg();
            if (index3 >= 1000)
            {
                if (judge1 == 2)
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "设置失败：多个设备IP重复！", "提示",
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    this.FansDetailCfgGrid.SelectedIndex = index3 - 1000;
                    return;
                }
            }
            else if (index3 != -2)
            {
                if (judge1 == 2)
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "设置失败：多个设备名称重复！", "提示",
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    this.FansDetailCfgGrid.SelectedIndex = index3;
                    return;
                }
            }

            //修改风电场名称
            if (judge1 == 1)
            {
                
                // With settype 0, EditWFComplete reports the name result itself and does not go on
                // to a device send.
                settype = 0;

                try
                {
                    BeginEditWFName(vm);
                }
                catch (Exception ex)
                {
                    // Only a synchronous failure while sending the name lands here. Replies from
                    // the server are judged later in EditWFComplete.
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "修改场站名失败！", "提示",
                                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else if (judge1 == 2)
            {
                // InitProductControlFans runs before the trend check here, and again in the
                // callbacks before each chained device send.
                vm.InitProductControlFans();
                // While a realtime trend is running, the fan ids it plots are gathered without
                // duplicates from Pointlist1, and also from Pointlist2 when the second trend is
                // enabled.
                if (TrendView2Model.Instance.Mode != RealtimeTrendMode.Stop)
                {
                    List<string> fans = new List<string>();
                    if (TrendView2Model.Instance.Trend2Enable)
                    {
                        foreach(var temp in TrendView2Model.Instance.Pointlist1)
                        {
                            if (!fans.Contains(temp.Fan.Fanid.ToString()))
                            {
                                fans.Add(temp.Fan.Fanid.ToString());
                            }
                        }
                        foreach (var temp in TrendView2Model.Instance.Pointlist2)
                        {
                            if (!fans.Contains(temp.Fan.Fanid.ToString()))
                            {
                                fans.Add(temp.Fan.Fanid.ToString());
                            }
                        }
                    }
                    else
                    {
                        foreach (var temp in TrendView2Model.Instance.Pointlist1)
                        {
                            if (!fans.Contains(temp.Fan.Fanid.ToString()))
                            {
                                fans.Add(temp.Fan.Fanid.ToString());
                            }
                        }
                    }
                    // Rows are matched by comparing each fan id string with the row's Number. If a
                    // plotted device is being disabled, the user must confirm: OK stops the trend
                    // once and leaves the loop, and Cancel abandons the whole Set before anything
                    // is sent.
                    foreach (FansDetailCfgModel enity in (this.DataContext as FansDetailCfgViewModel).FansDetailData)
                    {
                        if (fans.Contains(enity.Number) && (enity.IsEnable == false))
                        {
                            //如果确实需要关闭配置中指定的风机，提示
                            bool? jj = MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "该操作将导致趋势图停止运行，是否继续？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                            if (jj == true)
                            {
                                TrendView2Model.Instance.OnStop(null);
                                break;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }

                // When both the list and the name changed, the name is sent first and
                // EditWFComplete chains the device send. If the name send throws here, only
                // setwfnamesuccess is set to false and no device send is started.
                if (vm.IsWfNameChanged())
                {
                    //配置列表变化了且场站名变化了
                    settype = 2;
                    try
                    {
                        BeginEditWFName(vm);
                    }
                    catch (Exception ex)
                    {
                        setwfnamesuccess = false;
                    }
                }
                else
                {
                    //趋势图的配置并不是每时每刻与设置值一样的,而是定时的趋势图配置与设置值一样.
                    
                    //配置列表变化了且场站名没有变化
                    settype = 1;
                    // SendChangedToServer runs on a thread-pool thread through the delegate's
                    // BeginInvoke, which keeps the UI responsive. Set_Complete receives its bool
                    // and clears IsBusy.
                    Func<bool> d = new Func<bool>(vm.SendChangedToServer);    
                    vm.IsBusy = true;
                    d.BeginInvoke(new AsyncCallback(Set_Complete), null);    
                }

            }
            else
            {
                // Reached when IsCfgChanged returns neither 1 nor 2, meaning there is nothing to
                // send.
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "当前配置与服务器一致！", "提示",
                                                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// 发送场站名称，应答在EditWFComplete中处理
        /// </summary>
        private void BeginEditWFName(FansDetailCfgViewModel vm)
        {
            // SendWFName returns the index of the request message. That index is the key for the
            // wait in SearchRespInList and is also passed as async state, so EditWFComplete can
            // find the replies in ResponseList.
            uint msgidx = (uint)vm.SendWFName();
            Func<uint, bool> d = new Func<uint, bool>(CldTcpProvider.Instance.SearchRespInList);
            vm.IsBusy = true;
            d.BeginInvoke(msgidx, new AsyncCallback(EditWFComplete), msgidx);
        }

        /// <summary>
        /// 修改风电场完成时的回调函数
        /// </summary>
        /// <param name="itfAR"></param>
        private void EditWFComplete(IAsyncResult itfAR)
        {
            // EndInvoke has to be called on the original delegate, recovered through AsyncResult,
            // to get the bool from SearchRespInList and to complete the async call.
            AsyncResult ar = (AsyncResult)itfAR;
            Func<uint, bool> action = (Func<uint, bool>)ar.AsyncDelegate;
            bool result = action.EndInvoke(itfAR);

            // The callback runs on a pool thread, so all view-model and message-box work is
            // marshalled to the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                FansDetailCfgViewModel vm = DataContext as FansDetailCfgViewModel;
                // A true result means replies were found for the message index. A notice of type 1
                // among those replies is treated as a failed name change.
                if (result)
                {
                    foreach (IResponse response in CldTcpProvider.Instance.ResponseList[(uint)ar.AsyncState].ResponseList)
                    {
                        if (response is ST_HWNTP_NEW_NOTICE_MSG)
                        {

                            if ((response as ST_HWNTP_NEW_NOTICE_MSG).nNoticeType == 1)
                            {

                                //修改场站名失败！
                                if (settype == 0)
                                {
                                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "修改场站名失败！", "提示",
                                                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                else if (settype == 2)
                                {
                                    //修改服务器端数据失败！ 由于和之前相应类型不同，需要单独进行处理
                                }
                                setwfnamesuccess = false;

                                // For a name-only change the flow ends here with the busy flag
                                // cleared. Otherwise the device send still goes ahead, and
                                // Set_Complete later reports both outcomes.
                                if (vm.IsCfgChanged() == 1)
                                {
                                    vm.IsBusy = false;
                                }
                                else
                                {
                                    Func<bool> d = new Func<bool>(vm.SendChangedToServer);
                                    vm.InitProductControlFans();
                                    d.BeginInvoke(new AsyncCallback(Set_Complete), null);
                                }
                                return;

                            }

                        }
                    }
                    //修改服务器端数据成功！
                    setwfnamesuccess = true;
                    // Only the name-only path shows its own result. With settype 2, the combined
                    // message comes from Set_Complete.
                    if (settype == 0)
                    {
                        MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "修改场站名成功！", "提示",
                                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    //修改服务器端数据失败！
                    setwfnamesuccess = false;
                    if (settype == 0)
                    {
                        MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "修改场站名失败！", "提示",
                                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                }

                
                // After the replies are handled, a name-only change shows and saves the name and
                // clears the busy flag. Otherwise the device list is sent next, whatever the
                // outcome of the name step.
                if (vm.IsCfgChanged() == 1)
                {
                    vm.ShowWFName();
                    vm.SaveWFName();
                    vm.IsBusy = false;
                }
                else
                {

                    Func<bool> d = new Func<bool>(vm.SendChangedToServer);
                    vm.InitProductControlFans();
                    d.BeginInvoke(new AsyncCallback(Set_Complete), null);
                }
               

            }), new object[] { });

        }
        /// <summary>
        /// 设置完成时的回调函数
        /// </summary>
        /// <param name="itfAR"></param>
        private void Set_Complete(IAsyncResult itfAR)
        {
            // Same EndInvoke pattern as EditWFComplete, here for the bool returned by
            // SendChangedToServer.
            AsyncResult ar = (AsyncResult)itfAR;
            Func<bool> action = (Func<bool>)ar.AsyncDelegate;
            bool SetSucceed = action.EndInvoke(itfAR);

            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                FansDetailCfgViewModel vm = DataContext as FansDetailCfgViewModel;
                if (!SetSucceed)
                {
                    // With settype 2 the message covers both steps. For example, a failed name
                    // followed by a failed send shows both failure lines in one box.
                    if (settype == 2)
                    {
                        if (setwfnamesuccess == true)
                        {
                            MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "修改服务器端数据失败！", "提示",
                                                               MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "修改场站名失败！" + "\n" + "修改服务器端数据失败！", "提示",
                                                               MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "修改服务器端数据失败！", "提示",
                                                               MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    vm.IsBusy = false;
                    SwitchPageEnable = false;
                }
                else
                {
                    // On success the shown and saved copies in the view model are refreshed and
                    // both buttons are disabled again, because the grid now matches the server.
                    vm.ShowFans();
                    vm.SaveCfg();

                    this.SetButton.IsEnabled = false;
                    this.ResetButton.IsEnabled = false;
                    vm.IsBusy = false;
                    StringBuilder sb = new StringBuilder();
                    // For settype 2 the success text pairs the name result with the adapter
                    // result, for example "name failed" followed by "adapter settings succeeded".
                    if (settype == 2)
                    {
                        if (setwfnamesuccess == true)
                        {
                            sb.Append("修改场站名成功！" + "\n" + "修改适配器设置成功！");
                        }
                        else
                        {
                            sb.Append("修改场站名失败！" + "\n" + "修改适配器设置成功！");
                        }
                        
                    }
                    else
                    {
                        sb.Append("修改适配器设置成功！");
                    }
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, sb.ToString(), "提示",
                                                           MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    if (SwitchPageEnable == true)
                    {
                        SwitchPage();
                        SwitchPageEnable = false;
                    }
                }

            }), new object[] { });

        }

        /// <summary>
        /// 按钮事件 - 重置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FansCfg_Reset(object sender, RoutedEventArgs e)
        {
            FansDetailCfgViewModel vm = this.DataContext as FansDetailCfgViewModel;
            // Reloads the saved configuration and the adapter types, which throws away unsent
            // edits, so both buttons go back to disabled.
            vm.LoadCfg();
            vm.LoadProverFantype();

            this.SetButton.IsEnabled = false;
            this.ResetButton.IsEnabled = false;
        }

        /// <summary>
        /// 内容修改事件 - LostFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Name_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 内容修改事件 - LostFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IP_LostFocus(object sender, RoutedEventArgs e)
        {
        }



        private void WFname_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void WFname_Changed(object sender, TextChangedEventArgs e)
        {
            // Edits are acted on only for an internal server. The buttons turn on only when the
            // view model reports that the name differs.
            if (!TcpProvider.Instance.IsInternalServer)
            {
                return;
            }
            FansDetailCfgViewModel vm = this.DataContext as FansDetailCfgViewModel;
            if (vm.IsWfNameChanged())
            {
                this.SetButton.IsEnabled = true;
                this.ResetButton.IsEnabled = true;
            }
        }
        private void Name_Changed(object sender, TextChangedEventArgs e)
        {
            if (!TcpProvider.Instance.IsInternalServer)
            {
                return;
            }
            // Cell edits are attributed to the selected row. With no selection (-1) there is no
            // row to compare.
            if (this.FansDetailCfgGrid.SelectedIndex == -1)
            {
                return;
            }
            FansDetailCfgViewModel vm = this.DataContext as FansDetailCfgViewModel;
            // IsSelectCfgChanged compares only that one row with its saved values.
            if (vm.IsSelectCfgChanged(this.FansDetailCfgGrid.SelectedIndex))
            {
                this.SetButton.IsEnabled = true;
                this.ResetButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same guards and row comparison as Name_Changed, applied to the IP column.
        /// </summary>
        private void IP_Changed(object sender, TextChangedEventArgs e)
        {
            if (!TcpProvider.Instance.IsInternalServer)
            {
                return;

            }
            if (this.FansDetailCfgGrid.SelectedIndex == -1)
            {
                return;
            }
            FansDetailCfgViewModel vm = this.DataContext as FansDetailCfgViewModel;

            if (vm.IsSelectCfgChanged(this.FansDetailCfgGrid.SelectedIndex))
            {
                this.SetButton.IsEnabled = true;
                this.ResetButton.IsEnabled = true;
            }
        }

        //缺陷单1787,解决后，选中或取消风机，设置一次，执行重置一次
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!TcpProvider.Instance.IsInternalServer)
            {
                return;
            }
            // Every click on the enable checkbox turns on both buttons without comparing against
            // the saved state. IsCfgChanged decides at Set time whether anything actually differs.
            this.SetButton.IsEnabled = true;
            this.ResetButton.IsEnabled = true;
        }

        /// <summary>
        /// 隔一段时间重新读取适配器配置
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            FansDetailCfgViewModel vm = this.DataContext as FansDetailCfgViewModel;

            // DispatcherTimer ticks run on the UI thread, so the view model can be used here
            // directly.
            vm.LoadProverFantype();
        }
        private void  SwitchPage()
        {
          
        }
        #endregion


        /// <summary>
        /// 界面关闭时的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with Start in UserControl_Loaded. Loaded runs before Unloaded, so the timer
            // already exists by then.
            cfgRefreshTimer.Stop();
        }

        //缺陷单1787,解决后，选中或取消风机，设置一次，执行重置一次
        private void FansDetailCfgGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //判断CurrentColumn是否为空
            if (this.FansDetailCfgGrid.CurrentColumn == null || this.FansDetailCfgGrid.SelectedItem == null)
            {
                return;
            }

            //实体判断
            if (!(e.OriginalSource is Border))
            {
                return;
            }

            //只有内部服务器才允许用户修改
            if (!TcpProvider.Instance.IsInternalServer)
            {
                return;
            }
            // The guards above ignore clicks with no current cell or selected item, clicks whose
            // source is not a Border, and clicks on a server that is not internal. A remaining
            // click in the column headed by the enable label flips that row's IsEnable directly
            // and turns on both buttons.
            if ("启用" == this.FansDetailCfgGrid.CurrentColumn.Header.ToString())
            {
                FansDetailCfgModel temp = this.FansDetailCfgGrid.SelectedItem as FansDetailCfgModel;
                if (temp.IsEnable)
                {
                    temp.IsEnable = false;
                }
                else
                {
                    temp.IsEnable = true;
                }

                this.SetButton.IsEnabled = true;
                this.ResetButton.IsEnabled = true;

            }

        }


        private void SaveSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Title = "保存";
                dialog.Filter = "*.csv|*.csv";
                // The default file name is built from local time as FanSetting_ followed by year,
                // month and day, an underscore, then hour, minute and second, with each part below
                // 10 zero-padded. For example, hour 9, minute 5 and second 7 give 090507.
                string filename = "FanSetting_";
                filename += DateTime.Now.Year.ToString();
                if (DateTime.Now.Month < 10)
                {
                    filename += "0";
                }
                filename += DateTime.Now.Month.ToString();
                if (DateTime.Now.Day < 10)
                {
                    filename += "0";
                }
                filename += DateTime.Now.Day.ToString();
                filename += "_";
                if (DateTime.Now.Hour < 10)
                {
                    filename += "0";
                }
                filename += DateTime.Now.Hour.ToString();
                if (DateTime.Now.Minute < 10)
                {
                    filename += "0";
                }
                filename += DateTime.Now.Minute.ToString();
                if (DateTime.Now.Second < 10)
                {
                    filename += "0";
                }
                filename += DateTime.Now.Second.ToString();
                filename += ".csv";
                dialog.FileName = filename;
                dialog.RestoreDirectory = true;
                dialog.AddExtension = true;
                if (dialog.ShowDialog() != true)
                {
                    return;
                }

                // FileMode.Create overwrites an existing file. The header row written below is the
                // text LoadSetting_Click looks for.
                FileStream fileStream = new FileStream(dialog.FileName, FileMode.Create);
                StreamWriter writer = new StreamWriter(fileStream, Encoding.UTF8);

                writer.WriteLine("序号,启用,名称,IP");

                var data = (this.DataContext as FansDetailCfgViewModel).FansDetailData;

                foreach (var enity in data)
                {
                    // Fields are written unquoted, one line per row in grid order. IsEnable is
                    // written as True or False, which the loader compares without regard to case.
                    writer.WriteLine("{0},{1},{2},{3}", enity.Number, enity.IsEnable, enity.Name, enity.IpAddr);
                }
                writer.Close();
                fileStream.Close();
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, string.Format("保存成功，路径为：{0}", dialog.FileName), "提示",
                      MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                // Any failure while writing is logged with its message and stack trace, then
                // reported to the user.
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "保存设置失败！", "提示",
                      MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void LoadSetting_Click(object sender, RoutedEventArgs e)
        {
            FileStream fileStream = null;
            StreamReader reader = null;
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Title = "打开";
                dialog.Filter = "*.csv|*.csv";
                dialog.AddExtension = true;
                if (dialog.ShowDialog() != true)
                {
                    return;
                }

                fileStream = new FileStream(dialog.FileName, FileMode.Open);
                reader = new StreamReader(fileStream, Encoding.UTF8);

                string readLine = reader.ReadLine();
                // The first line only has to contain the header text to be accepted as a
                // configuration file.
                if (!readLine.Contains("序号,启用,名称,IP"))
                {
                    MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "文件格式错误：该文件不是正确的适配器配置文件！", "提示",
                                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                var data = (this.DataContext as FansDetailCfgViewModel).FansDetailData;
                // Each data line updates the existing row at index number - 1, so number 1 maps to
                // index 0 and the file cannot add rows. A number out of range, or a line with
                // fewer than four fields, throws and ends in the catch, which closes the streams
                // and reports failure.
                while (!reader.EndOfStream)
                {
                    readLine = reader.ReadLine();
                    string[] readLineArray = readLine.Split(',');
                    int number;
                    // A non-numeric first field stops the import with a format warning. Rows
                    // applied before that line keep their new values.
                    if (!int.TryParse(readLineArray[0], out number))
                    {
                        MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "文件格式错误：该文件不是正确的适配器配置文件！", "提示",
                                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // Any value other than TRUE, in any case, disables the row.
                    if (string.Equals(readLineArray[1], "TRUE", StringComparison.OrdinalIgnoreCase))
                    {
                        data[number - 1].IsEnable = true;
                    }
                    else
                    {
                        data[number - 1].IsEnable = false;
                    }
                    data[number - 1].Name = readLineArray[2];
                    data[number - 1].IpAddr = readLineArray[3];
                }
                reader.Close();
                fileStream.Close();
                // Imported values are not compared with the server copy, so both buttons are
                // enabled and Set runs its checks on the imported data.
                this.SetButton.IsEnabled = true;
                this.ResetButton.IsEnabled = true;
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "装载设置成功！", "提示",
                          MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (fileStream != null)
                { 
                    fileStream.Close();
                }
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                MainWindowViewModel.ShowMessageBox(Application.Current.MainWindow, "装载设置失败！", "提示",
                      MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }



    }
}
