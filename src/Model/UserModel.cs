/*
 * A user record holding name, password, right and status, with each setter raising a change
 * notification through the ViewModelBase lambda form.
 */
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 用户实体类
    /// </summary>
    public class UserModel : ViewModelBase
    {
        private string username;
        /// <summary>
        /// 用户名
        /// </summary>
        public string Username
        {
            get { return username; }
            set { username = value; NotifyPropertyChanged(() => Username); }
        }

        private string password;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; NotifyPropertyChanged(() => Password); }
        }

        private UserRight userRight;

        public UserRight UserRight
        {
            get { return userRight; }
            set { userRight = value; NotifyPropertyChanged(() => UserRight); }
        }

        private UserStatus userStatus;
        /// <summary>
        /// 用户状态
        /// </summary>
        public UserStatus UserStatus
        {
            get { return userStatus; }
            set { userStatus = value; NotifyPropertyChanged(() => UserStatus); }
        }

        public UserModel()
        {
            // A new user starts as Unknown; the field is written directly, so no notification is
            // raised during construction.
            userStatus = UserStatus.Unknown;
        }
    }
}
