/*
 * A fan overview tile that shows a fractional Value as percentage text and a proportional bar, can
 * show an adorner, and on double-click restarts an external tool for the fan in its data context.
 * Property changes funnel into one static callback that updates the named visual elements, but
 * only once the control is loaded. The double-click path reads the FanModel and global provider
 * settings to build the tool's command line.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Provider;
namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// 风机总览
    /// </summary>
    public partial class FanOverView2 : UserControl
    {
        public static readonly DependencyProperty DescProperty =
            DependencyProperty.Register("Desc", typeof(string), typeof(FanOverView2), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(float), typeof(FanOverView2), new PropertyMetadata(ValueChanged));



        public static readonly DependencyProperty ShowAdonerProperty =
            DependencyProperty.Register("ShowAdoner", typeof(bool), typeof(FanOverView2), new PropertyMetadata(false, ValueChanged));

        public FanOverView2()
        {
            InitializeComponent();
        }

        public string Desc
        {
            get
            {
                return (string)GetValue(DescProperty);
            }
            set
            {
                SetValue(DescProperty, value);
            }
        }

        public float Value
        {
            get
            {
                return (float)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public bool ShowAdoner
        {
            get
            {
                return (bool)GetValue(ShowAdonerProperty);
            }
            set
            {
                SetValue(ShowAdonerProperty, value);
            }
        }

        /// <summary>
        /// Shared change callback, dispatched on the property name; it assumes d is a FanOverView2
        /// and does nothing before Loaded, so a value set earlier only shows after a later change.
        /// </summary>
        static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var uc = d as FanOverView2;
            if (!uc.IsLoaded)
                return;
            //值改变，刷新
            switch (e.Property.Name)
            {
                case "Value":
                    // Value is a fraction: 0.756 shows as "76%", and on a 200-wide backrect a
                    // Value of 0.25 gives a 50-wide bar.
                    uc.valuebox.Text = string.Format("{0:0%}", uc.Value);
                    uc.valuerect.Width = uc.backrect.ActualWidth * uc.Value;
                    break;
                case "ShowAdoner":
                    uc.adorner.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
                    break;
                case "FanStatus":
                    uc.fan.Status = (FanSts)e.NewValue;
                    break;
                // Rebinds Value to the PercentValue of the fan point with the new index, e.g. 4
                // gives the path Points[4].PercentValue on the FanModel; without a FanModel
                // context nothing is bound.
                case "PointId":
                    var fan = uc.DataContext as FanModel;
                    if (fan == null)
                        return;
                    var path = string.Format("Points[{0}].PercentValue", (int)e.NewValue);
                    var binding = new Binding(path) { Source = fan };
                    BindingOperations.SetBinding(uc, ValueProperty, binding);
                    break;
            }
        }

        //启动hopeInsight
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var fan = this.DataContext as FanModel;
            if (fan == null || !fan.IsComOK) //去除通讯中断
                return;

            // 关闭hopeinsight.exe
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            // Only the first running process whose name contains the tool name is ended before the
            // new one starts.
            foreach (System.Diagnostics.Process process in processes)
            {
                if (process.ProcessName.Contains("hopeInsight"))
                {
                    process.Kill();
                    break;
                }
            }
            // The executable sits in a tool subfolder of the application's startup directory.
            var p = string.Format("{0}\\hopeInsight\\hopeInsight.exe", System.Windows.Forms.Application.StartupPath);
            System.Diagnostics.ProcessStartInfo startinfo = new System.Diagnostics.ProcessStartInfo(p);
           
            var arg = new System.Text.StringBuilder();
            // Arguments form one comma-separated string: fan type, protocol version, wind field
            // id, fan id, fan name and user role, in that order.
            arg.AppendFormat("{0},{1},{2},{3},{4},{5}", fan.FanType, fan.ProtocolVer, TcpProvider.Instance.WindFieldID, fan.Fanid,fan.Name, CldTcpProvider.Instance.UserRole);
            startinfo.Arguments = arg.ToString();
            // Start failures are logged rather than thrown, so the UI keeps running.
            try
            {
                System.Diagnostics.Process.Start(startinfo);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
            
        }
    }
}
