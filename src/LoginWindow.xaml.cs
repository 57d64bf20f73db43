/*
 * Drives the login dialog: account and password go through CldTcpProvider.Open and then
 * TcpProvider.Login_hopeView against the ServerIP app setting, and on success the window hides,
 * runs MainWindow modally and, once that closes, logs out, closes the connection and shuts the
 * application down. The window also handles registration and lets the user change the server
 * address, which is written to the ServerIP setting and to hopeInsight\CommCfg.xml. The
 * phone-number field is filtered to digits and one decimal point. Closing is intercepted so the
 * window only hides and restores its Owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.ComponentModel;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using TabControl = System.Windows.Controls.TabControl;
using Keyboard = System.Windows.Input.Keyboard;
using Key = System.Windows.Input.Key;
using System.Xml.Linq;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.Client;

using System.Threading;
using System.Runtime.InteropServices;
namespace Zaltetec.Monitoring.View
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Managed mirror of the Win32 OSVERSIONINFO structure for GetVersionEx; sequential layout
        /// keeps the fields in declared order, and by the Win32 contract OSVersionInfoSize must
        /// hold the structure's size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct OSVersionInfo2
        {
            public int OSVersionInfoSize;
            public int majorVersion;
            public int minorVersion;
            public int buildNumber;
            public int platformId;
            /// <summary>
            /// Marshalled as an inline, fixed 128-character buffer, matching the native structure
            /// rather than a string pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string versionString;
        }
        [DllImport("kernel32")]
        public static extern bool GetVersionEx(ref OSVersionInfo2 osvi);
        /// <summary>
        /// SetLastError = true is what lets GetVolOf read the failure cause through
        /// Marshal.GetLastWin32Error after a zero result.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Int32 GetVolumeInformation(
               String lpRootPathName,
               String lpVolumeNameBuffer,
               Int32 nVolumeNameSize,
               ref Int32 lpVolumeSerialNumber,
               Int32 lpMaximumComponentLength,
               Int32 lpFileSystemFlags,
               String lpFileSystemNameBuffer,
               Int32 nFileSystemNameSize
        );
     
        
        private Thread loadingThread;

        /// <summary>
        /// Bindable text value starting at "0.0"; every assignment raises PropertyChanged, even
        /// when the new value equals the old one.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        string _value = "0.0";

        #region INotifyPropertyChanged Member
        /// <summary>
        /// Raised through OnPropertyChanged; XAML bindings see it because the constructor makes
        /// this window its own DataContext.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Property Related Methods
        /// <summary>
        /// Does nothing when no handler is attached, since the null check guards the invocation.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginWindow"/> class.
        /// </summary>
        public LoginWindow( )
        {
            InitializeComponent();
            Closing += LoginWindow_Closing;
            // Making the window its own DataContext lets XAML bindings reach properties such as
            // Value without a separate view model.
            this.DataContext = this;
        }
        #endregion
        /// <summary>
        /// Cleared whenever the window is closed while it has an Owner, together with the company
        /// list's ItemsSource.
        /// </summary>
        private bool IsRegisterInitialized = false;
        #region Methods

        /// <summary>
        ///  About Window's Close event
        /// </summary>
        void LoginWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps this window instance alive so it can be shown again;
            // every Close call on it, including those in CloseCommand_Executed and
            // hopeCloud_Login, therefore only hides it.
            e.Cancel = true;
            Hide();
            // With an Owner, the register state is reset and the Owner is moved to this window's
            // position and shown again; any exception in that step is swallowed so hiding still
            // completes.
            if (Owner != null)
            {
                try
                {
                    cbCldRegisterChoseCompany.ItemsSource = null;
                    IsRegisterInitialized = false;
                    Owner.Left = this.Left;
                    Owner.Top = this.Top;
                    Owner.Show();
                }
                catch
                { }
            }
        }

        public void StartAnimation()
        {
            // FindResource throws when the StoryboardEntrance key cannot be found, so that
            // resource must exist in the window's or application's resources.
            Storyboard sb = (Storyboard)this.FindResource("StoryboardEntrance");
            sb.Begin();
        }       

        #region Handlers

        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Because the Closing handler turns Close into Hide, the process ends only through the
            // Shutdown call, which is made only when there is no Owner; with an Owner the Closing
            // handler brings that Owner back instead.
            TcpProvider.Instance.Close();
            Close();
            if (Owner == null)
            {
                Application.Current.Shutdown();
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 获取XML文件中的IP地址
        /// </summary>
        /// <returns></returns>
        private string GetIPFromXML()
        {
            // Reads the ip attribute of the first tcpipconfig element under connectconfig in
            // StartupPath\hopeInsight\CommCfg.xml; a missing file, element or attribute throws to
            // the caller, since nothing here catches.
            var appDir = string.Format("{0}\\hopeInsight\\CommCfg.xml", System.Windows.Forms.Application.StartupPath);

            XDocument xml = XDocument.Load(appDir);
            IEnumerable<XElement> selection = from tcpipconfig in xml.Descendants("connectconfig").Descendants("tcpipconfig")
                                              select tcpipconfig;
            return selection.ElementAt(0).Attribute("ip").Value;
        }

        /// <summary>
        /// 保存XML文件中的IP地址
        /// </summary>
        private void SaveIPFromXML(string ip)
        {
            try
            {
                // Same lookup as GetIPFromXML, but the ip attribute is overwritten and the whole
                // document saved back; any failure is only logged, so Btn_Setting keeps the
                // ServerIP setting it already wrote.
                var appDir = string.Format("{0}\\hopeInsight\\CommCfg.xml", System.Windows.Forms.Application.StartupPath);

                XDocument xml = XDocument.Load(appDir);
                IEnumerable<XElement> selection = from tcpipconfig in xml.Descendants("connectconfig").Descendants("tcpipconfig")
                                                  select tcpipconfig;
                selection.ElementAt(0).Attribute("ip").Value = ip;
                xml.Save(appDir);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Error(ex.Message);
            }
        }
        /// <summary>
        /// 登陆系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hopeCloud_Login(object sender, RoutedEventArgs e)
        {
                // The account is trimmed but the password is used exactly as typed.
                string account = txtCldPhoneNum.Text.Trim(), password = pbCldPassword.Password;
                this.Cursor = Cursors.Wait;

                // User name and login time go on the shared view model first; the time is text in
                // the yyyy-MM-dd HH:mm:ss pattern with a 24-hour clock.
                var currentModel = MainWindowViewModel.Instance;
                currentModel.CurrentUser = account;
                currentModel.LoginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Both provider configurations are loaded and the software and server types reset
                // to their defaults before connecting, so each login attempt starts from the same
                // settings.
                TcpProvider.Instance.LoadCfg();
                TcpProvider.Instance.LoadWindFieldParamCfg();
                CldTcpProvider.Instance.PresentSoftwareType = SoftwareType.hopeView;//默认为hopeView
                CldTcpProvider.Instance.PresentServerType = ServerType.SingleDFIG;//默认为SingleDFIG
                TcpProvider.Instance.PresentServerType = ServerType.SingleDFIG;//默认为SingleDFIG
                // The server address comes from the ServerIP app setting, which Btn_Setting
                // writes.
                TcpProvider.Instance.ServerIp = Util.ConfigMgr.GetAppSetting("ServerIP");
                TcpProvider.Instance.Password = password;
                ConnectError error;
                // The || short-circuits: Login_hopeView runs only after Open succeeds, and a
                // failure in either step shows the error box and leaves the window open.
                if (!CldTcpProvider.Instance.Open(account, password, TcpProvider.Instance.ServerIp, account, out error) || !TcpProvider.Instance.Login_hopeView(0))
                {
                    this.Cursor = Cursors.Arrow;
                    string reason;
                    // A specific reason is shown only for a LoginFailed error whose LoginErrorCode
                    // has an entry in ErrorDic; every other case gets the generic
                    // connection-failed message.
                    if (error != ConnectError.LoginFailed || !CldTcpProvider.Instance.ErrorDic.TryGetValue(CldTcpProvider.Instance.LoginErrorCode, out reason))
                    {
                        reason = "连接服务器失败";
                    }
                    MainWindowViewModel.ShowMessageBox(this, reason, "登录失败", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Only roles above 3 count, so role 4 sets IsUpLevel3 and role 3 does not.
                currentModel.IsUpLevel3 = CldTcpProvider.Instance.UserRole > 3;
                // The password is kept as bytes in Encoding.Default, and the password box is
                // cleared right after.
                currentModel.CurrentPassword = System.Text.Encoding.Default.GetBytes(password);
                pbCldPassword.Clear();
                // ShowDialog blocks until the main window closes; only then do the logout message,
                // connection close and application shutdown run, in that order.
                Hide();
                MainWindow mw = new MainWindow(currentModel);
                Application.Current.MainWindow = mw;
                mw.ShowDialog();
                Close();
                CldTcpProvider.Instance.SendLogoutMsg();
                TcpProvider.Instance.Close();
                this.Cursor = Cursors.Arrow;
                Application.Current.Shutdown();
        }

      

        /// <summary>
        /// Handles the SelectionChanged event of the tb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void TabControl_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hopeCloud_Register(object sender, RoutedEventArgs e)
        {
            // The two password fields must match before anything is sent to the server.
            if (pbCldRegisterPassword.Password != pbCldRegisterConfirmpw.Password)
            {
                MainWindowViewModel.ShowMessageBox(this, "两次输入的密码不一致！", "注册", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            this.Cursor = Cursors.Wait;
            // Register returns the message to show, and it is shown as information whatever the
            // outcome.
            string reason = CldTcpProvider.Instance.Register(txtCldRegisterUserName.Text.Trim(), pbCldRegisterPassword.Password, Util.ConfigMgr.GetAppSetting("ServerIP"), txtCldRegisterPhoneNum.Text.Trim());
            this.Cursor = Cursors.Arrow;
            MainWindowViewModel.ShowMessageBox(this, reason, "注册", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 设置服务器地址：登录使用ServerIP配置，分析程序使用hopeInsight\CommCfg.xml
        /// </summary>
        private void Btn_Setting(object sender, RoutedEventArgs e)
        {
            // The input box is prefilled with the current ServerIP; cancelling returns an empty
            // string, which like a blank entry leaves both settings unchanged.
            string ip = Microsoft.VisualBasic.Interaction.InputBox("服务器地址：", "设置", Util.ConfigMgr.GetAppSetting("ServerIP")).Trim();
            if (ip.Length > 0)
            {
                Util.ConfigMgr.SetAppSetting("ServerIP", ip);
                // The app setting is written first, so it stands even if saving the XML fails and
                // is only logged.
                SaveIPFromXML(ip);
            }
        }
        /// <summary>
        /// Reads the volume serial number of a drive given by its letter alone, e.g. "C" becomes
        /// "C:"; the serial lands in serialNo, the return is nonzero on success, and a zero result
        /// is logged with the Win32 error code.
        /// </summary>
        private int GetVolOf(string drvID, ref int serialNo)
        {
            int err_no = 0;
            int flag = 0;
            String strA = null;
            String strB = null;
            int result = GetVolumeInformation(drvID + ":",
                                              strA,
                                              256,
                                              ref serialNo,
                                              err_no,
                                              flag,
                                              strB,
                                              256);
            if (result == 0)
            {
                Log.SingletonLogger.Instance.Error(String.Format("获取卷标号失败，GetLastError：{0}", Marshal.GetLastWin32Error()));
            }
            return result;
        }


        #region 手机号格式验证
        /// <summary>
        /// 限制手机号只能输入数字和小数点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtCldPhoneNum_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System.Windows.Controls.TextBox tx = sender as System.Windows.Controls.TextBox;
            // Numeric-keypad digits and the keypad decimal key pass, except that a second decimal
            // point is blocked: with text 13.5 the decimal key is swallowed.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key == Key.Decimal))
            {
                if (tx.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
                return;
            }
            else if (((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key == Key.OemPeriod)) && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
            {
                // 主键盘上的数字键和"."，不含Shift组合键
                if (tx.Text.Contains(".") && e.Key == Key.OemPeriod)
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
                return;
            }
            else if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab ||
                     e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                // 编辑和导航键
                e.Handled = false;
            }
            else
            {
                // Every other key is swallowed, since only the listed keys pass.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Undoes an insertion that leaves text Double.TryParse rejects: with 138 and "ab" typed or
        /// pasted at offset 3, the text 138ab fails, the two added characters are removed and the
        /// caret returns to offset 3. Deletions are not checked, so the field can become empty.
        /// </summary>
        private void txtCldPhoneNum_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox tx = sender as System.Windows.Controls.TextBox;
            // Only the first entry of e.Changes is examined; it supplies both the insertion offset
            // and the added length.
            System.Windows.Controls.TextChange[] change = new System.Windows.Controls.TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);
            // 文字改变的插入位置，用于当结果非法时复位
            int offset = change[0].Offset;
            // 文字改变的长度，用于当结果非法时复位
            if (change[0].AddedLength > 0)
            {
                double num = 0;
                if (!Double.TryParse(tx.Text, out num))
                {
                    tx.Text = tx.Text.Remove(offset, change[0].AddedLength);
                    tx.Select(offset, 0);
                }
            }
        }

        private void txtCldPhoneNum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When nothing is selected in txtCldPhoneNum, keyboard focus is moved back to it.
            if (txtCldPhoneNum.SelectedItem==null)
            {
                txtCldPhoneNum.Focus();
            }
        }
        #endregion

        #region 选择用户权限
        private void Choose_UserPrivilege(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        #endregion

        #region 选择身份验证文件
        private void Btn_SelectIDResp(object sender, RoutedEventArgs e)
        {
        }
        #endregion



        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        #region 获取公司列表
        private void Get_CompanyList(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #endregion
        #endregion
    }
}
