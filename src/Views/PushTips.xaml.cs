/*
 * A small notice window that shows tip text next to the system information icon and places itself
 * near the bottom-right corner of the work area. A one-second timer starts on Loaded. After six
 * ticks it stops and, on the UI thread, runs a closing storyboard whose completion closes the
 * window. Any button closes it sooner. On a diagnosis tip, the "now" button first switches the
 * main window to the diagnosis view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Timers;
using System.Windows.Threading;
using Zaltetec.Monitoring.Controls.Dazzle;
using Zaltetec.Monitoring.View.Util;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// PushTips.xaml 的交互逻辑
    /// </summary>
    public partial class PushTips : DazzleWindow
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so any UI work from it has
        /// to go through the Dispatcher.
        /// </summary>
        System.Timers.Timer realtimer = new System.Timers.Timer(1000);
        /// <summary>
        /// Counts ticks; a byte is enough because counting stops after the sixth.
        /// </summary>
        byte btTimes = 0;
        bool isDgnssTip = false;
        /// <summary>
        /// isOneButton shows only Btn_One, otherwise the now/later pair; every button and the title
        /// button close the window, and "now" on a diagnosis tip first jumps to the diagnosis tab.
        /// </summary>
        public PushTips(string tiptxt, bool isOneButton = true, bool isDgnssTip = false)
        {
            InitializeComponent();
            MsgBoxText.Text = tiptxt;
            this.isDgnssTip = isDgnssTip;
            if (isOneButton)
            {
                BtnOK.Visibility = Visibility.Collapsed;
                BtnCancel.Visibility = Visibility.Collapsed;
                Btn_One.Visibility = Visibility.Visible;
            }
            else
            {
                BtnOK.Visibility = Visibility.Visible;
                BtnCancel.Visibility = Visibility.Visible;
                Btn_One.Visibility = Visibility.Collapsed;
            }
        }
        private void btn_OK(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void DealWith_Now(object sender, RoutedEventArgs e)
        {
            // 新智能诊断提示：跳转到智能诊断页查看
            if (isDgnssTip)
                (Application.Current.MainWindow as MainWindow).SelectionDgnss();
            Close();
        }
        private void DealWith_Later(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DazzleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 图标
            System.Drawing.Icon iconInfo = System.Drawing.SystemIcons.Information;//没有匹配错误，不用显示问题
                    //图标构造器
            System.Drawing.Bitmap btmapInfo = iconInfo.ToBitmap();
            // GetHbitmap hands the caller a GDI bitmap handle. It is deleted once the WPF image
            // source has been created, and the managed bitmap is disposed as well.
            IntPtr ptrInfo = btmapInfo.GetHbitmap();
            System.Windows.Media.ImageSource imageSourceInfo = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ptrInfo, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            MsgBoxImg.Source = imageSourceInfo;
            NativeMethods.DeleteObject(ptrInfo);
            btmapInfo.Dispose();

            // Offsets the window from the work area's right and bottom edges; for example, a
            // 1920x1040 work area and a 300x150 window give Left 1605 and Top 865.
            Left = SystemParameters.WorkArea.Width - Width - 15;
            Top = SystemParameters.WorkArea.Height - Height - 25;

            
            BtnOK.Focus();
            realtimer.Elapsed += new ElapsedEventHandler(realtimer_Elapsed);
            realtimer.Start();
        }
        void realtimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            btTimes++;
            // The first tick that passes this test is the sixth, about six seconds after Loaded.
            if (btTimes > 5)
            {
                realtimer.Stop();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The closing brush becomes the opacity mask before the storyboard starts.
                    // Close runs only from the storyboard's Completed handler, so the animation
                    // plays out before the window goes away.
                    PushTipBorder.OpacityMask = this.Resources["ClosedBrush"] as System.Windows.Media.LinearGradientBrush;
                    Storyboard b = this.Resources["ClosedStoryboard"] as Storyboard;
                    b.Completed += delegate(object a, EventArgs c)
                    {
                        this.Close();
                    };
                    b.Begin();
                }));
            }
        }

    }
}
