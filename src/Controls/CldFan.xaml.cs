/*
 * Shows one plant as a status icon on a canvas, with the plant's device totals as text. A CldPlant
 * given to the constructor becomes the DataContext, and Status, Canvas.Top and Canvas.Left are
 * bound to its Status, Y and X. Each Status change after load, and the load itself, runs SetColor.
 * SetColor either sets one fixed image or, for ComOK and Warn, starts a 600 ms DispatcherTimer
 * whose ticks cycle through four animation frames. The timer field is shared state: SetColor and
 * the Unloaded handler stop it and set it to null, and a new timer is created only while the field
 * is null.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using Zaltetec.Monitoring.View.Model;
using System.Windows.Markup;
using System.Windows.Threading;
using Zaltetec.Monitoring.View.Provider;


namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// 风机
    /// </summary>
    public partial class CldFan
    {
        /// <summary>
        /// 风机状态转图片定时器。
        /// </summary>
        private DispatcherTimer changepictimer;
        /// <summary>
        /// 动画图片的帧计数。
        /// </summary>
        private uint count = 0;

        /// <summary>
        /// Sets no DataContext. SetColor casts DataContext to CldPlant to read WFType, so a plant
        /// has to be assigned before the control loads with any status other than ComOK or Warn.
        /// </summary>
        public CldFan()
        {
            InitializeComponent();
            // Unloaded is hooked in code so the animation timer is stopped whenever the control
            // leaves the tree, whichever constructor was used.
            this.Unloaded += UserControl_Unloaded;
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="plant">机位模型。</param>
        public CldFan(CldPlant plant)
        {
            InitializeComponent();
            this.Unloaded += UserControl_Unloaded;
            // The bindings below resolve against this plant, so Status, Y and X are read from the
            // CldPlant.
            this.DataContext = plant;
            // Binding Status routes every plant status change through ValueChanged, and from there
            // to SetColor.
            this.SetBinding(CldFan.StatusProperty, "Status");
            this.SetBinding(Canvas.TopProperty, "Y");
            this.SetBinding(Canvas.LeftProperty, "X");

            // The total is the sum of all six fan counts. For example, fault 2, offline 1, normal
            // 10, run-warn 0, stop 3 and warn-stop 1 shows "17 台". These texts are written once
            // here rather than bound.
            tbfanall.Text = string.Format("{0} 台", plant.FanFault + plant.FanOffLine + plant.FanRunNormal + plant.FanRunWarn+plant.FanStop + plant.FanWarnStop);
            tbfanfault.Text = string.Format("{0} 台", plant.FanFault);
            tbfanrun.Text = string.Format("{0} 台", plant.FanRunNormal);
        }

        /// <summary>
        /// 风机状态属性改变事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //风机状态属性改变
            CldFan cfan = d as CldFan;
            // Changes that arrive before the control is loaded are ignored here.
            // UserControl_Loaded calls SetColor, which applies the Status current at that time.
            if (!cfan.IsLoaded)
            { return; }
            var propertyName = e.Property.Name;
            // Only the Status property is registered with this callback, so in practice the Status
            // case is the only one that runs.
            switch (propertyName)
            {
                case "Status":
                    {
                        cfan.SetColor();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 风机状态。
        /// </summary>
        public FanSts Status
        {
            get { return (FanSts)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// 风机状态的依赖属性。
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(FanSts), typeof(CldFan),
              new PropertyMetadata(FanSts.Nodata, new PropertyChangedCallback(ValueChanged)));

        /// <summary>
        /// 设置风机显示颜色。
        /// </summary>
        private void SetColor()
        {
            // Any status that is not animated ends the frame timer. Clearing the field lets a
            // later ComOK or Warn start a new timer through the null check below.
            if ((Status != FanSts.ComOK) && (Status != FanSts.Warn))
            {
                if (changepictimer != null)
                {
                    changepictimer.Stop();//注意：不能写为changepictimer.Enabled = false;
                    changepictimer = null;
                }
            }
            switch (Status)
            {
                case FanSts.Nodata://掉线
                    // Every fixed-image case chooses between two image sets, one for a SingleSolar
                    // plant and one for any other WFType.
                    if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/PV灰.png"));
                    }
                    else
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/风车灰.png"));
                    }
                    
                    break;
                case FanSts.Nodata1://未知
                    
                    if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/PV黑.png"));
                    }
                    else
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/风车黑40x40.png"));
                    }
                    break;
                // Fail, FailInv and UnknownProtocol share the same image as Nodata.
                case FanSts.Fail:
                case FanSts.FailInv:
                case FanSts.UnknownProtocol:
                    
                    if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/PV灰.png"));
                    }
                    else
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/风车灰.png"));
                    }
                    break;
                case FanSts.Alarm:
                    if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/PV红.png"));
                    }
                    else
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/风车红40x40.png"));
                    }

                    break;
                // ComOK and Warn get no fixed image here; timer_Tick supplies the frames.
                case FanSts.ComOK:
                case FanSts.Warn://告警
                    // If a timer is already running, for example when the status moves from ComOK
                    // to Warn, it is kept. Its next tick reads the new Status and switches image
                    // set, and the frame count carries on without a reset.
                    if (changepictimer == null)
                    {
                        //风机软件打开时图片显示成白色，此程序框架导致不显示红绿风机，所以用颜色定时器来修改颜色
                        changepictimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(600) };
                        // The call to timer_Tick below shows the first frame immediately instead
                        // of after the first 600 ms interval.
                        changepictimer.Tick += new EventHandler(timer_Tick);
                        changepictimer.Start();
                        //马上显示第一帧图片。
                        timer_Tick(null, null);
                    }
                    break;
                case FanSts.WarnStop:
                    if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/PV黄01.png"));
                    }
                    else
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/风车黄01.png"));
                    }
                    break;
                case FanSts.Stop:
                    
                    if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/PV黑.png"));
                    }
                    else
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/风车黑40x40.png"));
                    }
                    break;
                // Stop, and any status not listed, shows the same image as Nodata1.
                default:
                    
                    if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/PV黑.png"));
                    }
                    else
                    {
                        this.fanpic.Source = new BitmapImage(new Uri("pack://application:,,,/Images/风车黑40x40.png"));
                    }
                    break;
            }
        }

        /// <summary>
        /// 控件初始化完成时设置颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This applies the bound Status on first display, because ValueChanged skips changes
            // made before load.
            SetColor();
        }

        /// <summary>
        /// 控件卸载时停止动画定时器，再次加载时由SetColor重新启动。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer ends the 600 ms ticks while the control is off screen. Nulling it
            // lets SetColor start a fresh one if the control loads again.
            if (changepictimer != null)
            {
                changepictimer.Stop();
                changepictimer = null;
            }
        }

        /// <summary>
        /// 定时器的事件，循环切换绿色或黄色的动画图片。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void timer_Tick(object sender, EventArgs e)
        {
            // A tick that fires after the status has left ComOK or Warn changes nothing.
            if ((Status != FanSts.ComOK) && (Status != FanSts.Warn))
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            // The image path is assembled from a fixed prefix, a set name chosen by status and
            // WFType, a two-digit frame number and ".png".
            sb.Append(@"pack://application:,,,/Images/");
            if (Status == FanSts.ComOK)
            {
                if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                {
                    sb.Append("PV绿");
                }
                else
                {
                    sb.Append("风车绿");
                }
            }
            else
            {
                if ((this.DataContext as CldPlant).WFType == ServerType.SingleSolar)
                {
                    sb.Append("PV黄");
                }
                else
                {
                    sb.Append("风车黄");
                }
            }
            // The frame number cycles 1 to 4. For example, count 5 gives 5 % 4 + 1 = 2, so the
            // frame suffix is "02". Since 2^32 is a multiple of 4, the cycle stays unbroken when
            // the uint count wraps.
            sb.AppendFormat("0{0}", (count) % 4 + 1);
            sb.AppendFormat(@".png");
            this.fanpic.Source = new BitmapImage(new Uri(sb.ToString()));
            // The count is not reset when the status changes, so the animation continues from the
            // current frame.
            count++;
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        
    }
}
