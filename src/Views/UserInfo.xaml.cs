/*
 * A user information dialog whose buttons close it with a result: the title button sets
 * DialogResult false and OK sets it true. When opened with bInMenu set, the rights caption text is
 * replaced.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Zaltetec.Monitoring.Controls.Dazzle;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// UserInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfo : DazzleWindow
    {
        public UserInfo(bool bInMenu = false)
        {
            InitializeComponent();
            if (bInMenu)
            {
                txtuserright.Text = "角色：";
            }
        }

        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and returns that value to
            // the caller.
            DialogResult = false;
        }

        private void Button_OK(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
