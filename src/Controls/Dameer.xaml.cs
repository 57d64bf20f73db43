/*
 * Date-time picker: _textBox shows and accepts text, _calendar in _popUp replaces only the date
 * part, and both paths go through the Value setter, which rewrites the text and moves the
 * calendar's displayed month.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// 日期时间选择框：文本框显示和输入"yyyy-MM-dd HH:mm"，下拉框(_popUp)中的日历选日期，时分保留
    /// </summary>
    public partial class Dameer : UserControl
    {
        public Dameer()
        {
            InitializeComponent();
        }

        private DateTime? value;
        /// <summary>
        /// 选中的日期时间
        /// </summary>
        public DateTime? Value
        {
            get { return value; }
            set
            {
                this.value = value;
                _textBox.Text = value.HasValue ? value.Value.ToString("yyyy-MM-dd HH:mm") : string.Empty;
                if (value.HasValue)
                {
                    // Changing DisplayDate does not select a date, so it does not raise
                    // SelectedDatesChanged.
                    _calendar.DisplayDate = value.Value;
                }
            }
        }

        /// <summary>
        /// 手输的时间能解析则采用，否则恢复原值
        /// </summary>
        private void _textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            DateTime dt;
            // Parsing uses the current culture; on failure the old value is reassigned, which also
            // restores its formatted text. Seconds that parse are kept even though the text shows
            // only minutes.
            Value = DateTime.TryParse(_textBox.Text, out dt) ? dt : value;
        }

        /// <summary>
        /// 日历选中日期后换掉日期部分并关闭下拉框
        /// </summary>
        private void _calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_calendar.SelectedDate.HasValue)
            {
                // Keeps the time of day: a value at 14:30 becomes the picked date at 14:30, and
                // with no value it becomes midnight.
                Value = _calendar.SelectedDate.Value.Date + (value.HasValue ? value.Value.TimeOfDay : TimeSpan.Zero);
                _popUp.IsOpen = false;
            }
        }
    }
}
