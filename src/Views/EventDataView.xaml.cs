/*
 * Code-behind for the event query view, bound to a new EventDataViewModel over the TCP provider.
 * On the first load across the whole application, tracked by a flag on the provider singleton, it
 * runs the view model's initial query, and on every load it writes the selected device and type
 * indexes to app settings. EventOptionSaved turns false when an option or the time changes, and
 * true when a search starts. The time radio buttons keep the last confirmed choice in lastTag, so
 * a cancelled custom-time dialog can restore it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Provider;
using System.Windows.Threading;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for EventDataView.xaml
    /// </summary>
    public partial class EventDataView : UserControl
    {
        public bool EventOptionSaved = true;

        public EventDataView()
        {
            this.InitializeComponent();
            this.DataContext = new ViewModel.EventDataViewModel(Zaltetec.Monitoring.View.Provider.TcpProvider.Instance);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag lives on the singleton, so a second instance of this view skips the initial
            // query.
            if (!Provider.TcpProvider.Instance.bEventViewLoad)
            {
                (this.DataContext as EventDataViewModel).QueryFirstTime();
                Provider.TcpProvider.Instance.bEventViewLoad = true;
            }
            SaveEventOption();
        }

        private bool IsTimeLegal()
        {
           return true;
        }

        public void SaveEventOption()
        {
            ConfigMgr.SetAppSetting("EventSelectDevice", string.Format("{0}", this.selectdevice.SelectedIndex));
            ConfigMgr.SetAppSetting("EventSelectType", string.Format("{0}", this.selecttype.SelectedIndex));
        }

        public void LoadEventOption()
        {
            int selectdex = 0;
            // TryParse leaves 0 when the setting is missing or not a number, so the first item is
            // selected.
            int.TryParse(ConfigMgr.GetAppSetting("EventSelectDevice"), out selectdex);
            this.selectdevice.SelectedIndex = selectdex;

            int selecttex = 0;
            int.TryParse(ConfigMgr.GetAppSetting("EventSelectType"), out selecttex);
            this.selecttype.SelectedIndex = selecttex;
        }

        private void EventOption_Changed(object sender, SelectionChangedEventArgs e)
        {
            EventOptionSaved = false;
        }

        private void Event_Search(object sender, RoutedEventArgs e)
        {
            (this.DataContext as EventDataViewModel).StopCommand = false;//查询正在进行中,可以被中止
            EventOptionSaved = true;
            if (!IsTimeLegal())
            {
                ViewModel.MainWindowViewModel.ShowMessageBox(
              Application.Current.MainWindow,
              "开始时间必须早于结束时间！",
             "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                (this.DataContext as EventDataViewModel).StopCommand = true;//查询停止
                // Puts the last saved selections back, so the combo boxes match the settings when
                // the search is refused.
                LoadEventOption();
                return;
            }
            else
                SaveEventOption();
        }
        #region 查询时间段操作
        private void DateTimePicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            EventOptionSaved = false;
        }

        private void UserDefine_QueryTime(object sender, RoutedEventArgs e)
        {
            (this.DataContext as EventDataViewModel).CancelUserDefine = false;//用户未取消设置
            var timerange = new UserDefineTimeRange(UserDefineTime) { Owner = App.Current.MainWindow };
            // On cancel, the radio button named by lastTag is checked again, undoing the click
            // that opened the dialog; tags "0" to "3" map to one day, one week, one month and
            // user-defined.
            if (timerange.ShowDialog() == false)
            {
                (this.DataContext as EventDataViewModel).CancelUserDefine = true;
                switch (lastTag)
                {
                    case "0":
                        RadioOneDay.IsChecked = true;
                        break;
                    case "1":
                        RadioOneWeek.IsChecked = true;
                        break;
                    case "2":
                        RadioOneMonth.IsChecked = true;
                        break;
                    case "3":
                        RadioUserDefine.IsChecked = true;
                        break;
                    default:
                        break;
                }
            }
            else//确定记忆
            {
                // Only a confirmed dialog moves lastTag to this button's tag.
                lastTag = (e.Source as RadioButton).Tag as string;

            }
        }

        /// <summary>
        /// Defaults to "3", the user-defined button.
        /// </summary>
        string lastTag = "3";
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            lastTag = (e.Source as RadioButton).Tag as string;
        }

        private void UserDefineTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var timerange = new UserDefineTimeRange(UserDefineTime) { Owner = App.Current.MainWindow };
            // Clicking the time text box reopens the range dialog, and only a confirmed dialog
            // sends the box's text to the view model.
            if (timerange.ShowDialog() == true)
            {
                (this.DataContext as EventDataViewModel).OnUserDefine((sender as TextBox).Text);
            }
        }
        #endregion
        private void Button_Test(object sender, RoutedEventArgs e)
        {
            this.EventDataGrid.ScrollIntoView(this.EventDataGrid.Items[100]);
        }

        /// <summary>
        /// Checks the user-defined option and shows the given span text directly, without opening
        /// the dialog or changing lastTag.
        /// </summary>
        public void SetFirstTimeSpan(string str)
        {
            this.RadioUserDefine.IsChecked = true;
            this.UserDefineTime.Text = str;
        }

    }
}
