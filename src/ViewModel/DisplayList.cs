/*
 * Holds one named list of point names for display. Each setter stores the new value and then
 * passes a lambda naming the property to NotifyPropertyChanged from ViewModelBase.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;

using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 显示对象的列表类
    /// </summary>
    public class DisplayList : ViewModelBase
    {
        ObservableCollection<string> points;
        /// <summary>
        /// 列表中包含的所有点的名称
        /// </summary>
        public ObservableCollection<string> Points
        {
            get { return points; }
            set 
            {
                points = value;
                this.NotifyPropertyChanged(() => Points);
            }
        }
        string name;
        /// <summary>
        /// 列表名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set 
            {
                name = value;
                this.NotifyPropertyChanged(() => Name);
            }
        }

        public DisplayList()
        {
            // Starts with an empty collection, so Points is not null before any caller assigns
            // one.
            this.points = new ObservableCollection<string>();
        }
    }
}
