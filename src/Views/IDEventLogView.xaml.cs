/*
 * Window code-behind that drives the DiagnosisDetailsWindowViewModel held in its DataContext.
 * GetEventLog clears the view model's log and then reloads it. SetScroll finds the grid row whose
 * Index equals FaultTimeIndex, then selects it and scrolls it into view. Both cast the
 * DataContext, so it must hold that view model before either is called.
 */
using System.Windows;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// IDEventLogView.xaml 的交互逻辑：诊断故障前后的事件日志
    /// </summary>
    public partial class IDEventLogView : Window
    {
        public IDEventLogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 清空上次的事件日志后查询故障前后10分钟的事件
        /// </summary>
        public void GetEventLog()
        {
            (this.DataContext as DiagnosisDetailsWindowViewModel).CleanEventLog();
            (this.DataContext as DiagnosisDetailsWindowViewModel).GetEventLog();
        }

        /// <summary>
        /// 选中故障时刻的事件并滚动到该行
        /// </summary>
        public void SetScroll()
        {
            // Only the first matching row is selected. If no row matches, including when the grid
            // has no items yet, selection and scroll position stay as they were.
            foreach (AlarmModel alarm in EventLogGrid.Items)
            {
                if (alarm.Index == (this.DataContext as DiagnosisDetailsWindowViewModel).FaultTimeIndex)
                {
                    EventLogGrid.SelectedItem = alarm;
                    EventLogGrid.ScrollIntoView(alarm);
                    break;
                }
            }
        }
    }
}
