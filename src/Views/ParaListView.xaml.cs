/*
 * A parameter list view backed by its own ParaListViewModel over the shared TcpProvider. On its
 * first Loaded it builds three named point lists, a default one and two custom ones, from
 * configuration. For each list, the current server type picks which setting holds the point
 * indexes. It makes the default list the selected one and hands all three to the view model. Radio
 * buttons set the view model's display filter mode, and a double click on a fan asks the view
 * model to open it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// ParaListView.xaml 的交互逻辑
    /// </summary>
    public partial class ParaListView : UserControl
    {
        /// <summary>
        /// Loaded fires again whenever the control re-enters the visual tree; this flag keeps the
        /// lists from being rebuilt and the selection reset each time.
        /// </summary>
        bool bFirstRun = false;
        public ParaListView()
        {
            InitializeComponent();
            // Each view gets a fresh view model, unlike AdapterViewTable, which shares a
            // singleton.
            this.DataContext = new ParaListViewModel(TcpProvider.Instance);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!bFirstRun)
            {
                //定义切换项
                ObservableCollection<DisplayList> dlist = new ObservableCollection<DisplayList>();
                DisplayList d = new DisplayList();

                //默认的
                d.Name = ConfigMgr.GetAppSetting("DefaultHeaderName");
                string str = "";
                // Full-power and solar servers read prefixed keys; SingleDFIG and any other server
                // type fall back to the plain DefaultParamList key.
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        str = ConfigMgr.GetAppSetting("DefaultParamList");
                        break;
                    case ServerType.SingleFullPower:
                        str = ConfigMgr.GetAppSetting("FPDefaultParamList");
                        break;
                    case ServerType.SingleSolar:
                        str = ConfigMgr.GetAppSetting("SolarDefaultParamList");
                        break;
                    default:
                        str = ConfigMgr.GetAppSetting("DefaultParamList");
                        break;
                }

                // The setting is a comma-separated list of indexes into pointNames, kept in order;
                // for example "3,x,7" adds points 3 and 7 and skips x. An index listed twice is
                // added twice.
                string[] indexs = str.Split(',');
                int index = 0;
                foreach (string i in indexs)
                {
                    if (int.TryParse(i, out index))
                    {
                        d.Points.Add((this.DataContext as ParaListViewModel).pointNames[index]);
                    }
                }
                // The default list is first in dlist and is made the selected list below, before
                // the collection is assigned.
                dlist.Add(d);//默认的,标题需要配置文件修改为实时
                
                //因为combox显示的是item里面的name, 所以combobox在dataContext改变时会修改默认选中项
                (this.DataContext as ParaListViewModel).SelectedpointName = d;; 
                

                //第一个自定义列表
                d = new DisplayList();
                d.Name = ConfigMgr.GetAppSetting("DefineHeaderName1");
                string str1 = "";
                // Same key choice as for the default list, with DefineParamList1 and its FP and
                // Solar prefixed variants.
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        str1 = ConfigMgr.GetAppSetting("DefineParamList1");
                        break;
                    case ServerType.SingleFullPower:
                        str1 = ConfigMgr.GetAppSetting("FPDefineParamList1");
                        break;
                    case ServerType.SingleSolar:
                        str1 = ConfigMgr.GetAppSetting("SolarDefineParamList1");
                        break;
                    default:
                        str1 = ConfigMgr.GetAppSetting("DefineParamList1");
                        break;
                }

                // Parsed the same way as the default list: entries that are not integers are
                // skipped and the order is kept.
                string[] indexs1 = str1.Split(',');
                int index1 = 0;
                foreach (string i in indexs1)
                {
                    if (int.TryParse(i, out index1))
                    {
                            d.Points.Add((this.DataContext as ParaListViewModel).pointNames[index1]);
                    }
                }
                dlist.Add(d);

                //第二个自定义列表
                d = new DisplayList();
                d.Name = ConfigMgr.GetAppSetting("DefineHeaderName2");
                string str2 = "";
                // Same pattern again with the DefineParamList2 keys.
                switch (TcpProvider.Instance.PresentServerType)
                {
                    case ServerType.SingleDFIG:
                        str2 = ConfigMgr.GetAppSetting("DefineParamList2");
                        break;
                    case ServerType.SingleFullPower:
                        str2 = ConfigMgr.GetAppSetting("FPDefineParamList2");
                        break;
                    case ServerType.SingleSolar:
                        str2 = ConfigMgr.GetAppSetting("SolarDefineParamList2");
                        break;
                    default:
                        str2 = ConfigMgr.GetAppSetting("DefineParamList2");
                        break;
                }
                // An empty setting splits into one empty entry, which fails TryParse, so the list
                // simply stays empty.
                string[] indexs2 = str2.Split(',');
                int index2 = 0;
                foreach (string i in indexs2)
                {
                    if (int.TryParse(i, out index2))
                    {
                            d.Points.Add((this.DataContext as ParaListViewModel).pointNames[index2]);
                    }
                }
                dlist.Add(d);

                (this.DataContext as ParaListViewModel).SelectedpointNames = dlist;

                // The flag is set only after all three lists have been handed to the view model.
                bFirstRun = true;
            }
        }

        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        

        /// <summary>
        /// With no DataContext nothing happens; otherwise all points are shown.
        /// </summary>
        private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {

            }
            else
                (this.DataContext as ParaListViewModel).SelectedDisplayMode = DisplayMode.All;
        }

        /// <summary>
        /// These handlers map the other radio buttons to Normal, Warn, Alarm, Stop and CommFail,
        /// and the last one to WarnStop.
        /// </summary>
        private void RadioButton_Checked_2(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ParaListViewModel).SelectedDisplayMode = DisplayMode.Normal;
        }

        private void RadioButton_Checked_3(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ParaListViewModel).SelectedDisplayMode = DisplayMode.Warn;
        }

        private void RadioButton_Checked_4(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ParaListViewModel).SelectedDisplayMode = DisplayMode.Alarm;
        }

        private void RadioButton_Checked_5(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ParaListViewModel).SelectedDisplayMode = DisplayMode.Stop;
        }

        private void RadioButton_Checked_6(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ParaListViewModel).SelectedDisplayMode = DisplayMode.CommFail;
        }

        private void RadioButon_Checked(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ParaListViewModel).SelectedDisplayMode = DisplayMode.WarnStop;
        }

        /// <summary>
        /// No parameter is passed; OnOpenFan receives null.
        /// </summary>
        private void Fan_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as ParaListViewModel).OnOpenFan(null);
        }

        

        

    }
    
}
