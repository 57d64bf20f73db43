using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Util;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// DetailPointsConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DetailPointsConfigWindow : Window
    {
        public DetailPointsConfigWindow()
        {
            this.InitializeComponent();

            // DataContext is set first so the ListBox's PointNameList binding can supply the items
            // that get selected below.
            this.DataContext = TcpProvider.Instance;
            this.DetailSel.SelectedItems.Clear();
            // The key is spelled "DeatilPoints". Its value is a comma-separated list of indexes
            // into PointNameList, where non-numeric and out-of-range entries are skipped.
            string s = ConfigMgr.GetAppSetting("DeatilPoints");
            string[] sp = s.Split(',');
            int i = 0;
            foreach (string k in sp)
            {
                if (int.TryParse(k, out i) && i >= 0 && i < TcpProvider.Instance.PointNameList.Count())
                {
                    DetailSel.SelectedItems.Add(TcpProvider.Instance.PointNameList.ElementAt(i));
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes with true, and the caller reads the selection from DetailSel.
            this.DialogResult = true;
        }
    }
}
