/*
 * Each instance is one row of the device configuration grid. Every setter stores the value and
 * then raises PropertyChanged through the base class's expression helper. The notification is
 * raised even when the new value equals the old one. FansDetailCfgViewModel keeps separate copies
 * of these rows as its baseline and compares them field by field, never by reference.
 */
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 设备配置表的一行：序号(即设备ID的文本)、是否启用、名称、IP
    /// </summary>
    public class FansDetailCfgModel : ViewModelBase
    {
        private string number;
        /// <summary>
        /// 序号，与FanModel.Fanid.ToString()相同
        /// </summary>
        public string Number
        {
            get { return number; }
            set
            {
                number = value;
                NotifyPropertyChanged(() => Number);
            }
        }

        private bool isEnable;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                isEnable = value;
                NotifyPropertyChanged(() => IsEnable);
            }
        }

        private string name;
        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        private string ipAddr;
        /// <summary>
        /// 设备IP
        /// </summary>
        public string IpAddr
        {
            get { return ipAddr; }
            set
            {
                ipAddr = value;
                NotifyPropertyChanged(() => IpAddr);
            }
        }
    }
}
