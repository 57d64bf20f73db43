/*
 * Holds wind-farm statistics for display: counts of fans per state, the total, and daily and
 * overall generated energy, each raising a change notification only when its value actually
 * changes. Generation arrives as raw uint values and is scaled into doubles using the Scale of
 * fixed WindFieldPoints entries, index 8 for the daily figure and 11 for the overall one, so
 * WindFieldPoints must be filled before those raw values are set.
 */
using Zaltetec.Monitoring.Utility.ViewModel;
using System.Collections.ObjectModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 统计数据模型
    /// </summary>
    public class StatisticModel : ViewModelBase
    {
        /// <summary>
        /// 定义一个存储风机点标签的集合
       /// </summary>
        private ObservableCollection<StatisticParaBase> windfieldpoints;
        /// <summary>
        /// The setter notifies on every assignment; entries are read by position in
        /// GetConvertVlaue, so their order matters.
        /// </summary>
        public ObservableCollection<StatisticParaBase> WindFieldPoints
        {
            set
            {
                windfieldpoints = value;
                this.NotifyPropertyChanged(() => WindFieldPoints);
            }
            get
            {
                return windfieldpoints;
            }
        }

        /// <summary>
        /// 正常运行
        /// </summary>
        private uint normalCount=0;
        public uint NormalCount
        {
            get
            {
                return normalCount;
            }
            set
            {
                // The equality check skips a notification when the same count is assigned again;
                // the other count properties follow the same pattern.
                if(normalCount!=value)
                {
                    normalCount=value;
                    this.NotifyPropertyChanged(() => NormalCount);
                }
            }
        }

        /// <summary>
        /// 停机告警
        /// </summary>
        private uint warnStopCount=0;
        public uint WarnStopCount
        {
            get
            {
                return warnStopCount;
            }
            set
            {
                if(warnStopCount!=value)
                {
                    warnStopCount=value;
                    this.NotifyPropertyChanged(() => WarnStopCount);
                }
            }
        }

        /// <summary>
        /// 运行告警
        /// </summary>
        private uint warnRunnigCount=0;
        public uint WarnRunnigCount
        {
            get
            {
                return warnRunnigCount;
            }
            set
            {
                if(warnRunnigCount!=value)
                {
                    warnRunnigCount=value;
                    this.NotifyPropertyChanged(() => WarnRunnigCount);
                }
            }
        }

        /// <summary>
        /// 报警
        /// </summary>
        private uint alarmCount=0;
        public uint AlarmCount
        {
            get
            {
                return alarmCount;
            }
            set
            {
                if(alarmCount!=value)
                {
                    alarmCount=value;
                    this.NotifyPropertyChanged(() => AlarmCount);
                }
            }
        }

        /// <summary>
        /// 正常停机
        /// </summary>
        private uint stopCount=0;
        public uint StopCount
        {
            get
            {
                return stopCount;
            }
            set
            {
                if(stopCount!=value)
                {
                    stopCount=value;
                    this.NotifyPropertyChanged(() => StopCount);
                }
            }
        }

        /// <summary>
        /// 失效
        /// </summary>
        private uint failCount=0;
        public uint FailCount
        {
            get
            {
                return failCount;
            }
            set
            {
                if(failCount!=value)
                {
                    failCount=value;
                    this.NotifyPropertyChanged(() => FailCount);
                }
            }
        }

        /// <summary>
        /// 总数量
        /// </summary>
        private uint totalCount=0;
        /// <summary>
        /// TotalCount is set on its own and is not derived here from the individual state counts.
        /// </summary>
        public uint TotalCount
        {
            get
            {
                return totalCount;
            }
            set
            {
                if(totalCount!=value)
                {
                    totalCount=value;
                    this.NotifyPropertyChanged(() => TotalCount);
                }
            }
        }

        /// <summary>
        /// 日累计发电量
        /// </summary>
        private uint daycumulativeGeneratCapacityInt = 0;
        /// <summary>
        /// A new raw value recomputes DayCumulativeGeneratCapacity, which raises the notification;
        /// this raw property raises none itself. Assigning the same raw value again does not
        /// recompute, even if the scale has changed since.
        /// </summary>
        public uint DayCumulativeGeneratCapacityInt
        {
            get
            {
                return daycumulativeGeneratCapacityInt;
            }
            set
            {
                if (daycumulativeGeneratCapacityInt != value)
                {
                    daycumulativeGeneratCapacityInt = value;
                    // Scaled with entry 8, e.g. raw 12340 with Scale 10 gives 1234.
                    DayCumulativeGeneratCapacity = GetConvertVlaue(daycumulativeGeneratCapacityInt, 8);
                }
            }
        }

        private double daycumulativeGeneratCapacity = 0;
        public double DayCumulativeGeneratCapacity
        {
            get
            {
                return daycumulativeGeneratCapacity;
            }
            set
            {
                if (daycumulativeGeneratCapacity != value)
                {
                   daycumulativeGeneratCapacity = value;
                   this.NotifyPropertyChanged(() => DayCumulativeGeneratCapacity);
                }
            }
        }

        /// <summary>
        /// 根据换算系数换算数值
        /// </summary>
        private double GetConvertVlaue(uint value,int no)
        {
            // WindFieldPoints must be non-null and hold more than no entries, or this indexer
            // throws.
            StatisticParaBase item = WindFieldPoints[no];
            // The raw value is divided by the entry's Scale to give the displayed figure.
            double convertvlue = value / item.Scale;            
            return convertvlue;
        }


        /// <summary>
        /// 累计发电量
        /// </summary>
        private uint cumulativeGeneratCapacityInt = 0;
        public uint CumulativeGeneratCapacityInt
        {
            get
            {
                return cumulativeGeneratCapacityInt;
            }
            set
            {
                if (cumulativeGeneratCapacityInt != value)
                {
                    cumulativeGeneratCapacityInt = value;
                    // Scaled with entry 11, so WindFieldPoints needs at least twelve entries
                    // before this is set.
                    CumulativeGeneratCapacity = GetConvertVlaue(cumulativeGeneratCapacityInt, 11);
                }
            }
        }

        private double cumulativeGeneratCapacity = 0;
        public double CumulativeGeneratCapacity
        {
            get
            {
                return cumulativeGeneratCapacity;
            }
            set
            {
                // Notifies only when the scaled value changes, matching the daily figure's setter.
                if (cumulativeGeneratCapacity != value)
                {
                    cumulativeGeneratCapacity = value;
                    this.NotifyPropertyChanged(() => CumulativeGeneratCapacity);
                }
            }
        }
    }
}
