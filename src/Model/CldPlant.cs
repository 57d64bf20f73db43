using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Zaltetec.Monitoring.Utility.ViewModel;
using Zaltetec.Monitoring.View.Provider;


namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// Represents one wind farm marker on a map, carrying its counts of fans in each run state, its
    /// name and status, and its position. DefaultX and DefaultY hold the base position. Transform
    /// maps that base point through a WPF transform into CenterX and CenterY, and Reset restores
    /// it. X and Y are derived from the center for placing the marker. Only X and Y raise change
    /// notifications, so bindings to the other properties do not refresh on their own.
    /// </summary>
    public class CldPlant:ViewModelBase
    {
        private double centerX;
        private double centerY;
        private double _defaultX;
        private double _defaultY;
        private short _windFieldID;
        private int _nFanRunNormal;
        private int _nFanStop;
        private int _nFanFault;
        private int _nFanOffLine;
        private int nFanRunWarn;
        private int _nFanWarnStop;
        private String name;

        /// <summary>
        /// Plain base coordinate with no notification; Transform and Reset always start from this
        /// value, not from the current center.
        /// </summary>
        public double DefaultX
        {
            get { return _defaultX; }
            set { _defaultX = value; }
        }

        public double DefaultY
        {
            get { return _defaultY; }
            set { _defaultY = value; }
        }

        public short WindFieldID
        {
            get { return _windFieldID; }
            set { _windFieldID = value; }
        }

        public int FanRunNormal
        {
            get { return _nFanRunNormal; }
            set { _nFanRunNormal = value; }
        }

        public int FanStop
        {
            get { return _nFanStop; }
            set { _nFanStop = value; }
        }

        public int FanFault
        {
            get { return _nFanFault; }
            set { _nFanFault = value; }
        }

        public int FanOffLine
        {
            get { return _nFanOffLine; }
            set { _nFanOffLine = value; }
        }

        public int FanRunWarn
        {
            get { return nFanRunWarn; }
            set { nFanRunWarn = value; }
        }

        public int FanWarnStop
        {
            get { return _nFanWarnStop; }
            set { _nFanWarnStop = value; }
        }

        /// <summary>
        /// 风场名称
        /// </summary>
        public string Name
        {
            get{return this.name;}
            set { this.name = value; }
        }

        /// <summary>
        /// Offsets the center left by 10 to give the marker's top-left corner: a center of 100
        /// places the marker at 90.
        /// </summary>
        public double X
        {
            get { return this.centerX - 10; }
        }

        /// <summary>
        /// Offsets the center up by 20: a center of 50 gives a top edge of 30.
        /// </summary>
        public double Y
        {
            get { return this.centerY - 20; }
        }

        public double CenterX
        {
            get { return this.centerX; }
            set
            {
                this.centerX = value;
                // Raises the notification for X, not CenterX, because views bind to the derived
                // corner position.
                this.NotifyPropertyChanged(() => X);
            }
        }

        public double CenterY
        {
            get { return this.centerY; }
            set 
            {
                this.centerY = value;
                this.NotifyPropertyChanged(()=>Y);
            }
        }

        private FanSts _status;

        public FanSts Status
        {
            get { return _status; }
            set { _status = value;}
        }

        /// <summary>
        /// Setting the center through the properties, instead of the fields, makes X and Y notify
        /// the view.
        /// </summary>
        public void Reset()
        {
            this.CenterX = this.DefaultX;
            this.CenterY = this.DefaultY;
        }

        /// <summary>
        /// Maps the default point, not the current center, so calling this repeatedly with a zoom
        /// or pan does not compound earlier transforms.
        /// </summary>
        public void Transform(Transform transform)
        {
            Point newPoint = transform.Transform(new Point(this.DefaultX, this.DefaultY));
            this.CenterX = newPoint.X;
            this.CenterY = newPoint.Y;
        }

        /// <summary>
        /// Public nullable field, not a property, so it raises no notification.
        /// </summary>
        public ServerType? WFType = ServerType.SingleDFIG;
    }
}
