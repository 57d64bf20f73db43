/*
 * Shows one plant unit as an image whose picture follows the Status dependency property and
 * whether TcpProvider reports wind power or PV. Status changes go through ValueChanged to
 * SetColor, which either sets a fixed image or starts a 600 ms DispatcherTimer whose timer_Tick
 * steps through four numbered frames. The timer and the frame counter are shared state between
 * SetColor, timer_Tick and the Unloaded handler. Changes that arrive before the control is loaded
 * are skipped, so the Loaded handler must call SetColor to draw the current state.
 */
namespace Zaltetec.Monitoring.View.Controls
{
    using Zaltetec.Monitoring.View.Model;
    using Zaltetec.Monitoring.View.Provider;
    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class Fan : UserControl
    {
        /// <summary>
        /// Defaults to FanSts.Nodata, and ValueChanged runs only when the stored value actually
        /// changes, so setting the same Status twice does not redraw.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(FanSts), typeof(Fan),
                                                new PropertyMetadata(FanSts.Nodata, new PropertyChangedCallback(ValueChanged)));

        /// <summary>
        /// Non-null only while the ComOK or Warn animation runs; SetColor checks it so it never
        /// starts a second timer.
        /// </summary>
        private DispatcherTimer changepictimer;
        /// <summary>
        /// Frame counter that keeps growing across timer ticks; timer_Tick maps it to frames 1 to 4
        /// with count % 4 + 1.
        /// </summary>
        private uint count = 0;

        public Fan()
        {
            this.InitializeComponent();
            object obj = this.DataContext;
            
            // Lets bindings on fanpic resolve against this control's own properties rather than
            // any inherited DataContext.
            this.fanpic.DataContext = this;
            // Hooked here so the animation timer is always released when the control leaves the
            // visual tree.
            this.Unloaded += UserControl_Unloaded;

        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fn = d as Fan;
            // Before loading, fanpic may not be ready to draw, so the change is dropped and
            // UserControl_Loaded applies the latest Status instead.
            if (!fn.IsLoaded) return;

            string name = e.Property.Name;
            if (name == null) return;

            // Only "Status" is registered with this callback, so the switch has one case.
            switch (name)
            {
                case "Status":
                    fn.SetColor();
                    break;
            }

        }

        public FanSts Status
        {
            get { return (FanSts)this.GetValue(StatusProperty); }
            set { this.SetValue(StatusProperty, value); }
        }

       
       

        /// <summary>
        /// Picks the image for the current Status, with a separate wind-power and PV picture for
        /// each state.
        /// </summary>
        private void SetColor()
        {
            // Any state that is not animated stops and drops the running timer first, so a stale
            // tick cannot overwrite the still image chosen below.
            if (Status != FanSts.ComOK && Status != FanSts.Warn)
            {
                if (changepictimer != null)
                {
                    changepictimer.Stop();
                    changepictimer = null;
                }
            }

            switch (Status)
            {
                // Nodata uses the same images as Fail, FailInv and UnknownProtocol.
                case FanSts.Nodata:
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/风车灰.png"));
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/PV灰.png"));
                        }
                    }
                    break;

                // Nodata1 uses the same images as Stop and the default case.
                case FanSts.Nodata1:
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/风车黑40x40.png"));
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/PV黑.png"));
                        }
                    }
                    break;

                case FanSts.Fail:
                case FanSts.FailInv:
                case FanSts.UnknownProtocol:
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/风车灰.png"));
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/PV灰.png"));
                        }
                    }
                    break;

                case FanSts.Alarm:
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/风车红40x40.png"));
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/PV红.png"));
                        }
                    }
                    break;

                case FanSts.ComOK:
                case FanSts.Warn:
                {
                   
                    // If the state moves from ComOK to Warn, the running timer is kept along with
                    // count, and the next tick switches to the other image set because timer_Tick
                    // reads Status each time.
                    if (changepictimer == null)
                    {
                        changepictimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(600) };
                        changepictimer.Tick += timer_Tick;
                        changepictimer.Start();


                        
                        // Draws the first frame at once instead of leaving the old image up for
                        // the first 600 ms.
                        this.timer_Tick(null,null);
                    }
                   
                    
                }
                    break;

                case FanSts.WarnStop:
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/风车黄01.png"));
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/PV黄01.png"));
                        }
                    }
                    break;

                case FanSts.Stop:
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/风车黑40x40.png"));
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/PV黑.png"));
                        }
                    }
                    break;
                // Catches any FanSts value not listed above and shows the Stop images.
                default:
                    {
                        if (TcpProvider.Instance.IsWindPower() == true)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/风车黑40x40.png"));
                        }
                        else if (TcpProvider.Instance.IsWindPower() == false)
                        {
                            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/PV黑.png"));
                        }
                    }
                    break;
            }
        }

        

        /// <summary>
        /// Redraws once on load, covering Status changes that ValueChanged skipped, and restarts
        /// the animation after an unload.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetColor();
        }

        /// <summary>
        /// Stops the animation while unloaded. Loaded calls SetColor again, which starts a new timer.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (changepictimer != null)
            {
                changepictimer.Stop();
                changepictimer.Tick -= timer_Tick;
                changepictimer = null;
            }
        }
        void timer_Tick(object sender, EventArgs e)
        {
            // Guards against a tick that is already queued when Status leaves ComOK or Warn.
            if (Status != FanSts.ComOK && Status != FanSts.Warn)
            {
                return;
            }

           
            // Builds the pack URI as prefix, base name, frame number and extension.
            StringBuilder filename = new StringBuilder();


            filename.Append(@"pack://application:,,,/Images/");



            if (Status == FanSts.ComOK)
            {
                if (TcpProvider.Instance.IsWindPower() == true)
                {
                    filename.Append("风车绿");
                }
                else if (TcpProvider.Instance.IsWindPower() == false)
                {
                    filename.Append("PV绿");
                }
            }
            else
            {
                if (TcpProvider.Instance.IsWindPower() == true)
                {
                    filename.Append("风车黄");
                }
                else if (TcpProvider.Instance.IsWindPower() == false)
                {
                    filename.Append("PV黄");
                }
            }
            
            // Frame number is count % 4 + 1, so count 0 gives "01" and count 5 gives 5 % 4 + 1,
            // which is "02". If the uint wraps to 0, 2^32 is a multiple of 4, so the cycle stays
            // unbroken.
            filename.AppendFormat(@"0{0}", (count % 4)+1);

            filename.AppendFormat(".png");


            fanpic.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(filename.ToString()));
            
            count++;
        }
    }
}
