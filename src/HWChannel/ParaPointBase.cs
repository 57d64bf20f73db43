/*
 * Holds one configured parameter point and turns its raw reading into display text. Configuration
 * first runs InitBasic or AdapterInitBasic to set Scale. InitMinMax then divides the type's raw
 * MAX and MIN by Scale, and InitOther reads subclass extras. Setting UIntValue re-formats
 * PointValue through the virtual GetChannelVlaue overload and raises change notifications for
 * bound views. The attached FanModel decides whether a value is shown at all and whether raw
 * values are read as signed 16-bit.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.HWChannel
{
    // 脚本中对应union参数的类型
    [Serializable]
    public class ParaPointBase : ViewModelBase
    {
        /// <summary>
        /// Sentinel raw value meaning no valid reading. The point starts in this state and Invalid
        /// returns it there, which makes the text ---.
        /// </summary>
        public const uint ILLEGALVALUE = 0x80000000;
        uint intValue = ILLEGALVALUE;   // 当前值，使用32bit是为了方便UInt32
        string pointValue = "---";  // 带单位的string
        /// <summary>
        /// Excluded from serialization, so a DeepClone copy has a null PointCfg.
        /// </summary>
        [NonSerialized]
        private Model.SinglePointCfg pointCfg;
        public Model.SinglePointCfg PointCfg
        {
            get { return pointCfg; }
            set { pointCfg = value; }
        }

        string alias;   // 别名，用于多风电机设置
        public string Alias
        {
            get { return alias; }
            set { alias = value; NotifyPropertyChanged(() => Alias); }
        }

        public void Invalid()
        {
            UIntValue = ILLEGALVALUE;
        }

        string pointName;
        public string PointName
        {
            get { return pointName; }
            set
            {
                if (pointName != value)
                {
                    pointName = value;
                    NotifyPropertyChanged(() => PointName);
                }
            }
        }

        string pointUnit;   // 单位
        public string PointUnit
        {
            get { return pointUnit; }
            set
            {
                if (pointUnit != value)
                {
                    pointUnit = value;
                    NotifyPropertyChanged(() => PointUnit);
                    NotifyPropertyChanged(() => PointValueWithUnit);
                }
            }
        }

        string deviceName;
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; NotifyPropertyChanged(() => DeviceName); }
        }
        int deviceID;
        public int DeviceID
        {
            get { return deviceID; }
            set { deviceID = value; }
        }
        public uint UIntValue
        {
            get { return intValue; }
            set
            {
                // Setting an unchanged raw value does nothing. A new value is formatted first, and
                // then PercentValue listeners are notified.
                if (intValue != value)
                {
                    intValue = value;
                    PointValue = GetChannelVlaue();
                    NotifyPropertyChanged(() => PercentValue);
                }
            }
        }

        float percentvalue = 0;
        public float PercentValue 
        {
            get
            {
                // Uses only the low 16 bits: raw 500 with Scale 10 over a range of 0..100 gives 50
                // / 100 = 0.5. If RealMax equals RealMin, the floating division yields infinity or
                // NaN instead of throwing.
                float percent = (float)((double)((intValue & 0x0ffff) / Scale) / (RealMax - RealMin));
                return percent;
            }
            set
            {
                percentvalue = value;
            }
        }

        public string PointValueWithUnit
        {
            get { return string.Format("{0}{1}", pointValue, pointUnit); }
        }
        public string PointValue
        {
            get { return pointValue; }
            set
            {
                if (pointValue != value)
                {
                    pointValue = value;
                    NotifyPropertyChanged(() => PointValue);
                    NotifyPropertyChanged(() => PointValueWithUnit);
                }
            }
        }


        double scale;       // 物理值与数值的比例，precision根据该属性自动生成
        public double Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                // Precision is the whole part of log10(Scale), never below zero: Scale 100 gives 2
                // decimals, 50 gives 1, and both 1 and 0.1 give 0.
                precision = Math.Max(0, (int)Math.Log10(scale));
            }
        }
        protected int precision;
        public int Precision
        {
            get { return precision; }
        }

        double realMax;     // 最大物理值
        public double RealMax
        {
            get { return realMax; }
            set { realMax = value; }
        }

        double realMin;     // 最小物理值
        public double RealMin
        {
            get { return realMin; }
            set { realMin = value; }
        }

        /// <summary>
        /// Raw range of the type, 0..65535 by default. Subclasses override it, and InitMinMax falls
        /// back to it when limits are not configured.
        /// </summary>
        public virtual double MAX
        {
            get { return 0xffff; }
        }
        public virtual double MIN
        {
            get { return 0; }
        }
        int elementNum; // 标记该参数是否为数组型
        public int ElementNum
        {
            get { return elementNum; }
            set { elementNum = value; }
        }

        int[] Values;

        public string GetChannelVlaue()
        {
            // Shows --- when there is no fan, the fan is not initialized, or the reading is the
            // sentinel. Only otherwise is the virtual overload called, and that overload
            // dereferences Fan.
            if (Fan == null || !Fan.Inialized)
            {
                return "---";
            }
            if (intValue == ILLEGALVALUE)
            {
                return "---";
            }
            return GetChannelVlaue(intValue);
        }

        public double GetDoubleVlaue(int value)
        {
            // Casting to uint lets int.MinValue match the sentinel 0x80000000, so it comes back as
            // NaN.
            uint v = (uint)value;
            if (v == ILLEGALVALUE)
            {
                return double.NaN;
            }
            return GetChannelDoubleVlaue(v);
        }
        protected virtual double GetChannelDoubleVlaue(uint value)
        {
            string format = string.Format("F{0}", precision);
            int v = (int)value;
            // When FanType shifted right by 26 equals 1 and the protocol version is below 540, the
            // raw value is read as signed 16-bit. So 0xFFFF becomes -1 instead of 65535 before
            // dividing by Scale.
            if (Fan != null && (Fan.FanType >> 26) == 1 && (Fan.ProtocolVer >> 20) < 540)
            {
                v = (short)value;
            }
            double result = v / Scale;
            return result;
        }
        protected virtual string GetChannelVlaue(uint value)
        {
            string format = string.Format("F{0}", precision);
            int v = (int)value;
            // Applies the same signed rule as the double variant, but Fan must be non-null here.
            // Besides returning the text, it stores the scaled value in Fan.PointValue. Example:
            // 0xFFFE with Scale 10 (one decimal) gives -0.2 under the older protocol and 6553.4
            // otherwise.
            int devtype = Fan.FanType >> 26;

            if (devtype == 1)
            {
                if ((Fan.ProtocolVer >> 20) < 540)
                {
                    v = (short)value;
                }
            }
            double result = v / Scale;
            Fan.PointValue = (float)result;
            string pointvalue = result.ToString(format);
            return pointvalue;
        }

        public void InitBasic(XElement element)
        {
            int elementnum = 0;
            // The elemnum and scale attributes must exist. An unparsable or non-positive elemnum
            // becomes 1, and that count sizes Values.
            XAttribute elemnum = element.Attribute("elemnum");
            int.TryParse(elemnum.Value, out elementnum);
            if (elementnum <= 0)
            {
                elementnum = 1;
            }
            ElementNum = elementnum;
            Values = new int[elementnum];

            double s = 0;
            double.TryParse(element.Attribute("scale").Value, out s);
            // A scale near zero becomes 1, so every later division by Scale stays defined.
            if (Math.Abs(s) < 0.00001)
            {
                s = 1;
            }
            Scale = s;
 
        }
        
        public void AdapterInitBasic(XElement element)
        {
            // Same scale handling as InitBasic, but always a single element, and ElementNum is
            // left unchanged.
            Values = new int[1];
            double s = 0;
            double.TryParse(element.Attribute("scale").Value, out s);
            if (Math.Abs(s) < 0.00001)
            {
                s = 1;
            }
            Scale = s;
        }

        public void InitMinMax(XElement element)
        {
            // Scale must be set first. Configured maxvalue and minvalue are physical values.
            // Absent or unparsable ones fall back to MAX or MIN divided by Scale; a UIntPoint with
            // Scale 10 gets 0..6553.5.
            double max;
            if (element.Element("maxvalue") == null)
            {
                max = MAX / Scale;
            }
            else
            {
                if (!double.TryParse(element.Element("maxvalue").Value, out max))
                {
                    max = MAX / Scale;
                }
            }
            double min;
            if (element.Element("minvalue") == null)
            {
                min = MIN / Scale;
            }
            else
            {
                if (!double.TryParse(element.Element("minvalue").Value, out min))
                {
                    min = MIN / Scale;
                }
            }
            // Taking Max and Min keeps RealMax at or above RealMin even when the configured limits
            // are reversed.
            RealMax = Math.Max(max, min);
            RealMin = Math.Min(max, min);
        }

        public ParaPointBase DeepClone()
        {
            // Copies by serializing the object graph to memory and reading it back, so referenced
            // objects come back as new instances rather than shared ones.
            MemoryStream memoryStream = new MemoryStream();

            BinaryFormatter binaryFormatter = new BinaryFormatter();

            binaryFormatter.Serialize(memoryStream, this);
            memoryStream.Seek(0, SeekOrigin.Begin);

            object obj = binaryFormatter.Deserialize(memoryStream);
            memoryStream.Close();

            return obj as ParaPointBase;
        }
        #region 合并页面控制部分
        FanModel fa;
        /// <summary>
        /// Supplies FanType, ProtocolVer and Inialized for formatting, and receives each formatted
        /// value through its PointValue.
        /// </summary>
        public FanModel Fan
        {
            get { return fa; }
            set { fa = value; }
        }
        #endregion
        #region 取自各子类的初始化函数
        /// <summary>
        /// Hook for subclasses to read extra description elements; the base reads nothing.
        /// </summary>
        public virtual void InitOther(XElement element)
        {
           //nothing is done in default!
        }
        #endregion



    }
}
