/*
 * Shows the fans as draggable controls over a map whose background image comes from Images\Image
 * under the startup folder. On load it builds one Fan2 control for each fan model in App's
 * FanViewModel, applies any positions saved in FanMap.xml and publishes the controls through Fans.
 * While the edit checkbox is on, the mouse handlers use IsMouseDown, mouseCtrl and mousePoint to
 * drag a pressed fan and write its Canvas position back to its model. Complete saves every
 * position to FanMap.xml. Cancel reloads the saved positions over the dragged ones.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Collections.Generic;

using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Fan2 = Zaltetec.Monitoring.View.Controls.Fan2;
using Image = System.Windows.Controls.Image;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// FanDistributionMap.xaml 的交互逻辑
    /// </summary>
    public partial class FanDistributionMap : UserControl, INotifyPropertyChanged
    {
        #region 拖动地图上的风机设置

        bool IsMouseDown = false;       // 左键是否按下
        object mouseCtrl = null;        // 当前按下的风机对象
        /// <summary>
        /// Last mouse position relative to map during a drag. Each move replaces it, so the next
        /// move only adds the new offset.
        /// </summary>
        Point mousePoint;

        /// <summary>
        /// Gates every drag handler. While it is false, presses, moves and releases on fans are
        /// ignored.
        /// </summary>
        bool canEditPosition = false;        // 是否可以编辑风机点位置

        /// <summary>
        /// Becomes true when editing is switched on and is cleared only after a successful save.
        /// Cancel returns at once while it is false.
        /// </summary>
        bool bMapChanged = false; //地图是否调整过

        #endregion

        #region 属性

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Read-only and fixed at DisplayMode.All. There is no setter, so no filtering applies
        /// here.
        /// </summary>
        public DisplayMode SelectedDisplayMode 
        {
            get
            {
                return DisplayMode.All;
            }
        }

        List<FrameworkElement> fans;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment. Code that wants bindings to
        /// refresh therefore assigns a new list instead of editing the current one.
        /// </summary>
        public List<FrameworkElement> Fans
        {
            get
            {
                return fans;
            }
            set
            {
                fans = value;
                OnPropertyChanged("Fans");
            }
        }

        #endregion

        public FanDistributionMap()
        {
            this.InitializeComponent();

            // Bindings on this control resolve against its own properties, such as Fans.
            DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Image imge = new Image();
            imge.Stretch = System.Windows.Media.Stretch.UniformToFill;

             string myDocPath =
                                System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

             // The background file has no extension. It is the same path that MenuItem_Click
             // overwrites when a new picture is chosen.
             string fileOfImage = string.Format(@"{0}\Images\Image",
                                   System.Windows.Forms.Application.StartupPath);
            imge.Source = new BitmapImage(new Uri(fileOfImage));
            map.Background = new System.Windows.Media.ImageBrush(imge.Source);

            List<FrameworkElement> fans = new List<FrameworkElement>();

            // Each fan model is wrapped in a Fan2 control. MouseDown is hooked here so that the
            // control can later be dragged once editing is enabled.
            foreach (var fan in (Application.Current as App).FanViewModel.Fans)
            {
                Controls.Fan2 label = new Controls.Fan2(fan);
                label.MouseDown += new MouseButtonEventHandler(label1_MouseDown);//编辑风机位置事件
                fans.Add(label);
            }
            //根据fanmap.xml调整点位置
            try
            {
                // If loading or parsing fails, the catch below still publishes the controls,
                // keeping the positions their models already had.
                var xml = System.Xml.Linq.XDocument.Load(System.Windows.Forms.Application.StartupPath + @"\FanMap.xml");

                var locationData =
                    from serverInfo in xml.Descendants("params").Descendants("param")
                    select serverInfo;

                // Maps a fan id to its saved point. If an id appears twice, the first entry wins.
                // Entries with unparsable coordinates, or with -1 in either coordinate (the
                // placeholder written by Btn_EditMapComplete), are skipped.
                Dictionary<byte, Point> dicPointInfo = new Dictionary<byte, Point>();
                foreach (var location in locationData)
                {
                    double x; byte id;
                    // A param with no CanvasX, CanvasY or invid attribute throws at .Value. That
                    // jumps to the catch, so no saved positions are applied at all.
                    if (!double.TryParse(location.Attribute("CanvasX").Value, out x))
                        continue;
                    double y;
                    if (!double.TryParse(location.Attribute("CanvasY").Value, out y))
                        continue;
                    if (x == -1)
                        continue;
                    if (y == -1)
                        continue;
                    // The result is not checked. An invid that is not a number from 0 to 255, such
                    // as "256", leaves id as 0, and the point is stored under id 0.
                    byte.TryParse(location.Attribute("invid").Value, out id);

                    if (!dicPointInfo.ContainsKey(id))
                    {
                        dicPointInfo.Add(id, new Point { X = x, Y = y });
                    }
                }
                // Only fans whose id has a saved point are moved. Others keep their current
                // CanvasX and CanvasY.
                foreach (var floor in fans)
                {
                    var obj = floor.DataContext as Model.FanModel;
                    if (dicPointInfo.ContainsKey(obj.Fanid))
                    {
                        obj.CanvasX = dicPointInfo[obj.Fanid].X;
                        obj.CanvasY = dicPointInfo[obj.Fanid].Y;
                    }
                }
                // Both paths publish a new list, so Fans raises its change notification once the
                // positions are set.
                Fans = new List<FrameworkElement>(fans);
            }
            catch
            {
                Fans = new List<FrameworkElement>(fans);
            }

        }
        /// <summary>
        /// 添加图片：选中的图片作为地图背景，并保存为Images\Image
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "图像文件|*.jpg;*.jpeg;*.png";
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            try
            {
                // The file is read once into memory. The same bytes are decoded for display and
                // written as the saved background, so what is shown matches what is stored.
                byte[] bytes = System.IO.File.ReadAllBytes(dlg.FileName);
                map.Background = new ImageBrush(BitmapFrame.Create(new System.IO.MemoryStream(bytes)));
                // Overwrites the file that UserControl_Loaded reads. The chosen picture therefore
                // becomes the background next time this control loads.
                System.IO.File.WriteAllBytes(string.Format(@"{0}\Images\Image", System.Windows.Forms.Application.StartupPath), bytes);
            }
            catch (Exception ex)
            {
                // A read or decode failure leaves the previous background in place. A write
                // failure happens after the new background is already shown, so it displays
                // without being saved.
                Log.SingletonLogger.Instance.Error(ex.Message);
            }
        }
        /// <summary>
        /// 添加新的图片
        /// </summary>
        private void AddPicCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }
        /// <summary>
        /// 鼠标拖动风机位置  按下左键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (canEditPosition == false)
                return;
            // Records where the press happened relative to map and which control was pressed.
            // Window_MouseMove uses both to keep the grab offset constant.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                IsMouseDown = true;
                this.mousePoint = e.GetPosition(map);
                this.mouseCtrl = sender;
            }
        }
        /// <summary>
        /// 鼠标移动，移动风机点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (canEditPosition == false)
                return;
            if (IsMouseDown == false)
                return;
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point point = e.GetPosition(map);

                    // Keeps the control at the same offset from the pointer. With mousePoint at
                    // (100,50) and the control's Left at 80, the offset is 20; moving to (130,60)
                    // gives left = 130 - 20 = 110. With Top at 40, top = 60 - (50 - 40) = 50.
                    double left = point.X - (this.mousePoint.X - Canvas.GetLeft((UIElement)this.mouseCtrl));
                    double top = point.Y - (this.mousePoint.Y - Canvas.GetTop((UIElement)this.mouseCtrl));

                    Canvas.SetLeft((UIElement)this.mouseCtrl, left);
                    Canvas.SetTop((UIElement)this.mouseCtrl, top);
                    // The new position is also written to the fan's model. Btn_EditMapComplete
                    // saves from the model, not from the Canvas properties.
                    var fanData = (this.mouseCtrl as Controls.Fan2).DataContext as Model.FanModel;
                    fanData.CanvasX = left;
                    fanData.CanvasY = top;
                    this.mousePoint = point;
                }
        }
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (canEditPosition == false)
                return;
            if (IsMouseDown == false)
                return;
                // Ends the drag. mouseCtrl keeps the old control, but it is ignored until the next
                // left press sets IsMouseDown again.
                IsMouseDown = false;
           
        }


        /// <summary>
        /// Walks up the visual tree starting at obj's parent, not obj itself. It returns the
        /// nearest ancestor of type T, or null once the root is passed.
        /// </summary>
        public T GetParentObject<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// 改变地图可移动性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbMapMove_ChangeMapMovablility(object sender, RoutedEventArgs e)
        {
            canEditPosition = cbMapMove.IsChecked.Value;
            if (cbMapMove.IsChecked.Value)
            {
                // Marks the map as changed as soon as editing is switched on, even before anything
                // moves. Cancel will then reload the saved positions.
                bMapChanged = true;
                this.btnEditMapComplete.IsEnabled = true;
                this.btnEditMapCancel.IsEnabled = true;
            }
            else
            {
                // Switching editing off does not revert positions or clear bMapChanged.
                this.btnEditMapComplete.IsEnabled = false;
                this.btnEditMapCancel.IsEnabled = false;
            }
        }
        private void Btn_EditMapComplete(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebuilds the whole file from scratch under a params root with fixed WFname and
                // Version attributes. Every earlier entry is replaced.
                var xml = new System.Xml.Linq.XDocument(
                    new System.Xml.Linq.XElement("params",
                        new System.Xml.Linq.XAttribute("WFname", "XXX风电场"),//风电场名称
                        new System.Xml.Linq.XAttribute("Version", "1"))
                        );
                // One param per fan, carrying its id, name and current model position.
                foreach (var tmpFan in this.Fans)
                {
                    var fan = tmpFan.DataContext as FanModel;
                    var element = new System.Xml.Linq.XElement("param",
                                    new System.Xml.Linq.XAttribute("invid", fan.Fanid),
                                    new System.Xml.Linq.XAttribute("name", fan.Name),
                                    new System.Xml.Linq.XAttribute("CanvasX", fan.CanvasX),
                                    new System.Xml.Linq.XAttribute("CanvasY", fan.CanvasY));
                    xml.Element("params").Add(element);
                }
                if (this.Fans.Count < 200)
                {
                    // Pads the file to 200 entries. With 150 fans, ids 151 to 200 are written as
                    // F151 to F200 at (-1,-1), which loading skips as having no position.
                    for (int i = this.Fans.Count; i < 200; i++)
                    {
                        var element = new System.Xml.Linq.XElement("param",
                                        new System.Xml.Linq.XAttribute("invid", i + 1),
                                        new System.Xml.Linq.XAttribute("name", string.Format("F{0}", i + 1)),
                                        new System.Xml.Linq.XAttribute("CanvasX", -1),
                                        new System.Xml.Linq.XAttribute("CanvasY", -1));
                        xml.Element("params").Add(element);
                    }
                }
                xml.Save(System.Windows.Forms.Application.StartupPath + @"\FanMap.xml");
                // Cancel becomes a no-op until editing is switched on again.
                bMapChanged = false;

                // 弹出提示
                MainWindowViewModel.ShowMessageBox(App.Current.MainWindow, "编辑风机位置成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch
            {
                // Any failure here, including a control whose DataContext is not a FanModel, shows
                // the failure message. The file may then be partly or not at all written.
                MainWindowViewModel.ShowMessageBox(App.Current.MainWindow, "编辑风机位置失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
           

        }
        private void Btn_EditMapCancel(object sender, RoutedEventArgs e)
        {
            if (bMapChanged == false)
                return;
            try
            {
                // Uses the same parsing rules as UserControl_Loaded: invalid or -1 coordinates are
                // skipped, and the first entry for an id wins.
                var xml = System.Xml.Linq.XDocument.Load(System.Windows.Forms.Application.StartupPath + @"\FanMap.xml");

                var locationData =
                    from serverInfo in xml.Descendants("params").Descendants("param")
                    select serverInfo;

                Dictionary<byte, Point> dicPointInfo = new Dictionary<byte, Point>();
                foreach (var location in locationData)
                {
                    double x; byte id;
                    if (!double.TryParse(location.Attribute("CanvasX").Value, out x))
                        continue;
                    double y;
                    if (!double.TryParse(location.Attribute("CanvasY").Value, out y))
                        continue;
                    if (x == -1)
                        continue;
                    if (y == -1)
                        continue;
                    byte.TryParse(location.Attribute("invid").Value, out id);

                    if (!dicPointInfo.ContainsKey(id))
                    {
                        dicPointInfo.Add(id, new Point { X = x, Y = y });
                    }
                }
                // Fans with no valid saved entry keep their dragged positions.
                foreach (var floor in this.Fans)
                {
                    var obj = floor.DataContext as Model.FanModel;
                    if (dicPointInfo.ContainsKey(obj.Fanid))
                    {
                        obj.CanvasX = dicPointInfo[obj.Fanid].X;
                        obj.CanvasY = dicPointInfo[obj.Fanid].Y;
                    }
                }
                // Wraps the same controls in a new list so that the Fans setter raises
                // PropertyChanged and bindings refresh.
                Fans = new List<FrameworkElement>(this.Fans);
            }
            catch
            {
            }
        }
      
    }
    
}
