/*
 * Holds the index of the point selected in the overview table. Setting a different value raises
 * PropertyChanged for bindings and then SelectIndexChanged, so listeners can update the point
 * shown on each fan's bar. IndexChangedArgs carries no data, so handlers read Selectedpointidx
 * from the sender.
 */
using System;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 总览表选中点位改变的事件参数
    /// </summary>
    public class IndexChangedArgs : EventArgs
    {
    }

    /// <summary>
    /// 总览表模型：表中选中的点位即各风机进度条显示的点位
    /// </summary>
    public class OverviewTableModel : ViewModelBase
    {
        private int selectedpointidx = 0;

        /// <summary>
        /// 选中点位改变
        /// </summary>
        public event EventHandler<IndexChangedArgs> SelectIndexChanged;

        /// <summary>
        /// 选中的点位序号
        /// </summary>
        public int Selectedpointidx
        {
            get { return this.selectedpointidx; }
            set
            {
                // Setting the same index again raises neither the notification nor the event.
                if (this.selectedpointidx != value)
                {
                    this.selectedpointidx = value;
                    this.NotifyPropertyChanged(() => this.Selectedpointidx);
                    if (this.SelectIndexChanged != null)
                    {
                        this.SelectIndexChanged(this, new IndexChangedArgs());
                    }
                }
            }
        }
    }
}
