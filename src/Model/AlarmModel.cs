/*
 * View model for one alarm record. Most setters raise a change notification on every call, even
 * when the value is unchanged. Displayable, Level, DisplayLevel, FileName and SourceID raise none,
 * so bound controls see new values for these only when refreshed by some other change.
 */
using System;

using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    // 告警信号类
    public class AlarmModel : ViewModelBase
    {
        byte fanid = 0;
        public byte FanID
        {
            get { return fanid; }
            set { fanid = value; NotifyPropertyChanged(() => FanID); }
        }
        string fanName;
        public string FanName
        {
            get { return fanName; }
            set { fanName = value; NotifyPropertyChanged(() => FanName); }
        }
        string alarmType;
        public string AlarmType
        {
            get { return alarmType; }
            set
            {
                alarmType = value;
                NotifyPropertyChanged(()=>AlarmType);
            }
        }
        string alartDesc;
        public string AlarmDesc
        {
            get { return alartDesc; }
            set {
                alartDesc = value;
                NotifyPropertyChanged(()=>AlarmDesc);
            }
        }
        string detail;
        public string Detail
        {
            get { return detail; }
            set { detail = value; NotifyPropertyChanged(() => Detail); }
        }
        /// <summary>
        /// Starts false and does not notify when set.
        /// </summary>
        bool displayable = false;
        public bool Displayable
        {
            get { return displayable; }
            set { displayable = value; }
        }
        /// <summary>
        /// Level starts at 0 and DisplayLevel at 1. Neither setter notifies, and the class does not
        /// keep the two in step.
        /// </summary>
        int level = 0;

        public int Level
        {
            get{return level;}
            set{level = value;}
        }
        int displaylevel = 1;
        public int DisplayLevel
        {
            get { return displaylevel; }
            set { displaylevel = value; }
        }

        string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        int sourceID;
        public int SourceID
        {
            get { return sourceID; }
            set { sourceID = value; }
        }
        string source;
        public string Source
        {
            get { return source; }
            set { source = value; NotifyPropertyChanged(()=>Source); }
        }
        /// <summary>
        /// Held as a 16-bit unsigned value, so codes range from 0 to 65535.
        /// </summary>
        ushort code = 0;
        public ushort Code
        {
            get { return code; }
            set
            {
                code = value;
                NotifyPropertyChanged(() => Code);
            }
        }
        string status;
        public string Status
        {
            get { return status; }
            set { status = value; NotifyPropertyChanged(()=>Status); }
        }
        /// <summary>
        /// Both time properties hold plain strings. No parsing, formatting or time-zone conversion
        /// is done here, so callers supply the text exactly as it should appear.
        /// </summary>
        string enddatetime;
        // 设置时间
        public string Enddatetime
        {
            get { return enddatetime; }
            set { enddatetime = value; NotifyPropertyChanged(() => Enddatetime); }
        }
        string datetime;
        // 故障发生时间，非本地时间！
        public string Datetime
        {
            get { return datetime; }
            set { datetime = value; NotifyPropertyChanged(() => Datetime); }
        }
        /// <summary>
        /// Signed 16-bit count that starts at 0. It is not incremented here, only stored and
        /// notified.
        /// </summary>
        short repeatNum = 0;
        public short RepeatNum
        {
            get { return repeatNum; }
            set { repeatNum = value; NotifyPropertyChanged(()=>RepeatNum); }
        }

        /// <summary>
        /// FaultTimeFlag and Faulttime are independent. Setting one neither changes nor checks the
        /// other, and Faulttime keeps the default DateTime until set.
        /// </summary>
        private bool faulttimeflag = false;
        DateTime faulttime;
        public DateTime Faulttime
        {
            get { return faulttime; }
            set { faulttime = value; NotifyPropertyChanged(() => Faulttime); }
        }
        public bool FaultTimeFlag
        {
            get { return faulttimeflag; }
            set
            {
                faulttimeflag = value;
                NotifyPropertyChanged(() => FaultTimeFlag);
            }
        }
        /// <summary>
        /// Starts at 0 and notifies on every set.
        /// </summary>
        int index = 0;
        public int Index
        {
            get { return index; }
            set { index = value; NotifyPropertyChanged(()=>Index); }
        }


    }
}
