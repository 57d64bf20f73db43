/*
 * Plain data holder for one alarm entry: a description text, an integer level and a file name,
 * each exposed through a get/set property over its own private field, with no validation or change
 * notification.
 */
using System.Data.SQLite;
using System.Windows;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.HWChannel
{
    public class AlarmDetail
    {
        private string m_desc;

        public string Desc
        {
            get { return this.m_desc; }
            set { this.m_desc = value; }
        }

        private int m_level;

        public int Level
        {
            get { return this.m_level; }
            set { this.m_level = value; }
        }

        private string m_filename;

        public string FileName
        {
            get { return this.m_filename; }
            set { this.m_filename = value; }
        }
    }
}
