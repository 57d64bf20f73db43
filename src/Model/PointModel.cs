/*
 * Holds one data point's name, unit and value as change-notifying properties for binding. Each
 * setter raises a notification only when the new string differs from the stored one.
 */
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    public class PointModel : ViewModelBase
    {
        /// <summary>
        /// 数据点名称
        /// </summary>
        private string pointName;
        /// <summary>
        /// 数据点名称
        /// </summary>
        public string PointName
        {
            get { return pointName; }
            set
            {
                // Strings compare by content here, so assigning an equal string raises no event
                // and bound views are not refreshed.
                if (pointName != value)
                {
                    pointName = value;
                    NotifyPropertyChanged(() => PointName);
                }
            }
        }
        /// <summary>
        /// 数据点单位
        /// </summary>
        private string pointUnit;
        /// <summary>
        /// 数据点单位
        /// </summary>
        public string PointUnit
        {
            get { return pointUnit; }
            set
            {
                // A unit change notifies on its own, separately from the value, so a view showing
                // both refreshes each part independently.
                if (pointUnit != value)
                {
                    pointUnit = value;
                    NotifyPropertyChanged(() => PointUnit);
                }
            }
        }
        /// <summary>
        /// 数据值
        /// </summary>
        private string pointValue;
        /// <summary>
        /// 数据值
        /// </summary>
        public string PointValue
        {
            get { return pointValue; }
            set
            {
                // The value is stored as a string, so a numeric reading has to be formatted before
                // it is assigned; the same equality check applies.
                if (pointValue != value)
                {
                    pointValue = value;
                    NotifyPropertyChanged(() => PointValue);
                }
            }
        }
        /// <summary>
        /// 数据点ID
        /// </summary>
        private int pointID;
    }
}
