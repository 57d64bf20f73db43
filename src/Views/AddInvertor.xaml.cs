/*
 * Loads the dialog's XAML, and its one button handler closes the dialog with a false result.
 */
using System.Windows;
using Zaltetec.Monitoring.Controls.Dazzle;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// AddInvertor.xaml 的交互逻辑：新增或修改设备的对话框，表单为InverterView
    /// </summary>
    public partial class AddInvertor : DazzleWindow
    {
        /// <summary>
        /// true：新增设备；false：修改当前选中的设备
        /// </summary>
        public bool IsNewCustomer { get; set; }

        public AddInvertor()
        {
            InitializeComponent();
        }

        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return false.
            this.DialogResult = false;
        }
    }
}
