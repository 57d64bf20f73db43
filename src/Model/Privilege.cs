/*
 * Holds an index string and a name string for one entry; it derives from ViewModelBase, but its
 * setters raise no change notification, so bound views are not told of later changes.
 */
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    public class Privilege : ViewModelBase
    {
        private string index;
        /// <summary>
        /// 序号
        /// </summary>
        public string Index
        {
            get { return index; }
            set { index = value; }
        }

        private string name;
        /// <summary>
        /// 功能名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
