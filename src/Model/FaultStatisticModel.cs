/*
 * Holds the statistics for one fault or alarm kind: a name, an explanation, a level and a per-fan
 * count keyed by the fan id byte. Sum is computed from those counts, either over the fans in
 * TcpProvider.Instance.Fans or over every entry.
 */
using System.Collections.Generic;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.Model
{
    public class FaultStatisticModel : ViewModelBase
    {
        private string faultName;

        private int sum;

        /// <summary>
        /// 错误/告警级别
        /// </summary>
        private int level;
       	/// <summary>
		/// 错误/告警解释
		/// </summary>
		private string faultExplanation;


        /// <summary>
        /// 蓝色0，黑色1，绿色2，灰色3，红色4，黄色5
        /// </summary>
        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        public FaultStatisticModel()
        {
            // Every fan in Allfans starts with a count of 0. A repeated Fanid makes Dictionary.Add
            // throw.
            this.FaultNum = new Dictionary<byte, int>();
            foreach (FanModel fm in TcpProvider.Instance.Allfans)
            {
                FaultNum.Add(fm.Fanid, 0);
            }
        }

        public string FaultName
        {
            get
            {
                return faultName;
            }
            set
            {
                faultName = value;
                NotifyPropertyChanged(() => FaultName);
            }
        }

        private Dictionary<byte, int> faultNum;

        public Dictionary<byte, int> FaultNum
        {
            get { return faultNum; }
            set { faultNum = value; }
        }

        public int Sum
        {
            get
            {
                return sum;
            }
            set
            {
                sum = value;
                NotifyPropertyChanged(() => Sum);
            }
        }

        /// <summary>
        /// 得到统计总数
        /// </summary>
        public void GetSum()
        {
            // Only fans currently in TcpProvider.Instance.Fans count toward the sum. For example,
            // counts {1:2, 2:5, 3:1} with Fans ids 1 and 3 give Sum 3.
            List<int> fanids = new List<int>();
            foreach (FanModel f in TcpProvider.Instance.Fans)
            {
                fanids.Add(f.Fanid);
            }
            this.Sum = 0;
            foreach (int fanid in fanids)
            {
                // Fan ids missing from FaultNum add nothing. The id is cast to byte, so it is
                // taken modulo 256.
                if (this.FaultNum.ContainsKey((byte)fanid))
                {
                    this.Sum += this.FaultNum[(byte)fanid];
                }
            }
            NotifyPropertyChanged(() => Sum);
        }

        public void GetSumLoaded()
        {
            // All entries are summed whatever the current fan list holds, so the example {1:2,
            // 2:5, 3:1} gives 8.
            this.Sum = 0;
            foreach (KeyValuePair<byte, int> kvp in this.FaultNum)
            {
                this.Sum += kvp.Value;
            }
            NotifyPropertyChanged(() => Sum);
        }

		/// <summary>
        /// 错误/告警解释
        /// </summary>
		public string FaultExplanation
		{
			get
			{
				return faultExplanation;
			}
			set
			{
				faultExplanation = value;
			 	NotifyPropertyChanged(() => FaultExplanation);
			}
		}
    }

}
