/*
 * Represents one row of a fault or wave-record file list for a fan, raising change notifications
 * so WPF bindings refresh. Local paths are built as
 * StartupPath\Data\FaultData\<WindFieldName>\<FanName>\<DeviceName>_<FileID>_<timestamp> plus an
 * extension chosen from nFiletype and FileType. The fan and its channel definitions are looked up
 * through TcpProvider.Instance.Fandic by FanID. CanDownload and CanOpen follow FileName: an empty
 * name means the file can be downloaded, a set one that it can be opened.
 */
using System;
using System.Xml.Linq;
using Zaltetec.Monitoring.Utility.ViewModel;
using System.Windows.Forms;
using Zaltetec.Monitoring.View.Provider;
using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.Model
{
    public class FileListModel : ViewModelBase
    {
        public short FanID { get;set; }
        public Client.WAVE_RECORD WaveRecord { get; set; }
        /// <summary>
        /// Looks the fan up by FanID cast to byte; any exception from the lookup, such as an absent
        /// key, yields null instead.
        /// </summary>
        public FanModel FanModel
        {
            get
            {
                try
                {                    
                    return TcpProvider.Instance.Fandic[(byte)FanID];
                }
                catch
                {
                    return null;
                }
            }
        }

        private int index;
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                NotifyPropertyChanged(() => Index);
            }
        }

        private string fanName;
        public string FanName
        {
            get { return fanName; }
            set
            {
                fanName = value;
                NotifyPropertyChanged(() => FanName);
            }
        }

        private string datetime;
        public string Datetime
        {
            get { return datetime; }
            set
            {
                datetime = value;
                NotifyPropertyChanged(() => Datetime);
            }
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                NotifyPropertyChanged(()=>FileName);
                // CanDownload and CanOpen are computed from FileName, so they are re-announced
                // here for bindings to refresh.
                NotifyPropertyChanged(() => CanDownload);
                NotifyPropertyChanged(() => CanOpen);
            }
        }

        /// <summary>
        /// True while FileName is null or empty; CanOpen is always its negation.
        /// </summary>
        public bool CanDownload { get { return string.IsNullOrEmpty(FileName); } }
        public bool CanOpen { get { return !CanDownload; } }
        public string DeviceName { get; set; }
        public sbyte Device { get; set; }
        public DateTime Rawdatetime { get; set; }
        private string fileType;
        public string FileType
        {
            get { return fileType; }
            set
            {
                fileType = value;
                NotifyPropertyChanged(() => FileType);
            }
        }

        private string size;
        public string Size
        {
            get { return size; }
            set
            {
                size = value;
                NotifyPropertyChanged(() => Size);
            }
        }

        private int fileID;
        /// <summary>
        /// Unlike the other properties, FileID raises no change notification.
        /// </summary>
        public int FileID
        {
            get { return fileID; }
            set
            {
                fileID = value;
            }
        }

        public string FilePath
        {
            get
            {
                // Recomputed on each read, e.g. StartupPath D:\App, wind field WF1 and fan F03
                // give D:\App\Data\FaultData\WF1\F03.
                return string.Format("{0}\\Data\\FaultData\\{1}\\{2}", Application.StartupPath,TcpProvider.Instance.WindFieldName,FanName);
            }
        }

        public string ChnFileName
        {
            // The base name is built once and cached in filename, shared with DataFileName, so
            // later changes to DeviceName, FileID, Rawdatetime or FanName do not alter it;
            // DeviceName Conv and FileID 12 give <FilePath>\Conv_12_<yyyy-MM-dd_HH-mm-ss>.chn.
            get
            {
                if (string.IsNullOrEmpty(filename))
                {
                    filename = string.Format("{0}\\{1}_{2}_{3}", FilePath, DeviceName, FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                }
                return string.Format("{0}.chn", filename);
            }
        }
        public string DataFileName
        {
            get
            {
                if (string.IsNullOrEmpty(filename))
                {
                    filename = string.Format("{0}\\{1}_{2}_{3}", FilePath, DeviceName, FileID, Rawdatetime.ToString("yyyy-MM-dd_HH-mm-ss"));
                }
                var filePath = string.Empty;
                // nFiletype above 100 takes precedence and gives .hwd; otherwise a FileType of
                // 故障录波 gives .frd and anything else .crb.
                if (nFiletype > 100)
                {
                    filePath = string.Format("{0}.hwd", filename);
                }
                else if (FileType == "故障录波")
                {
                    filePath = string.Format("{0}.frd", filename);
                }
                else
                {
                    filePath = string.Format("{0}.crb", filename);
                }
                return filePath;
            }
        }

        /// <summary>
        /// Starts at -1, so the extension is .frd or .crb until nFiletype is set above 100.
        /// </summary>
        public sbyte nFiletype=-1;
        /// <summary>
        /// Empty means the base name has not yet been built by ChnFileName or DataFileName.
        /// </summary>
        private string filename = string.Empty;
        /// <summary>
        /// Fetches channel definitions from FanModel.ParaListDic keyed by the fan's FanType and
        /// ProtocolVer: fault channels when FileType is 故障录波, LVRT channels otherwise. A null fan
        /// entry returns null, and any exception such as a missing key is logged and returns null
        /// too.
        /// </summary>
        public Dictionary<sbyte, IEnumerable<XElement>> ChanelInfoDic
        {
            get
            {
                try
                {
                    Dictionary<sbyte, IEnumerable<XElement>> chanelDic = null ;
                    if(TcpProvider.Instance.Fandic[(byte)FanID]!=null   )
                    {
                        FanModel fan = TcpProvider.Instance.Fandic[(byte)FanID];
                        var paralist=FanModel.ParaListDic[ new stFanType(){FanType=fan.FanType,ProtocolVer=fan.ProtocolVer}];
                        if (FileType == "故障录波")
                        {
                            chanelDic = paralist.FaultChanels;
                        }
                        else
                        {
                            chanelDic = paralist.LvrtChanels;
                        }
                    }
                    return chanelDic;
                }
                catch (Exception ex)
                {
                    Log.SingletonLogger.Instance.Error(ex.Message);
                    return null;
                }
            }
        }

    }
}
