/*
 * Shows one fan as a tile made of a percentage text, a bar whose width is the fraction Value of
 * the background track, a marker shown or hidden by ShowAdoner, and a fan graphic set from
 * FanStatus. Dependency property changes go through ValueChanged, which does nothing until the
 * control is loaded, so Loaded and every LayoutUpdated repeat the whole refresh from the current
 * property values. PointId picks which entry of the FanModel in DataContext feeds Value, by
 * setting a binding to Points[PointId].PercentValue on ValueProperty. Hovering opens an
 * information popup only while the application's fan view model is not editable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zaltetec.Monitoring.View.Model;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// FanOverview.xaml 的交互逻辑
    /// </summary>
    public partial class FanOverview : UserControl
    {
        /// <summary>
        /// Desc registers no change callback, so setting it triggers no refresh in this class.
        /// </summary>
        public static readonly DependencyProperty DescProperty = DependencyProperty.Register("Desc", typeof(string), typeof(FanOverview),
                                                                                             new PropertyMetadata(string.Empty));

        /// <summary>
        /// Value is a fraction where 1 means full: 0.75 shows as 75% and, on a 200-wide track,
        /// gives a 150-wide bar. Only a callback is given here, so the default is the float default
        /// 0.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(float),
                                                                                             typeof(FanOverview),
                                                                                             new PropertyMetadata(ValueChanged));



        /// <summary>
        /// 显示浮标
        /// </summary>
        public static readonly DependencyProperty ShowAdonerProperty = DependencyProperty.Register("ShowAdoner", typeof(bool),
                                                                                            typeof(FanOverview),
                                                                                            new PropertyMetadata(false, ValueChanged));

        /// <summary>
        /// Starts at FanSts.Nodata until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty FanStatusProperty = DependencyProperty.Register("FanStatus", typeof(FanSts),
                                                                                           typeof(FanOverview),
                                                                                           new PropertyMetadata(FanSts.Nodata, ValueChanged));

        /// <summary>
        /// Changing PointId rebinds Value to a different entry of the FanModel's Points; the
        /// default 0 means Points[0].
        /// </summary>
        public static readonly DependencyProperty PointIdProperty = DependencyProperty.Register("PointId", typeof(int),
                                                                                           typeof(FanOverview),
                                                                                           new PropertyMetadata(0, ValueChanged));

        public string Desc
        {
            get { return (string)GetValue(DescProperty); }
            set { SetValue(DescProperty, value); }
        }

        public float Value
        {
            get { return (float)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool ShowAdoner
        {
            get { return (bool)GetValue(ShowAdonerProperty); }
            set { SetValue(ShowAdonerProperty, value); }
        }

        public FanSts FanStatus
        {
            get { return (FanSts)GetValue(FanStatusProperty); }
            set { SetValue(FanStatusProperty, value); }
        }

        public int PointId
        {
            get { return (int)GetValue(PointIdProperty); }
            set { SetValue(PointIdProperty, value); }
        }

        public FanOverview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fnv = d as FanOverview;

            // 控件尚未加载时不刷新
            if (!fnv.IsLoaded)
                return;

            // Cases are matched on the names passed to Register, so renaming a property there must
            // be matched here.
            switch (e.Property.Name)
            {
                case "Value":
                    fnv.valuebox.Text = string.Format("{0:0%}", fnv.Value);
                    // The width uses backrect's ActualWidth, which is 0 before layout; this is one
                    // reason the same refresh is repeated on LayoutUpdated.
                    fnv.valuerect.Width = fnv.backrect.ActualWidth * fnv.Value;
                    break;
                case "ShowAdoner":
                    // Hidden rather than Collapsed keeps the marker's layout space, so the tile
                    // does not shift when the marker toggles.
                    fnv.adorner.Visibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Hidden;
                    break;
                case "FanStatus":
                    fnv.fan.Status = (FanSts)e.NewValue;
                    break;
                case "PointId":
                    var fanmodel = fnv.DataContext as FanModel;
                    // Without a FanModel as DataContext there is no source to bind to, so Value
                    // keeps whatever it had.
                    if (fanmodel == null)
                    {
                        return;
                    }

                    // Example: PointId 3 gives the path Points[3].PercentValue, and the new
                    // binding replaces any earlier binding on ValueProperty for this control.
                    var bindingString = string.Format("Points[{0}].PercentValue", (int) e.NewValue);
                    Binding decFactorBinding = new Binding(bindingString);
                    decFactorBinding.Source = fanmodel;
                    BindingOperations.SetBinding(fnv, ValueProperty, decFactorBinding);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs after every layout pass, so the tile follows size changes of backrect; it also sets
        /// the Points binding again each time, replacing the previous one with the same path.
        /// </summary>
        private void backrect_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                valuebox.Text = string.Format("{0:0%}", Value);
                valuerect.Width = backrect.ActualWidth * Value;

                adorner.Visibility = (ShowAdoner) ? Visibility.Visible : Visibility.Hidden;
                fan.Status = FanStatus;

                var fanmodel = this.DataContext as FanModel;
                if (fanmodel == null)
                {
                    return;
                }

                var bindingString = string.Format("Points[{0}].PercentValue", PointId);
                Binding decFactorBinding = new Binding(bindingString) { Source = fanmodel };
                BindingOperations.SetBinding(this, ValueProperty, decFactorBinding);
            }
            catch (Exception ex)
            {
                // Failures are logged, the message at Fatal and the stack trace at Debug, and are
                // not rethrown, so an exception here does not escape the layout pass.
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The popup follows the mouse only while FanViewModel.Editable is false; in edit mode
            // it is left as it is.
            if (!(Application.Current as App).FanViewModel.Editable)
            {
                popInformation.IsOpen = true;
            }
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!(Application.Current as App).FanViewModel.Editable)
            {
                popInformation.IsOpen = false;
            }
        }

        /// <summary>
        /// Performs the first full refresh that ValueChanged skipped while the control was not
        /// loaded, then sets up the Points binding from PointId.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {            
            try
            {
                valuebox.Text = string.Format("{0:0%}", Value);
                valuerect.Width = backrect.ActualWidth * Value;

                adorner.Visibility = (ShowAdoner) ? Visibility.Visible : Visibility.Hidden;
                fan.Status = FanStatus;

                var fanmodel = this.DataContext as FanModel;
                if (fanmodel == null)
                {
                    return;
                }

                var bindingString = string.Format("Points[{0}].PercentValue", PointId);
                Binding decFactorBinding = new Binding(bindingString) { Source = fanmodel };
                BindingOperations.SetBinding(this, ValueProperty, decFactorBinding);
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }
    }
}
