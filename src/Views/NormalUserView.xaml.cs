/*
 * Shows the signed-in user's name and a role label, and lets that user change the password. On
 * load, the name and role come from CldTcpProvider.Instance: free-login values or regular-login
 * values. The password boxes and OK button are enabled only for a regular login. The OK handler
 * passes the three passwords to MainWindowViewModel.Instance.ChangePassword on a worker thread,
 * and closes with a true result only when that call returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// NormalUserView.xaml 的交互逻辑
    /// </summary>
    public partial class NormalUserView : Zaltetec.Monitoring.Controls.Dazzle.DazzleWindow
    {
        DispatcherTimer LoginTimer;
        bool firstload = false;
        public NormalUserView()
        {
            InitializeComponent();
        }

        private void DazzleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // For a free login, only the first element of FreeUserRight picks the label. Codes 3
            // and 4 share one label and 5 has its own. An empty array or any other code gets the
            // unknown label.
            if (CldTcpProvider.Instance.bFreeLogin)
            {
                this.UserName.Text = CldTcpProvider.Instance.FreeUserName;
                if (CldTcpProvider.Instance.FreeUserRight.Length > 0)
                {
                    if (CldTcpProvider.Instance.FreeUserRight[0] == 5)
                    {
                        this.UserRight.Text = "其他用户";
                    }
                    else if (CldTcpProvider.Instance.FreeUserRight[0] == 4)
                    {
                        this.UserRight.Text = "管理员";
                    }
                    else if (CldTcpProvider.Instance.FreeUserRight[0] == 3)
                    {
                        this.UserRight.Text = "管理员";
                    }
                    else if (CldTcpProvider.Instance.FreeUserRight[0] == 2)
                    {
                        this.UserRight.Text = "高级用户";
                    }
                    else if (CldTcpProvider.Instance.FreeUserRight[0] == 1)
                    {
                        this.UserRight.Text = "普通用户";
                    }
                    else
                    {
                        this.UserRight.Text = "权限未知";
                    }
                }
                else
                {
                    this.UserRight.Text = "权限未知";
                }
                // A free-login session cannot change its password here, so all three boxes and the
                // OK button are disabled.
                this.oldpswd.IsEnabled = false;
                this.newpswd.IsEnabled = false;
                this.conpswd.IsEnabled = false;
                this.btnOK.IsEnabled = false;
            }
            else
            {
                this.UserName.Text = CldTcpProvider.Instance.UserName;
                // For a regular login, every UserRole of 3 or more gets the same label, so role 7
                // shows the same text as role 3.
                if (CldTcpProvider.Instance.UserRole >= 3)
                {
                    this.UserRight.Text = "管理员";
                }
                else if (CldTcpProvider.Instance.UserRole == 2)
                {
                    this.UserRight.Text = "高级用户";
                }
                else if (CldTcpProvider.Instance.UserRole == 1)
                {
                    this.UserRight.Text = "普通用户";
                }
                else
                {
                    this.UserRight.Text = "权限未知";
                }
                this.oldpswd.IsEnabled = true;
                this.newpswd.IsEnabled = true;
                this.conpswd.IsEnabled = true;
                this.btnOK.IsEnabled = true;
            }
        }

        private void DazzleWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void timer_Tick(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Parses MainWindowViewModel.Instance.LoginTime and returns the whole minutes since then,
        /// truncated toward zero; a login 10 minutes 59 seconds ago gives 10. DateTime.Parse throws
        /// if the text is not a date.
        /// </summary>
        private int CalLoginTimes()
        {
            DateTime logintime = DateTime.Parse(MainWindowViewModel.Instance.LoginTime);

            System.TimeSpan diff = System.DateTime.Now - logintime;
            
            return (int)(diff.TotalMinutes);
        }

        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 修改密码：检查和发送在MainWindowViewModel.ChangePassword中完成，等待应答时不阻塞界面
        /// </summary>
        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The PasswordBox values are read here on the UI thread, because the lambda below runs
            // on a pool thread, which must not touch the controls.
            string oldpassword = oldpswd.Password, newpassword = newpswd.Password, conpassword = conpswd.Password;
            // The button stays disabled while the request is pending, so a second click cannot
            // send another change.
            btnOK.IsEnabled = false;
            // ChangePassword returns null on success and a message otherwise. The await resumes on
            // the UI thread, so the controls can be used again afterwards.
            string tips = await System.Threading.Tasks.Task.Run(() => MainWindowViewModel.Instance.ChangePassword(oldpassword, newpassword, conpassword));
            btnOK.IsEnabled = true;
            // A non-null result leaves the dialog open so the user can correct the input.
            if (tips != null)
            {
                MainWindowViewModel.ShowMessageBox(this, tips, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MainWindowViewModel.ShowMessageBox(this, "密码修改成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            this.DialogResult = true;
        }


    }
}
