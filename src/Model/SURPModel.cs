/*
 * A login permission entry that pairs an index and a description with an allowed flag, raising a
 * change notification from every setter so bound views refresh.
 */
using System;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 软件登陆时权限设置实体类
    /// </summary>
    public class SURPModel : ViewModelBase
    {
        private int index;

        /// <summary>
        /// 权限索引
        /// </summary>
        public int Index
        {
            get { return index; }
            // The notification fires on every assignment, even when the value is unchanged; the
            // lambda names the property for the base class.
            set { index = value; NotifyPropertyChanged(() => Index); }
        }

        private string permissionDesc;
        /// <summary>
        /// 权限描述
        /// </summary>
        public string PermissionDesc
        {
            get { return permissionDesc; }
            set { permissionDesc = value; NotifyPropertyChanged(()=>PermissionDesc); }
        }

        private bool isPermitted;

        public bool IsPermitted
        {
            get { return isPermitted; }
            set { isPermitted = value; NotifyPropertyChanged(() => IsPermitted); }
        }
    }
}
