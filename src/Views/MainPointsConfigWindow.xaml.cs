/*
 * Dialog for choosing which data points a fan shows. It runs in one of two modes set through
 * bCfgMode before it opens: main points, limited to three, or detail points with select-all and
 * invert buttons. It binds to the shared TcpProvider instance. On load it preselects the points
 * whose indexes are stored as a comma-separated list in an application setting, chosen by mode and
 * server type. OK and cancel only set DialogResult, and reading the selection is left to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// MainPointsConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainPointsConfigWindow : Window
    {
        #region 成员
        /// <summary>
        /// Stored as a byte and compared against the CfgMode values by casting. Any value other
        /// than 0 or 1 loads no setting, so nothing is preselected.
        /// </summary>
        public byte bCfgMode = (byte)CfgMode.MainPointCfg;    //CfgMode.MainPointCfg
        #endregion

        #region 枚举
        public enum CfgMode : byte
        { 
            MainPointCfg = 0,
            DetailPointCfg = 1,
        }
        #endregion
        public MainPointsConfigWindow()
        {
            this.InitializeComponent();
            this.DataContext = TcpProvider.Instance;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        /// <summary>
        /// 全选
        /// </summary>
        private void AllSelect_Click(object sender, RoutedEventArgs e)
        {
            FanSel.SelectedItems.Clear();
            foreach (var item in FanSel.Items)
            {
                FanSel.SelectedItems.Add(item);
            }
        }
        /// <summary>
        /// 反选
        /// </summary>
        private void ReverseSelect_Click(object sender, RoutedEventArgs e)
        {
            // Items are added and removed while enumerating Items, not SelectedItems, so the
            // collection the loop walks does not change.
            foreach (var item in FanSel.Items)
            {
                if (FanSel.SelectedItems.Contains(item))
                {
                    FanSel.SelectedItems.Remove(item);
                }
                else
                {
                    FanSel.SelectedItems.Add(item);
                }
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FanSel.SelectedItems.Clear();

            string point = "";
            if (bCfgMode == (byte)CfgMode.MainPointCfg)
            {
                // A null server type is treated as SingleDFIG, the same as any unlisted type.
                switch (TcpProvider.Instance.PresentServerType??ServerType.SingleDFIG)
                {
                    case ServerType.SingleDFIG:
                        point = ConfigMgr.GetAppSetting("MainPoints");
                        break;
                    case ServerType.SingleFullPower:
                        point = ConfigMgr.GetAppSetting("FPMainPoints");
                        break;
                    case ServerType.SingleSolar:
                        point = ConfigMgr.GetAppSetting("SolarMainPoints");
                        break;
                    default:
                        point = ConfigMgr.GetAppSetting("MainPoints");
                        break;
                }
                AllSelect.Visibility = Visibility.Collapsed;
                ReverseSelect.Visibility = Visibility.Collapsed;
            }
            else if (bCfgMode == (byte)CfgMode.DetailPointCfg)
            {
                switch (TcpProvider.Instance.PresentServerType ?? ServerType.SingleDFIG)
                {
                    case ServerType.SingleDFIG:
                        // Setting keys are looked up exactly as written, so they must match the
                        // names in the application settings.
                        point = ConfigMgr.GetAppSetting("DeatilPoints");
                        break;
                    case ServerType.SingleFullPower:
                        point = ConfigMgr.GetAppSetting("FPDeatilPoints");
                        break;
                    case ServerType.SingleSolar:
                        point = ConfigMgr.GetAppSetting("SolarDeatilPoints");
                        break;
                    default:
                        point = ConfigMgr.GetAppSetting("DeatilPoints");
                        break;
                }
                Title = "设置详细信息数据点";
                AllSelect.Visibility = Visibility.Visible;
                ReverseSelect.Visibility = Visibility.Visible;
            }
            // Example: a setting of "0,4,x" preselects the items at indexes 0 and 4 of
            // PointNameList, and entries that do not parse as integers are skipped.
            var points = point.Split(',');
            int idx = 0;

            foreach (string sp in points)
            {
                if (int.TryParse(sp, out idx))
                {
                    FanSel.SelectedItems.Add(TcpProvider.Instance.PointNameList.ElementAt(idx));
                }
            }
        }

        private void MainPoint_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (bCfgMode == (byte)CfgMode.MainPointCfg)
            {
                // Only the item at position 3, the fourth in selection order, is removed, so the
                // first three chosen stay; detail mode has no limit.
                if (FanSel.SelectedItems.Count > 3)
                {
                    FanSel.SelectedItems.RemoveAt(3);
                    MainWindowViewModel.ShowMessageBox(System.Windows.Application.Current.MainWindow, "最多设置三个主数据点！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                }
            }
        }
    }
}
