/*
 * Carries one diagnosis result: the wind field and result codes, the list entry that names its
 * files, and the raw result bytes. SaveFault writes the channel information for one device as XML
 * and the raw bytes as a binary file. It returns the binary file's path, or an empty string when
 * nothing is saved.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Zaltetec.Monitoring.View.Model
{
    internal class IntllgntDgnssDataModel
    {

        #region 成员
        private Int16 m_windFieldCode;
        private Int32 m_resultCode;
        private IntllgntDgnssListModel m_intlldgnssListItem;
        private byte[] m_dgnssResultData;
        #endregion

        #region 属性
        public Int16 WindFieldCode
        {
            get { return m_windFieldCode; }
            set { m_windFieldCode = value; }
        }
        public Int32 ResultCode
        {
            get { return m_resultCode; }
            set { m_resultCode = value; }
        }
        public IntllgntDgnssListModel IntllDgnssListItem
        {
            get { return m_intlldgnssListItem; }
            set { m_intlldgnssListItem = value; }
        }

        public byte[] DgnssResultData
        {
            get { return m_dgnssResultData; }
            set { m_dgnssResultData = value; }
        }

       
        #endregion
        #region 方法
        /// <summary>
        /// 保存故障 攻保文件 波形文件
        /// </summary>
        public string SaveFault(sbyte DeviceId)
        {
            // The FaultLog folder under the list item's FilePath is created first, even when the
            // method then returns early.
            string resPath1 = this.IntllDgnssListItem.FilePath + "\\FaultLog";
            if (!Directory.Exists(resPath1))
            {
                Directory.CreateDirectory(resPath1);
            }
            if (IntllDgnssListItem.FaultLogChanelInfoDic == null)
                return string.Empty;
            try
            {
                var dic = IntllDgnssListItem.FaultLogChanelInfoDic;
                var doc = new XDocument();
                // The root element records the device id as its address attribute, and the entries
                // stored under that id become its children.
                var rootElement = new XElement("Fault", new XAttribute("address", DeviceId));
                foreach (var item in dic[DeviceId])
                    rootElement.Add(item);
                doc.Add(rootElement);
                // The XML is written before the binary file, so a failure while writing the bytes
                // leaves the XML file already saved.
                doc.Save(IntllDgnssListItem.ChnFileName);
                // FileMode.Create overwrites any existing data file.
                using (FileStream FileBinary = new FileStream(IntllDgnssListItem.DataFileName, FileMode.Create))
                {
                    FileBinary.Write(DgnssResultData, 0, DgnssResultData.Length);
                }
            }
            catch (Exception err)
            {
                Log.SingletonLogger.Instance.Fatal(err.Message);
                Log.SingletonLogger.Instance.Debug(err.StackTrace);
                return string.Empty;
            }

            return IntllDgnssListItem.DataFileName;
        }
        #endregion
    }
}
