/*
 * Each read of PermissionName builds a new list of five fixed names, so changes made to a returned
 * list are never seen by later reads.
 */
using Zaltetec.Monitoring.Utility.ViewModel;
using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.ViewModel
{
    public class SPMMViewModel : ViewModelBase
    {
        private List<string> permissionName;
        public List<string> PermissionName
        {

            get
            {
                return new List<string> { "权限1", "权限2", "权限3", "权限4", "权限5" };
            }
        }
    }
}
