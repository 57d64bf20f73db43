/*
 * Holds one area's province code, city code, own code, name and coordinates as a bindable view
 * model. Every setter stores the value and then raises a change notification through
 * ViewModelBase, so bound views refresh. No setter compares the old and new values, so assigning
 * an unchanged value still raises a notification.
 */
using System.Xml.XPath;

using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Utility.ViewModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zaltetec.Monitoring.View.Model
{
    public class Area : ViewModelBase
    {
        private int provinceCode;
        public int ProvinceCode
        {
            get { return this.provinceCode; }
            set
            {
                this.provinceCode = value;
                this.NotifyPropertyChanged(() => this.ProvinceCode);
            }
        }

        private int cityCode;
        public int CityCode
        {
            get { return this.cityCode; }
            set
            {
                this.cityCode = value;
                this.NotifyPropertyChanged(() => this.CityCode);
            }
        }

        private string name;
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.NotifyPropertyChanged(() => this.Name);
            }
        }

        private int code;
        public int Code
        {
            get { return this.code; }
            set
            {
                this.code = value;
                this.NotifyPropertyChanged(() => this.Code);
            }
        }

        /// <summary>
        /// Longitude and latitude are kept as strings and start as empty rather than null, so
        /// bindings show blank text until they are set. No numeric parsing or range check happens
        /// here.
        /// </summary>
        private string logitude = "";
        public string Logitude
        {
            get { return logitude; }
            set 
            {
                logitude = value;
                this.NotifyPropertyChanged(() => this.Logitude);
            }
        }

        private string latitude = "";
        public string Latitude
        {
            get { return latitude; }
            set 
            {
                latitude = value;
                this.NotifyPropertyChanged(() => this.Latitude);
            }
        }

    }
}
