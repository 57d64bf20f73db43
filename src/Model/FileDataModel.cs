/*
 * Writes a downloaded file to disk. It creates the target folder, then, for file types below 100,
 * saves an XML channel description under a Fault element tagged with the device address, and
 * finally writes the raw bytes to the data file. It returns the data file path on success, and an
 * empty string when there is no channel dictionary or any step fails.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Zaltetec.Monitoring.Log;

namespace Zaltetec.Monitoring.View.Model
{
    public class FileDataModel
    {
        private int _resultCode;

        public int ResultCode
        {
            get { return _resultCode; }
            set { _resultCode = value; }
        }

        private FileListModel _filelist;
        /// <summary>
        /// 文件列表信息
        /// </summary>
        public FileListModel FileList
        {
            get { return _filelist; }
            set { _filelist = value; }
        }

        /// <summary>
        /// 文件数据流
        /// </summary>
        private byte[] _filedata;

        public byte[] FileData
        {
            get { return _filedata; }
            set { _filedata = value; }
        }

        /// <summary>
        /// FileList must be set before calling, because it is read outside the try block, so a null
        /// FileList throws to the caller instead of being logged.
        /// </summary>
        public string Save()
        {
            String fileDir = FileList.FilePath;

            // The folder is created before the dictionary check, so even the early empty return
            // leaves the directory in place.
            if (!Directory.Exists(fileDir))
            {
                Directory.CreateDirectory(fileDir);
            }

            if (FileList.ChanelInfoDic == null)
            {
                return string.Empty;
            }

            try
            {
                // Type codes of 100 and above skip the channel XML and write only the data bytes.
                if (FileList.nFiletype < 100)
                {
                    var dic = FileList.ChanelInfoDic;

                    XDocument document = new XDocument();
                    XElement eleFault = new XElement("Fault", new XAttribute("address", FileList.Device));
                    foreach (var item in dic[FileList.Device])
                    {
                        eleFault.Add(item);
                    }

                    document.Add(eleFault);
                    document.Save(FileList.ChnFileName);
                }

                // FileMode.Create overwrites any existing file of the same name.
                using (FileStream fs = new FileStream(FileList.DataFileName, FileMode.Create))
                {
                    fs.Write(FileData, 0, FileData.Length);

                    return FileList.DataFileName;
                }                
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as an empty string, so callers must treat an
                // empty result as a failed save.
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                return string.Empty;
            }
        }
    }
}
