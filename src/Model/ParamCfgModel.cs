/*
 * Represents one parameter by its name plus five bindable flags that record which quick, base,
 * common or defined lists it belongs to. Each setter notifies through ViewModelBase even when the
 * value is unchanged. CheckedReset clears all five flags in one call, so a view can uncheck every
 * list membership at once while the name stays.
 */
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.NetEntity;

namespace Zaltetec.Monitoring.View.Model
{
    internal class ParamCfgModel : Zaltetec.Monitoring.Utility.ViewModel.ViewModelBase
    {
        private string paramName;
        public string ParamName
        {
            get { return this.paramName; }
            set
            {
                this.paramName = value;
                this.NotifyPropertyChanged(() => this.ParamName);
            }
        }

        private bool inQuickParam;
        public bool InQuickParam
        {
            get { return this.inQuickParam; }
            set
            {
                this.inQuickParam = value;
                this.NotifyPropertyChanged(() => this.InQuickParam);
            }
        }


        private bool inBaseParam;
        public bool InBaseParam
        {
            get { return this.inBaseParam; }
            set
            {
                this.inBaseParam = value;
                this.NotifyPropertyChanged(() => this.InBaseParam);
            }
        }

        private bool inCommonList;
        public bool InCommonList
        {
            get { return this.inCommonList; }
            set
            {
                this.inCommonList = value;
                this.NotifyPropertyChanged(() => this.InCommonList);
            }
        }


        private bool inDefineList1;
        public bool InDefineList1
        {
            get { return this.inDefineList1; }
            set
            {
                this.inDefineList1 = value;
                this.NotifyPropertyChanged(() => this.InDefineList1);
            }
        }


        private bool inDefineList2;
        public bool InDefineList2
        {
            get { return this.inDefineList2; }
            set
            {
                this.inDefineList2 = value;
                this.NotifyPropertyChanged(() => this.InDefineList2);
            }
        }

        /// <summary>
        /// Keeps ParamName and goes through the property setters rather than the fields. It
        /// therefore raises five change notifications, one per flag, even for flags that are
        /// already false.
        /// </summary>
        public void CheckedReset()
        {
            InBaseParam = false;
            InQuickParam = false;
            InCommonList = false;
            InDefineList1 = false;
            InDefineList2 = false;
        }
    }
}
