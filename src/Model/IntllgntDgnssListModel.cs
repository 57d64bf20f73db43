/*
 * Holds one intelligent-diagnosis list entry for data binding. Each entry carries identifiers, up
 * to four diagnosis results with confidence levels and offsets, fault-wave references, and viewed
 * and handled flags, and raises change notifications through ViewModelBase only where a setter
 * calls NotifyPropertyChanged. File locations are derived from WindFieldID, FanName and FileID
 * under a relative data folder. The fault-log base name and the analytic base name are each built
 * on first read and then cached in a field, so those inputs must be set before the names are first
 * read. FileState text is derived from HandleFlag and CheckFlag together, so the order in which
 * they are set changes what is stored. Fan-specific data is looked up in the shared TcpProvider
 * fan dictionary by FanID.
 */
using System;
using System.Collections.Generic;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.Client;
using Zaltetec.Monitoring.View.HWChannel;

namespace Zaltetec.Monitoring.View.Model
{
    public class IntllgntDgnssListModel:ViewModelBase
    {
        /// <summary>
        /// 风场编号
        /// </summary>
        private Int16 windfieldID = 0;

        private int index = 0;

        public DIAGNOSIS_ITEM WaveRecord { get; set; }

        /// <summary>
        ///  风场编号
        /// </summary>
        public Int16 WindFieldID
        {
            get { return windfieldID; }
            set
            {
                windfieldID = value;
                NotifyPropertyChanged(() => WindFieldID);
            }
        }

        /// <summary>
        /// Index notifies on every set, even when the value is unchanged. HandleFlag and FileState,
        /// by contrast, compare before they notify.
        /// </summary>
        public int Index
        {
            get { return index; }
            set 
            { 
                index = value;
                NotifyPropertyChanged(() => Index);
            }
        }

        /// <summary>
        /// 风机编号
        /// </summary>
        public Int16 FanID { get; set; }

        /// <summary>
        /// 风机名称
        /// </summary>
        private string fanName = string.Empty;
        public string FanName
        {
            get { return fanName; }
            set
            {
                fanName = value;
                NotifyPropertyChanged(() => FanName);
            }
        }

        /// <summary>
        /// Looks up this fan in TcpProvider.Instance.Fandic on every read, with FanID narrowed to
        /// byte. Any exception from the lookup becomes null, so callers must handle a missing fan.
        /// </summary>
        public FanModel FanModel
        {
            get
            {
                try
                {
                    // In an unchecked context the byte cast keeps only the low 8 bits, so a FanID
                    // of 258 would look up key 2.
                    FanModel fan = TcpProvider.Instance.Fandic[(byte)FanID];
                    return fan;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 文件摘要
        /// </summary>
        private string dgnssAbstract = string.Empty;
        public string DgnssAbstract
        {
            get { return dgnssAbstract; }
            set
            {
                dgnssAbstract = value;
                NotifyPropertyChanged(() => DgnssAbstract);
            }
        }

        /// <summary>
        /// 故障录波时间
        /// </summary>
        public DateTime Rawdatetime { get; set; }

        /// <summary>
        /// 故障录波时间
        /// </summary>
        public DateTime Faultdatetime { get; set; }

        /// <summary>
        /// 故障录波时间
        /// </summary>
        private string datetime = string.Empty;
        /// <summary>
        /// Datetime is a separate display string. Neither Rawdatetime nor Faultdatetime updates it,
        /// so it holds whatever the owner assigns.
        /// </summary>
        public string Datetime
        {
            get { return datetime; }
            set
            {
                datetime = value;
                NotifyPropertyChanged(() => Datetime);
            }
        }

        /// <summary>
        /// 文件分类
        /// </summary>
        private string fileType = string.Empty;
        public string FileType
        {
            get { return fileType; }
            set
            {
                fileType = value;
                NotifyPropertyChanged(() => FileType);
            }
        }

        /// <summary>
        /// 文件编号
        /// </summary>
        private int fileID = 0;
        /// <summary>
        /// FileID raises no notification but feeds FilePath, the fault-log base name and
        /// AnalyticFileName. Set it before any of those is first read, because two of them cache
        /// their result.
        /// </summary>
        public int FileID
        {
            get { return fileID; }
            set { fileID = value; }
        }

        /// <summary>
        /// 数据文件名称
        /// </summary>
        public string DataFileName
        {
            // Builds the shared fault-log base path on first use and returns it with a .frd
            // extension. Later changes to FilePath inputs, DeviceID or Rawdatetime are not
            // reflected once the base is cached.
            get
            {
                if (string.IsNullOrEmpty(filename))
                {
                    // The device id picks the name prefix: 1 gives the grid-side label, 2 the
                    // machine-side label, 3 the IO-side label, and any other value the unknown
                    // label. For example, WindFieldID 3, FanName F01, FileID 12 and DeviceID 2
                    // give .\Data\IntllgntDgnssData\3\F01\12\FaultLog\机侧_12_ followed by
                    // Rawdatetime in yyyy-MM-dd_HH-mm-ss form.
                    switch (DeviceID)
                    {
                        case 1:
                            filename = string.Format("{0}\\FaultLog\\{1}_{2}_{3}", FilePath, "网侧", FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                            break;
                        case 2:
                            filename = string.Format("{0}\\FaultLog\\{1}_{2}_{3}", FilePath, "机侧", FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                            break;
                        case 3:
                            filename = string.Format("{0}\\FaultLog\\{1}_{2}_{3}", FilePath, "IO侧", FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                            break;
                        default:
                            filename = string.Format("{0}\\FaultLog\\{1}_{2}_{3}", FilePath, "未知", FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                            break;
                    }
                }
                string dataFileName = string.Empty;
                // The .frd extension is added on every read rather than stored, so the cached base
                // can also serve ChnFileName.
                dataFileName = string.Format("{0}.frd", filename);
                return dataFileName;
            }
        }

        /// <summary>
        /// 通道文件名称
        /// </summary>
        public string ChnFileName
        {
            // Shares the cached filename field with DataFileName, so the .frd and .chn names
            // always have the same base, whichever property is read first. Only the extension
            // differs.
            get
            {
                if (string.IsNullOrEmpty(filename))
                {
                    switch (DeviceID)
                    {
                        case 1:
                            filename = string.Format("{0}\\FaultLog\\{1}_{2}_{3}", FilePath, "网侧", FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                            break;
                        case 2:
                            filename = string.Format("{0}\\FaultLog\\{1}_{2}_{3}", FilePath, "机侧", FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                            break;
                        case 3:
                            filename = string.Format("{0}\\FaultLog\\{1}_{2}_{3}", FilePath, "IO侧", FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                            break;
                        default:
                            filename = string.Format("{0}\\FaultLog\\{1}_{2}_{3}", FilePath, "未知", FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                            break;
                    }
                }
                string chnFileName = string.Empty;
                chnFileName = string.Format("{0}.chn", filename);
                return chnFileName;
            }
        }

        /// <summary>
        /// 智能辅助诊断结果1
        /// </summary>
        private Int16 resultID1 = 0;
        /// <summary>
        /// The four ResultID and three ResultWaveID properties are plain stores without change
        /// notification. Bound views are not refreshed when these change after binding.
        /// </summary>
        public Int16 ResultID1
        {
            get { return resultID1; }
            set { resultID1 = value; }
        }

        /// <summary>
        /// 智能辅助诊断结果2
        /// </summary>
        private Int16 resultID2 = 0;
        public Int16 ResultID2
        {
            get { return resultID2; }
            set { resultID2 = value; }
        }

        /// <summary>
        /// 智能辅助诊断结果3
        /// </summary>
        private Int16 resultID3 = 0;
        public Int16 ResultID3
        {
            get { return resultID3; }
            set { resultID3 = value; }
        }

        /// <summary>
        /// 智能辅助诊断结果4
        /// </summary>
        private Int16 resultID4 = 0;
        public Int16 ResultID4
        {
            get { return resultID4; }
            set { resultID4 = value; }
        }

        /// <summary>
        /// 故障录波器1
        /// </summary>
        public int FaultWaveID1 = 0;

        /// <summary>
        /// 故障录波器2
        /// </summary>
        public int FaultWaveID2 = 0;

        /// <summary>
        /// 故障录波器3
        /// </summary>
        public int FaultWaveID3 = 0;

        /// <summary>
        /// 智能辅助诊断录波1
        /// </summary>
        private int resultWaveID1 = 0;
        public int ResultWaveID1
        {
            get { return resultWaveID1; }
            set { resultWaveID1 = value; }
        }

        /// <summary>
        /// 智能辅助诊断录波2
        /// </summary>
        private int resultWaveID2 = 0;
        public int ResultWaveID2
        {
            get { return resultWaveID2; }
            set { resultWaveID2 = value; }
        }

        /// <summary>
        /// 智能辅助诊断录波3
        /// </summary>
        private int resultWaveID3 = 0;
        public int ResultWaveID3
        {
            get { return resultWaveID3; }
            set { resultWaveID3 = value; }
        }

        /// <summary>
        /// 置信度1
        /// </summary>
        private Int16 selfEstimate1 = 0;
        /// <summary>
        /// Announces both SelfEstimate1 and SelfEstimateStr1, because the text is computed from
        /// this value and would otherwise show stale in the view. The other three SelfEstimate
        /// setters follow the same pattern.
        /// </summary>
        public Int16 SelfEstimate1
        {
            get { return selfEstimate1; }
            set 
            { 
                selfEstimate1 = value;
                NotifyPropertyChanged(() => SelfEstimate1);
                NotifyPropertyChanged(() => SelfEstimateStr1);
            }
        }

        /// <summary>
        /// 置信度2
        /// </summary>
        private Int16 selfEstimate2 = 0;
        public Int16 SelfEstimate2
        {
            get { return selfEstimate2; }
            set
            {
                selfEstimate2 = value;
                NotifyPropertyChanged(() => SelfEstimate2);
                NotifyPropertyChanged(() => SelfEstimateStr2);
            }
        }

        /// <summary>
        /// 置信度3
        /// </summary>
        private Int16 selfEstimate3 = 0;
        public Int16 SelfEstimate3
        {
            get { return selfEstimate3; }
            set
            {
                selfEstimate3 = value;
                NotifyPropertyChanged(() => SelfEstimate3);
                NotifyPropertyChanged(() => SelfEstimateStr3);
            }
        }

        /// <summary>
        /// 置信度4
        /// </summary>
        private Int16 selfEstimate4 = 0;
        public Int16 SelfEstimate4
        {
            get { return selfEstimate4; }
            set
            {
                selfEstimate4 = value;
                NotifyPropertyChanged(() => SelfEstimate4);
                NotifyPropertyChanged(() => SelfEstimateStr4);
            }
        }

        /// <summary>
        /// Maps confidence 0 to low, 1 to medium and 2 to high. Any other value, such as 5 or -1,
        /// also reads as medium.
        /// </summary>
        public string SelfEstimateStr1
        {
            get
            {
                string _SelfEstimateStr = string.Empty;
                switch (SelfEstimate1)
                {
                    case 0:
                        _SelfEstimateStr = "（准确度：低）";
                        break;
                    case 1:
                        _SelfEstimateStr = "（准确度：中）";
                        break;
                    case 2:
                        _SelfEstimateStr = "（准确度：高）";
                        break;
                    default:
                        _SelfEstimateStr = "（准确度：中）";
                        break;
                }
                return _SelfEstimateStr;
            }
        }

        /// <summary>
        /// Same mapping as SelfEstimateStr1, applied to SelfEstimate2.
        /// </summary>
        public string SelfEstimateStr2
        {
            get
            {
                string _SelfEstimateStr = string.Empty;
                switch (SelfEstimate2)
                {
                    case 0:
                        _SelfEstimateStr = "（准确度：低）";
                        break;
                    case 1:
                        _SelfEstimateStr = "（准确度：中）";
                        break;
                    case 2:
                        _SelfEstimateStr = "（准确度：高）";
                        break;
                    default:
                        _SelfEstimateStr = "（准确度：中）";
                        break;
                }
                return _SelfEstimateStr;
            }
        }

        /// <summary>
        /// Same mapping as SelfEstimateStr1, applied to SelfEstimate3.
        /// </summary>
        public string SelfEstimateStr3
        {
            get
            {
                string _SelfEstimateStr = string.Empty;
                switch (SelfEstimate3)
                {
                    case 0:
                        _SelfEstimateStr = "（准确度：低）";
                        break;
                    case 1:
                        _SelfEstimateStr = "（准确度：中）";
                        break;
                    case 2:
                        _SelfEstimateStr = "（准确度：高）";
                        break;
                    default:
                        _SelfEstimateStr = "（准确度：中）";
                        break;
                }
                return _SelfEstimateStr;
            }
        }

        /// <summary>
        /// Same mapping as SelfEstimateStr1, applied to SelfEstimate4.
        /// </summary>
        public string SelfEstimateStr4
        {
            get
            {
                string _SelfEstimateStr = string.Empty;
                switch (SelfEstimate4)
                {
                    case 0:
                        _SelfEstimateStr = "（准确度：低）";
                        break;
                    case 1:
                        _SelfEstimateStr = "（准确度：中）";
                        break;
                    case 2:
                        _SelfEstimateStr = "（准确度：高）";
                        break;
                    default:
                        _SelfEstimateStr = "（准确度：中）";
                        break;
                }
                return _SelfEstimateStr;
            }
        }

        /// <summary>
        /// 水平偏移倍数1
        /// </summary>
        private Int16 charValue1 = 0;
        /// <summary>
        /// The four CharValue setters notify on every assignment, even when the value is unchanged.
        /// </summary>
        public Int16 CharValue1
        {
            get { return charValue1; }
            set
            {
                charValue1 = value;
                NotifyPropertyChanged(() => CharValue1);
            }
        }

        /// <summary>
        /// 水平偏移倍数2
        /// </summary>
        private Int16 charValue2 = 0;
        public Int16 CharValue2
        {
            get { return charValue2; }
            set
            {
                charValue2 = value;
                NotifyPropertyChanged(() => CharValue2);
            }
        }

        /// <summary>
        /// 水平偏移倍数3
        /// </summary>
        private Int16 charValue3 = 0;
        public Int16 CharValue3
        {
            get { return charValue3; }
            set
            {
                charValue3 = value;
                NotifyPropertyChanged(() => CharValue3);
            }
        }

        /// <summary>
        ///垂直偏移倍数4
        /// </summary>
        private Int16 charValue4 = 0;
        public Int16 CharValue4
        {
            get { return charValue4; }
            set
            {
                charValue4 = value;
                NotifyPropertyChanged(() => CharValue4);
            }
        }

        /// <summary>
        /// 处理标志（值为0表示尚未处理，1表示已处理）
        /// </summary>
        private int handleFlag = 0;
        /// <summary>
        /// Notifies only when the value actually changes, and only for HandleFlag itself. FileState
        /// picks up the change on its next read, or when a CheckFlag set re-announces it.
        /// </summary>
        public int HandleFlag
        {
            get { return handleFlag; }
            set
            { 
                if(handleFlag != value)
                {
                    handleFlag = value;
                    NotifyPropertyChanged(() => HandleFlag);
                }
            }
        }

        /// <summary>
        /// Cached fault-log base path shared by DataFileName and ChnFileName. Empty means not built
        /// yet; once built, this class never rebuilds it.
        /// </summary>
        private string filename = string.Empty;

        /// <summary>
        /// 设备标识（值为1表示网侧；值为2表示机侧；值为3表示IO板）
        /// </summary>
        public int DeviceID { get; set; }
        
        /// <summary>
        /// 查看标志（值为0表示尚未查看，值为1表示已查看）
        /// </summary>
        private int checkFlag = 0;
        /// <summary>
        /// Sets the viewed flag and, while the entry is unhandled, rewrites the stored state text
        /// to match it. Both CheckFlag and FileState are announced on every set.
        /// </summary>
        public int CheckFlag
        {
            get { return checkFlag; }
            set
            {
                checkFlag = value;
                // Only HandleFlag 0 lets the viewed flag change the text. With HandleFlag 1 the
                // FileState getter reports handled anyway; with any other value, such as 2, the
                // stored text stays as it was.
                if (HandleFlag == 0)
                {
                    // 0 gives the not-viewed text, 1 gives the viewed text, and any other value,
                    // such as 7, falls back to not viewed.
                    switch (checkFlag)
                    {
                        case 0:
                            fileState = "未查看";
                            break;
                        case 1:
                            fileState = "已查看";
                            break;
                        default:
                            fileState = "未查看";
                            break;

                    }
                }
                // Both notifications are raised even if the text did not change, so bound views
                // re-read FileState after every CheckFlag assignment.
                NotifyPropertyChanged(() => CheckFlag);
                NotifyPropertyChanged(() => FileState);
            }
        }

        /// <summary>
        /// 文件状态
        /// </summary>
        private string fileState = "未查看";
        /// <summary>
        /// Reading FileState while HandleFlag is 1 overwrites the stored text with the handled
        /// label. Otherwise it returns whatever CheckFlag or the setter last stored.
        /// </summary>
        public string FileState
        {
            get 
            {
                if (HandleFlag == 1)
                {
                    // The overwrite sticks: if HandleFlag later returns to 0, the handled label
                    // remains until CheckFlag or FileState is set again.
                    fileState = "已处理";
                }
                return fileState; 
            }
            set 
            {
                // The setter stores the text and notifies only on a real change. The next read
                // still reports handled if HandleFlag is 1.
                if (fileState != value)
                {
                    fileState = value;
                    NotifyPropertyChanged(() => FileState);
                }
            }
        }

        /// <summary>
        /// 处理结果分析配置
        /// </summary>
        private string analyticfilename = string.Empty;
        /// <summary>
        /// Builds the analytic base name once from AnalyticFilePath and FileID, then appends .cfg
        /// on each read. For example, a FilePath of .\Data\IntllgntDgnssData\3\F01\12 gives
        /// .\Data\IntllgntDgnssData\3\F01\12\AppSVN\12.cfg.
        /// </summary>
        public string AnalyticFileName
        {
            get
            {
                if (string.IsNullOrEmpty(analyticfilename))
                {
                    string strFileID = FileID.ToString();
                    analyticfilename = AnalyticFilePath + "\\" + strFileID;
                }
                string dataFileName = string.Format("{0}.cfg", analyticfilename);
                return dataFileName;
            }
        }

        /// <summary>
        /// 智能辅助诊断分析文件路径
        /// </summary>
        public string AnalyticFilePath
        {
            // Appends the AppSVN folder to FilePath on every read, so it follows the current
            // WindFieldID, FanName and FileID without caching.
            get
            {
                string analyticPath = @"\AppSVN";
                string filePath = FilePath + analyticPath;
                return filePath;
            }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            // The path is relative, so it resolves against the process's current working
            // directory. An empty FanName leaves an empty segment between the field id and the
            // file id.
            get
            {
                string windfieldid = WindFieldID.ToString();
                string fileid = FileID.ToString();
                string filePath = string.Format(@".\Data\IntllgntDgnssData\{0}\{1}\{2}", windfieldid, FanName, fileid);
                return filePath;
            }
        }

        /// <summary>
        /// Finds this fan's fault-log channel definitions by looking up the fan and then the
        /// parameter list for its type and protocol version. Returns null when the fan entry is
        /// null or when any step throws.
        /// </summary>
        public Dictionary<sbyte, IEnumerable<System.Xml.Linq.XElement>> FaultLogChanelInfoDic
        {
            get
            {
                try
                {
                    Dictionary<sbyte, IEnumerable<System.Xml.Linq.XElement>> fldic = null;
                    if (TcpProvider.Instance.Fandic[(byte)FanID] != null)
                    {
                        FanModel fanmodel = TcpProvider.Instance.Fandic[(byte)FanID];
                        // The key combines FanType and ProtocolVer, so fans of the same type but
                        // different protocol versions use different parameter lists.
                        ParaList list = FanModel.ParaListDic[new stFanType { FanType = fanmodel.FanType, ProtocolVer = fanmodel.ProtocolVer }];
                        fldic = list.FaultChanels;
                    }
                    return fldic;
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, and the failure is reported to the
                    // caller as null rather than rethrown.
                    Log.SingletonLogger.Instance.Error(ex.Message);
                    return null;
                }
            }
        }
    }
}
