/*
 * A modal WPF message box that shows a line of text, a title and a system icon, with either a
 * single OK button or an OK/Cancel pair. Both constructors fill the same XAML elements in the same
 * way; only the first can attach an owner window. Each button handler sets DialogResult, which
 * closes a window opened with ShowDialog and hands back true for OK or false for Cancel and the
 * title-bar X.
 */
using Zaltetec.Monitoring.Controls.Dazzle;
using Zaltetec.Monitoring.View.Util;
using System;
using System.Windows;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// MyMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class MyMessageBox : DazzleWindow
    {
        /// <summary>
        /// 自定义messagebox弹出框，显示纯文本内容
        /// </summary>
        /// <param name="ownerwindow">消息弹出窗口的所有者窗口，需传入当前窗口句柄，如果不传则弹出窗口在屏幕居中显示</param>
        /// <param name="showtext">需要显示的消息内容</param>
        /// <param name="titletips">消息框的标题</param>
        /// <param name="msgboxbtn">消息框中按钮的数量及类型</param>
        /// <param name="msgboximg">消息框中显示的提示图片的类型</param>
        public MyMessageBox(Window ownerwindow, string showtext, string titletips = "提示", MessageBoxButton msgboxbtn = MessageBoxButton.OK, MessageBoxImage msgboximg = MessageBoxImage.Asterisk, bool showintaskbar = false)
        {
            InitializeComponent();
            Icon showicon;
            // The default branch comes before the other cases, but C# matches cases by value, not
            // by order. Hand and Stop share Error's value, so they get the error icon. Warning
            // shares Exclamation's value and gets the warning icon. None, Asterisk and Information
            // all fall to default and get the information icon.
            switch (msgboximg)
            {
                case MessageBoxImage.Error:
                    {
                        showicon = SystemIcons.Error;
                        break;
                    }
                default://MessageBoxImage.Asterisk
                    {
                        showicon = SystemIcons.Information;
                        break;
                    }
                case MessageBoxImage.Exclamation:
                    {
                        showicon = SystemIcons.Warning;
                        break;
                    }
                case MessageBoxImage.Question:
                    {
                        showicon = SystemIcons.Question;
                        break;
                    }
            }
            // The System.Drawing icon goes through a GDI HBITMAP to become a WPF ImageSource.
            // GetHbitmap creates a GDI object that this code owns. DeleteObject frees it once the
            // BitmapSource exists; without that step every dialog would leak one GDI handle.
            Bitmap icBmp = showicon.ToBitmap();
            IntPtr hBmp = icBmp.GetHbitmap();
            ImageSource showimg = Imaging.CreateBitmapSourceFromHBitmap(hBmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(hBmp);
            icBmp.Dispose();
            // OK shows only BtnSingleOK. OKCancel, and any other value such as YesNo or
            // YesNoCancel, shows BtnOK and BtnCancel and hides the single button. Focus goes to
            // the button that confirms, so Enter acts on it if the XAML marks it as default.
            switch (msgboxbtn)
            {
                case MessageBoxButton.OK:
                    {
                        BtnOK.Visibility = Visibility.Collapsed;
                        BtnCancel.Visibility = Visibility.Collapsed;
                        BtnSingleOK.Visibility = Visibility.Visible;
                        BtnSingleOK.Focus();
                        break;
                    }
                case MessageBoxButton.OKCancel:
                    {
                        BtnOK.Visibility = Visibility.Visible;
                        BtnCancel.Visibility = Visibility.Visible;
                        BtnSingleOK.Visibility = Visibility.Collapsed;
                        BtnOK.Focus();
                        break;
                    }
                default:
                    {
                        BtnOK.Visibility = Visibility.Visible;
                        BtnCancel.Visibility = Visibility.Visible;
                        BtnSingleOK.Visibility = Visibility.Collapsed;
                        BtnOK.Focus();
                        break;
                    }
            }
            // With an owner, the window stays tied to that window, and the startup position comes
            // from the XAML or the owner. Without one, the dialog is centred on the screen.
            if (ownerwindow != null)
            {
                Owner = ownerwindow;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            MsgBoxText.Text = showtext;
            MsgTips.Text = titletips;
            MsgBoxImg.Source = showimg;
            // The default is false, so the dialog does not get its own taskbar entry.
            ShowInTaskbar = showintaskbar;
        }

        /// <summary>
        /// 自定义messagebox弹出框，显示纯文本内容
        /// </summary>
        /// <param name="showtext">需要显示的消息内容</param>
        /// <param name="titletips">消息框的标题</param>
        /// <param name="msgboxbtn">消息框中按钮的数量及类型</param>
        /// <param name="msgboximg">消息框中显示的提示图片的类型</param>
        public MyMessageBox(string showtext, string titletips = "提示", MessageBoxButton msgboxbtn = MessageBoxButton.OK, MessageBoxImage msgboximg = MessageBoxImage.Asterisk, bool showintaskbar = false)
        {
            // This constructor sets no owner and does not change WindowStartupLocation. The
            // window's position therefore comes only from the XAML or WPF defaults, unlike the
            // null-owner case above, which centres it on screen.
            InitializeComponent();
            Icon showicon;
            switch (msgboximg)
            {
                case MessageBoxImage.Error:
                    {
                        showicon = SystemIcons.Error;
                        break;
                    }
                default://MessageBoxImage.Asterisk
                    {
                        showicon = SystemIcons.Information;
                        break;
                    }
                case MessageBoxImage.Exclamation:
                    {
                        showicon = SystemIcons.Warning;
                        break;
                    }
                case MessageBoxImage.Question:
                    {
                        showicon = SystemIcons.Question;
                        break;
                    }
            }
            Bitmap icBmp = showicon.ToBitmap();
            IntPtr hBmp = icBmp.GetHbitmap();
            ImageSource showimg = Imaging.CreateBitmapSourceFromHBitmap(hBmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(hBmp);
            icBmp.Dispose();
            // The button layout follows the same rules as the first constructor: OK gets one
            // button, and every other value gets OK and Cancel.
            switch (msgboxbtn)
            {
                case MessageBoxButton.OK:
                    {
                        BtnOK.Visibility = Visibility.Collapsed;
                        BtnCancel.Visibility = Visibility.Collapsed;
                        BtnSingleOK.Visibility = Visibility.Visible;
                        BtnSingleOK.Focus();
                        break;
                    }
                case MessageBoxButton.OKCancel:
                    {
                        BtnOK.Visibility = Visibility.Visible;
                        BtnCancel.Visibility = Visibility.Visible;
                        BtnSingleOK.Visibility = Visibility.Collapsed;
                        BtnOK.Focus();
                        break;
                    }
                default:
                    {
                        BtnOK.Visibility = Visibility.Visible;
                        BtnCancel.Visibility = Visibility.Visible;
                        BtnSingleOK.Visibility = Visibility.Collapsed;
                        BtnOK.Focus();
                        break;
                    }
            }
            MsgBoxText.Text = showtext;
            MsgTips.Text = titletips;
            MsgBoxImg.Source = showimg;
            ShowInTaskbar = showintaskbar;
        }
        /// <summary>
        /// 自定义messagebox OK按钮处理信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_OK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true. WPF throws if the window was opened with Show instead.
            DialogResult = true;
        }
        /// <summary>
        /// 自定义messagebox Cancel按钮处理信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel(object sender, RoutedEventArgs e)
        {
            // Returns false from ShowDialog, the same result as the X button, so callers cannot
            // tell Cancel and closing apart.
            DialogResult = false;
        }
        /// <summary>
        /// 自定义messagebox 顶部的X按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            // The custom title-bar close button reports false, just like Cancel, even when only
            // the single OK button is shown.
            DialogResult = false;
        }
    }
}
