/*
 * Dialog for choosing a time range that is read from, and written back to, a caller's TextBox as
 * "start 到 end" or "start 到 当前时间". The constructor parses the box's text to preselect either the
 * fixed-range option (timeany, with timefrom and timeto) or the until-now option (timetonow, with
 * nowtimefrom). The OK handler validates the choice and writes the formatted text back before
 * closing. The remaining handlers open or close the three picker pop-ups, closing the others
 * whenever one is toggled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// UserDefineTimeRange.xaml 的交互逻辑
    /// </summary>
    public partial class UserDefineTimeRange : Zaltetec.Monitoring.Controls.Dazzle.DazzleWindow
    {
        /// <summary>
        /// The caller's box is kept so that TimeSelect_Finish can write the chosen range back into
        /// it.
        /// </summary>
        private TextBox textbox;

        public UserDefineTimeRange(TextBox txtbox)
        {
            InitializeComponent();
            textbox = txtbox;

            string oldvalue = txtbox.Text;
            int mid = oldvalue.IndexOf("到");
            if (mid == -1)  // 用户输入的时间格式错误
            {
                // Text without the separator gets defaults: the last 24 hours for the fixed range,
                // and a start one day back for the until-now option.
                timefrom.Value = DateTime.Now - TimeSpan.FromDays(1);
                timeto.Value = DateTime.Now;
                nowtimefrom.Value = DateTime.Now - TimeSpan.FromDays(1);
            }
            else
            {
                #region 输入的时间格式正确
                // 取到左边的数字
                string subl = oldvalue.Substring(0, mid - 1);
                //取到右边的数字
                string subr = mid + 2 <= oldvalue.Length ? oldvalue.Substring(mid + 2, oldvalue.Length - mid - 2) : string.Empty;
                // subl drops the character before the separator and subr skips the one after it,
                // matching the spaces the OK handler writes. For example, in a 35-character text
                // written by that handler, mid is 17, subl is characters 0–15 and subr is
                // characters 19–34.
                DateTime dtl = DateTime.Now;
                DateTime dtr = DateTime.Now;
                // The until-now option is recognised only by an exact match after the separator.
                // Its fixed-range pickers still receive defaults, so switching to the fixed range
                // starts from the last 24 hours.
                if (subr == "当前时间")
                {
                    timetonow.IsChecked = true;
                    timefrom.Value = DateTime.Now - TimeSpan.FromDays(1);
                    timeto.Value = DateTime.Now;
                    if (DateTime.TryParse(subl, out dtl))
                    {
                        nowtimefrom.Value = dtl;
                    }
                    else
                    {
                        // On a parse failure the constructor shows a warning and returns early, so
                        // the window is still built with only the values set up to this point.
                        MainWindowViewModel.ShowMessageBox(this, "时间格式错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                        return;
                    }
                }
                else
                {
                    timeany.IsChecked = true;
                    nowtimefrom.Value = DateTime.Now - TimeSpan.FromDays(1);
                    if (DateTime.TryParse(subl, out dtl))
                    {
                        timefrom.Value = dtl;
                    }
                    else
                    {
                        MainWindowViewModel.ShowMessageBox(this, "时间格式错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                        return;
                    }
                    // If the start parses but the end does not, timefrom keeps the parsed start
                    // and this constructor never assigns timeto.
                    if (DateTime.TryParse(subr, out dtr))
                    {
                        timeto.Value = dtr;
                    }
                    else
                    {
                        MainWindowViewModel.ShowMessageBox(this, "时间格式错误！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning, false);
                        return;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 点击确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeSelect_Finish(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value throws if the state is null. The options are tested in order, so the
            // fixed range takes priority if both are checked.
            if (timeany.IsChecked.Value)
            {
                // An equal start and end is rejected too, so the range is never empty; the early
                // return keeps the dialog open for correction.
                if (timefrom.Value.Value >= timeto.Value.Value)
                {
                    Zaltetec.Monitoring.View.ViewModel.MainWindowViewModel.ShowMessageBox(this, "开始时间必须早于结束时间！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);                   
                    return;
                }
                // The text is written in exactly the layout the constructor parses, with single
                // spaces around the separator, so reopening the dialog restores this selection.
                textbox.Text = timefrom.Value.Value.ToString("yyyy-MM-dd HH:mm") + " 到 " + timeto.Value.Value.ToString("yyyy-MM-dd HH:mm");
            }
            else if (timetonow.IsChecked.Value)
            {
                // The end of the range is the moment of clicking, so a start at or after the
                // current time is refused.
                if (nowtimefrom.Value.Value >= DateTime.Now)
                {
                    Zaltetec.Monitoring.View.ViewModel.MainWindowViewModel.ShowMessageBox(this, "开始时间必须早于结束时间！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                    return;
                }
                textbox.Text = nowtimefrom.Value.Value.ToString("yyyy-MM-dd HH:mm") + " 到 当前时间";
            }
            else
            {
                Zaltetec.Monitoring.View.ViewModel.MainWindowViewModel.ShowMessageBox(this, "请选择一个时间段！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                return;
            }
            // Setting DialogResult closes the window and reports success to the ShowDialog caller;
            // each early return above skips this, so the dialog stays open.
            DialogResult = true;
        }

        /// <summary>
        /// 点击取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeSelect_Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        
        /// <summary>
        /// 简约版按钮点击退出按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            // The exit button of the simplified layout cancels the same way as the Cancel button.
            DialogResult = false;
        }
        /// <summary>
        /// 当点击指定关闭下拉菜单时间菜单的显示状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DazzleWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse down that reaches the window closes all three picker pop-ups.
            if (timefrom._popUp.IsOpen)
            {
                timefrom._popUp.IsOpen = false;
            }
            if (timeto._popUp.IsOpen)
            {
                timeto._popUp.IsOpen = false;
            }
            if (nowtimefrom._popUp.IsOpen)
            {
                nowtimefrom._popUp.IsOpen = false;
            }
        }


        /// <summary>
        /// 打开开始时间菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timefromopen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (timefrom._popUp.IsOpen)
            {
                timefrom._popUp.IsOpen = false;
            }
            else
            {
                // The start picker opens only while the fixed-range option is checked, but a
                // second click closes it in either state.
                if (timeany.IsChecked == true)
                {
                    timefrom._popUp.IsOpen = true;
                }
            }
            // Opening or closing one picker also closes the other two.
            if (timeto._popUp.IsOpen)
            {
                timeto._popUp.IsOpen = false;
            }
            if (nowtimefrom._popUp.IsOpen)
            {
                nowtimefrom._popUp.IsOpen = false;
            }
            // Marking the event handled keeps this mouse down from bubbling to the window's
            // MouseDown handler, which would otherwise close the pop-up that was just opened.
            e.Handled = true;
        }

        /// <summary>
        /// 打开结束时间菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timetoopen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (timeto._popUp.IsOpen)
            {
                timeto._popUp.IsOpen = false;
            }
            else
            {
                if (timeany.IsChecked == true)
                {
                    timeto._popUp.IsOpen = true;
                }
            }
            if (timefrom._popUp.IsOpen)
            {
                timefrom._popUp.IsOpen = false;
            }
            if (nowtimefrom._popUp.IsOpen)
            {
                nowtimefrom._popUp.IsOpen = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// 打开近期时间菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nowtimefromopen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (nowtimefrom._popUp.IsOpen)
            {
                nowtimefrom._popUp.IsOpen = false;
            }

            else
            {
                // This mirrors the handlers above, but it is gated on the until-now option
                // instead.
                if (timetonow.IsChecked == true)
                {
                    nowtimefrom._popUp.IsOpen = true;
                }
            }
            if (timefrom._popUp.IsOpen)
            {
                timefrom._popUp.IsOpen = false;
            }
            if (timeto._popUp.IsOpen)
            {
                timeto._popUp.IsOpen = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the fixed-range option closes its two pickers, so no pop-up stays open for an
        /// option that is no longer active.
        /// </summary>
        private void timeany_Unchecked(object sender, RoutedEventArgs e)
        {
            if (timefrom._popUp.IsOpen)
            {
                timefrom._popUp.IsOpen = false;
            }
            if (timeto._popUp.IsOpen)
            {
                timeto._popUp.IsOpen = false;
            }
        }

        private void timetonow_Unchecked(object sender, RoutedEventArgs e)
        {
            // Leaving the until-now option closes its single picker for the same reason.
            if (nowtimefrom._popUp.IsOpen)
            {
                nowtimefrom._popUp.IsOpen = false;
            }
        }

        private void DazzleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The start picker opens as soon as the window loads, whichever option the constructor
            // selected.
            timefrom._popUp.IsOpen = true;
        }
    }
}
