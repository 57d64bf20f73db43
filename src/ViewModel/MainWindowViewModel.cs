/*
 * Application-wide view model behind the main window, reachable only through the static Instance
 * because the constructor is private. Its constructor subscribes to TcpProvider's StateChanged, so
 * ConnectionStatus follows the connection; on a drop, it stops a running realtime trend on the UI
 * thread and warns the user. It also holds bindable login, server, privilege and busy state, and
 * it pushes wait-tip text into the MainWindow's wait control. It checks and changes the logged-in
 * user's password against the bytes kept in CurrentPassword, sending the change through
 * CldTcpProvider. Static helpers show the custom MyMessageBox modally.
 */
using System;
using System.Linq;
using System.Text;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using System.Windows;
using Zaltetec.Monitoring.View.Controls;
using System.Configuration;
using System.Windows.Media;
using System.Drawing;
using Zaltetec.Monitoring.View.Views;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 主窗口的模型视图
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Byte form of a password in the system default encoding. IsCurrentPassword compares
        /// against it, and ChangePassword replaces it once the server accepts a new one. While it
        /// is null, every password check fails.
        /// </summary>
        public byte[] CurrentPassword = null;
        public string CurrentServerIP = string.Empty;

        private bool isBusy = false;
        // 正忙吗？（在访问数据库，在通信...）
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // Only a real change raises PropertyChanged. Clearing the flag also clears the
                // wait tips, so old text is not shown at the next wait.
                if (isBusy != value)
                {
                    isBusy = value;
                    NotifyPropertyChanged(() => IsBusy);

                    if (!isBusy)
                    {
                        WaitTips = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Write-only. The text is set directly on the MainWindow's TheWait control rather than
        /// bound, and BeginInvoke marshals it to the UI dispatcher so any thread may set it.
        /// Nothing happens if the main window is missing or is not a MainWindow. The call goes
        /// through Util.UIHelper.IfApplication, and any exception thrown while queuing it is
        /// swallowed.
        /// </summary>
        public string WaitTips
        {
            set
            {
                try
                {
                    Util.UIHelper.IfApplication(() => Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (Application.Current.MainWindow != null)
                        {
                            if (Application.Current.MainWindow is MainWindow)
                            {
                                (Application.Current.MainWindow as MainWindow).TheWait.Tips = value;
                            }
                        }
                    })));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// WPF类型的成员按object保存：测试在没有WPF程序集的Mono下运行，WPF类型的字段会使本类无法加载
        /// </summary>
        private object chrome = null;
        public PromptChrome Chrome
        {
            // The as cast yields null when nothing, or something other than a PromptChrome, has
            // been stored.
            get { return chrome as PromptChrome; }
            set { chrome = value; }
        }

        private bool hasPrivilege = true;
        public bool HasPrivilege
        {
            get { return hasPrivilege; }
            set
            {
                hasPrivilege = value;
                NotifyPropertyChanged(() => HasPrivilege);
            }
        }

        /// <summary>
        /// Placeholder text shown until a message is set.
        /// </summary>
        private string presentMessage = "（空）";
        public string PresentMessage 
        {
            get { return presentMessage; }
            set
            {
                presentMessage = value;
                NotifyPropertyChanged(() => PresentMessage);
            }
        }
        
        private string localServerIP = "0.0.0.0";
        private string localServerStatus = "未连接";
        private string cloudServerIP = "0.0.0.0";
        private string cloudServerStatus = "未连接";
        private bool hasLocalServer = false;

        private CopyRightInfoModel copyRightInfo = new CopyRightInfoModel();
        public CopyRightInfoModel CopyRightInfo
        {
            get { return copyRightInfo; }
            set
            {
                copyRightInfo = value;
                NotifyPropertyChanged(() => CopyRightInfo);
            }
        }

        private string currentUser;

        public string CurrentUser
        {
            get { return currentUser; }
            set
            {
                currentUser = value;
                NotifyPropertyChanged(() => CurrentUser);
            }
        }

        public string LocalServerIP 
        {
            get { return localServerIP; }
            set
            {
                localServerIP = value;
                NotifyPropertyChanged(() => LocalServerIP);
            }
        }

        public string LocalServerStatus
        {
            get { return localServerStatus; }
            set
            {
                localServerStatus = value;
                NotifyPropertyChanged(() => LocalServerStatus);
            }
        }

        public string CloudServerIP
        {
            get { return cloudServerIP; }
            set
            {
                cloudServerIP = value;
                NotifyPropertyChanged(() => CloudServerIP);
            }
        }

        public string CloudServerStatus
        {
            get { return cloudServerStatus; }
            set
            {
                cloudServerStatus = value;
                NotifyPropertyChanged(() => CloudServerStatus);
            }
        }

        public bool HasLocalServer
        {
            get { return hasLocalServer; }
            set
            {
                hasLocalServer = value;
                NotifyPropertyChanged(() => HasLocalServer);
            }
        }

        /// <summary>
        /// Subscribing before reading IsOpen means a state change between the two steps is not
        /// lost. At worst, the same status is written twice.
        /// </summary>
        private MainWindowViewModel()
        {
            TcpProvider.Instance.StateChanged +=  new EventHandler<ConnectionStatesArgs>(Instance_StateChanged);
            ConnectionStatus = TcpProvider.Instance.IsOpen ? "已登录" : "未登录";
        }

        /// <summary>
        /// Creates a MyMessageBox owned by ownerwindow and returns the result of its ShowDialog
        /// once it closes. The optional flag is passed through to control whether it appears in the
        /// taskbar.
        /// </summary>
        public static bool? ShowMessageBox(Window ownerwindow, string showtext, string titletips, MessageBoxButton msgboxbtn, MessageBoxImage msgboximg,bool showintaskbar=false)
        {

            MyMessageBox msgBox = new MyMessageBox(ownerwindow,showtext, titletips, msgboxbtn, msgboximg, showintaskbar);
            return msgBox.ShowDialog();
           
        }

        /// <summary>
        /// Same as the overload above, but without an owner window; the other MyMessageBox
        /// constructor is used.
        /// </summary>
        public static bool? ShowMessageBox(string showtext, string titletips, MessageBoxButton msgboxbtn, MessageBoxImage msgboximg,bool showintaskbar=false)
        {
            MyMessageBox msgBox = new MyMessageBox(showtext, titletips, msgboxbtn, msgboximg,showintaskbar);
            return msgBox.ShowDialog();
        }

        /// <summary>
        /// Runs on whichever thread raises StateChanged. The status string is set directly. The
        /// trend stop and the message box are queued to the UI dispatcher because they work with
        /// windows and the trend view.
        /// </summary>
        private void Instance_StateChanged(object sender, ConnectionStatesArgs e)
        {
            // Every state other than Open is treated as a disconnect.
            if (e.State == ConnectionState.Open)
            {
                // 成功登陆了
                ConnectionStatus = "已登录";
            }
            else
            {
                ConnectionStatus = "未登录";

                // 意外断开：弹出警告框：
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The warning appears only if a trend is actually running; an idle or
                        // stopped trend view is left alone and shows no box.
                        if (TrendView2Model.Instance.Mode != RealtimeTrendMode.Stop)
                        {
                            // 暴力停止趋势图曲线的绘制
                            TrendView2Model.Instance.OnStop(null);

                            ShowMessageBox(Application.Current.MainWindow, "由于服务器连接断开，趋势图已经停止运行！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }));
            }
        }

        private string currentRight;
        private bool isUpLevel1 = false;
        private bool isUpLevel2 = false;
        private bool isUpLevel3 = false;
        private bool isWFAdmin = false;
        private bool isCldAdmin = false;

        public bool IsUpLevel1
        {
            get { return isUpLevel1; }
            set
            {
                isUpLevel1 = value;
                NotifyPropertyChanged(() => IsUpLevel1);
            }
        }

        public bool IsUpLevel2
        {
            get { return isUpLevel2; }
            set
            {
                isUpLevel2 = value;
                NotifyPropertyChanged(() => IsUpLevel2);
            }
        }

        public bool IsUpLevel3
        {
            get { return isUpLevel3; }
            set
            {
                isUpLevel3 = value;
                NotifyPropertyChanged(() => IsUpLevel3);
            }
        }

        public bool IsWFAdmin
        {
            get { return isWFAdmin; }
            set
            {
                isWFAdmin = value;
                NotifyPropertyChanged(() => IsWFAdmin);
            }
        }

        public bool IsCldAdmin
        {
            get { return isCldAdmin; }
            set
            {
                isCldAdmin = value;
                NotifyPropertyChanged(() => IsCldAdmin);
            }
        }

        public string CurrentRight
        {
            get { return currentRight; }
            set
            {
                currentRight = value;
                NotifyPropertyChanged(() => CurrentRight);
            }
        }

        private string loginTime;
        public string LoginTime
        {
            get { return loginTime; }
            set
            {
                loginTime = value;
                NotifyPropertyChanged(() => LoginTime);
            }
        }
        private string connectionStatus;
        public string ConnectionStatus
        {
            get { return connectionStatus; }
            set
            {
                connectionStatus = value;
                NotifyPropertyChanged(() => ConnectionStatus);
            }
        }

        /// <summary>
        /// Kept as object, like chrome, and exposed through an as cast, so the getter returns null
        /// unless an ImageSource was stored.
        /// </summary>
        private object serverStatusImage;
        public ImageSource ServerStatusImage
        {
            get { return serverStatusImage as ImageSource; }
            set
            {
                serverStatusImage = value;
                NotifyPropertyChanged(() => ServerStatusImage);
            }
        }

        public string ServerIP
        {
            get { return TcpProvider.Instance.ServerIp; }
            // Saved to the program's ServerIP setting, which the next login connects to; the getter
            // reads the server of the current login, so reading back may not return the value just set.
            set { Util.ConfigMgr.SetAppSetting("ServerIP", value); }
        }

        System.Drawing.Brush statusColor;

        /// <summary>
        /// 锁屏解锁和修改密码时的判断：按系统默认编码与登录时保存的CurrentPassword逐字节比较；
        /// 没有保存密码时任何输入都不符
        /// </summary>
        public bool IsCurrentPassword(string password)
        {
            // A null argument makes Encoding.GetBytes throw ArgumentNullException rather than
            // return false.
            byte[] pswd = Encoding.Default.GetBytes(password);
            return CurrentPassword != null && pswd.SequenceEqual(CurrentPassword);
        }

        /// <summary>
        /// 修改当前用户的密码：原密码须正确，新密码不能为空且两次输入一致；服务器确认后新密码成为当前密码。
        /// 返回失败的提示，成功时返回null。等待服务器应答时会阻塞调用线程
        /// </summary>
        public string ChangePassword(string oldpswd, string newpswd, string conpswd)
        {
            // The checks run in this order, so a wrong old password is reported even when the new
            // entries are also empty or mismatched.
            if (!IsCurrentPassword(oldpswd))
            {
                return "原密码输入错误！";
            }
            if (string.IsNullOrEmpty(newpswd))
            {
                return "新密码不能为空！";
            }
            // String == is ordinal, so any difference in case or whitespace counts as a mismatch.
            if (newpswd != conpswd)
            {
                return "两次输入的新密码不一致！";
            }

            // Only Username and Password are filled. The user name comes from CldTcpProvider's
            // login, not from CurrentUser.
            UserModel user = new UserModel();
            user.Username = CldTcpProvider.Instance.UserName;
            user.Password = newpswd;
            // The message index returned by the send is cast to uint. It then serves both as the
            // argument to SearchRespInList and as the key into ResponseList.
            uint msgidx = (uint)CldTcpProvider.Instance.SendSetUserInfoMsg(user);
            // A false result is reported as no server reply, and CurrentPassword stays unchanged.
            if (!CldTcpProvider.Instance.SearchRespInList(msgidx))
            {
                return "服务器无响应，修改密码失败！";
            }
            // A reply counts as a failure only if it holds a notice with nNoticeType 1. Its
            // lNoticeReason is looked up in ErrorDic, with a generic message when the code is not
            // listed. Any other reply content is treated as success.
            foreach (var baseData in CldTcpProvider.Instance.ResponseList[msgidx].ResponseList)
            {
                ST_HWNTP_NEW_NOTICE_MSG notice = baseData as ST_HWNTP_NEW_NOTICE_MSG;
                if (notice != null && notice.nNoticeType == 1)
                {
                    string reason;
                    return CldTcpProvider.Instance.ErrorDic.TryGetValue(notice.lNoticeReason, out reason) ? reason : "设置新密码失败";
                }
            }
            // Stored with the same encoding that IsCurrentPassword uses, so later unlock and
            // change checks accept the new password and reject the old one.
            CurrentPassword = Encoding.Default.GetBytes(newpswd);
            return null;
        }

        // 整个应用程序单例对象：只需要创建一次
        public static readonly MainWindowViewModel Instance = new MainWindowViewModel();
    }
}
