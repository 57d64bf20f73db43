/*
 * Holds one city in a province-city-area hierarchy for data binding: its code, its province code,
 * name, coordinates as text, and its list of areas. Every setter raises a change notification
 * through ViewModelBase, so bound views refresh when any field is assigned.
 */
using System;
using System.Collections.ObjectModel;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    public class City:ViewModelBase
    {
        /// <summary>
        /// Links the city to its parent province by code; nothing here checks that the code matches
        /// a real province.
        /// </summary>
        private int provinceCode;
        private String name;
        private int code;
        /// <summary>
        /// Stays null until assigned, so consumers must handle a missing area list.
        /// </summary>
        private ObservableCollection<Area> areaList;

        public int ProvinceCode
        {
            get { return provinceCode; }
            set
            {
                provinceCode = value;
                // Notification is raised on every assignment, even when the new value equals the
                // old one.
                this.NotifyPropertyChanged(() => ProvinceCode);
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                this.NotifyPropertyChanged(() => Name);
            }
        }

        public int Code
        {
            get { return code; }
            set
            {
                code = value;
                this.NotifyPropertyChanged(() => Code);
            }
        }

        /// <summary>
        /// Coordinates are kept as strings, defaulting to empty, not null, through the initializers
        /// at the end of the class.
        /// </summary>
        public string Logitude
        {
            get { return logitude; }
            set
            {
                logitude = value;
                this.NotifyPropertyChanged(() => Logitude);
            }
        }

        public string Latitude
        {
            get { return latitude; }
            set
            {
                latitude = value;
                this.NotifyPropertyChanged(() => Latitude);
            }
        }

        public ObservableCollection<Area> AreaList
        {
            get { return areaList; }
            set
            {
                areaList = value;
                this.NotifyPropertyChanged(() => AreaList);
            }
        }

        private string logitude = "";
        private string latitude = "";
    }
}
