/*
 * A message record holding severity, time and description, exposed as plain get/set properties on
 * a ViewModelBase.
 */
using System;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 消息实体类
    /// </summary>
    public class Message:ViewModelBase
    {
        /// <summary>
        /// These setters only store the value and raise no change notification, unlike SURPModel
        /// and UserModel.
        /// </summary>
        private Severity severity;

        /// <summary>
        /// 消息严重程度
        /// </summary>
        public Severity Severity
        {
            get { return severity; }
            set { severity = value; }
        }

        private DateTime time;

        /// <summary>
        /// 消息产生时间
        /// </summary>
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        private string desc;

        /// <summary>
        /// 消息描述
        /// </summary>
        public string Desc
        {
            get { return desc; }
            set { desc = value; }
        }
    }
}
