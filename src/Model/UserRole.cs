/*
 * Holds one permission group as plain properties: an index, a name and the list of Privilege
 * entries the group grants. Each setter only assigns its backing field.
 */
using System;
using System.Collections.Generic;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 用户权限组model
    /// </summary>
    public class UserRole:ViewModelBase
    {
        /// <summary>
        /// 权限组ID
        /// </summary>
        private string _index;
        public string Index
        {
            get { return _index; }
            set { _index = value; }
        }
       /// <summary>
        /// 权限组名称
       ///  </summary>
        private string _name;
        public string Name
        {   get { return _name; }
	        set { _name = value; }
        }

        /// <summary>
        ///  权限组对应的权限列表
        /// </summary>
        private List<Privilege> _privilegeList;

        /// <summary>
        /// The list is stored by reference exactly as assigned, and it is null until a value is
        /// set.
        /// </summary>
        public List<Privilege> PrivilegeList
        {
            get { return _privilegeList; }
            set { _privilegeList = value; }
        }
  
 
    }
}
