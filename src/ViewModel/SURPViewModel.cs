/*
 * Supplies a permission list for a permissions screen plus a user role label. Each read of
 * SURPList builds a new list of 20 entries numbered 1 to 20, with odd-numbered entries denied and
 * even-numbered ones granted.
 */
using System;
using System.Collections.Generic;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.View.Controls;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
using System.Windows;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 权限管理的ViewModel
    /// </summary>
    public class SURPViewModel : ViewModelBase
    {
        private List<SURPModel> surpList;

        public List<SURPModel> SURPList
        {
            get
            {
                // The field is replaced on every read, so two reads give separate lists and edits
                // to one are lost on the next read.
                surpList = new List<SURPModel>();

                for (int i = 0; i < 20; i++)
                {
                    SURPModel surp = new SURPModel();

                    surp.Index = i + 1;
                    surp.IsPermitted = i % 2 == 0 ? false : true;
                    surp.PermissionDesc = string.Format("权限{0}",i+1);

                    surpList.Add(surp);
                }

                return surpList;
            }
        }

        /// <summary>
        /// Public field defaulting to the ordinary-user label; it is not a property, so it raises
        /// no change notification.
        /// </summary>
        public string UserRole="普通用户";

        
    }
}
