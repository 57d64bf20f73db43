/*
 * Code-behind for the wind-farm overview. It uses the shared FanViewModel from App as DataContext
 * and forwards UI events to it: loading calls OnStart, checked display-mode controls set
 * SelectedDisplayMode from their Tag, the diagnosis button calls OnDiagnosis, and thumb drags
 * shift every fan in SelectedFans by the drag delta.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Overview.xaml 的交互逻辑
    /// </summary>
    public partial class Overview : UserControl
    {
        /// <summary>
        /// 风场总览：共用App.FanViewModel
        /// </summary>
        public Overview()
        {
            this.InitializeComponent();
            FanViewModel vm = (Application.Current as App).FanViewModel;
            this.DataContext = vm;
            // Registers the view model's add-picture command with its execute and can-execute
            // handlers on this control, so the command is handled inside this view.
            this.CommandBindings.Add(new CommandBinding(vm.AddPicCommandModel.Command, vm.AddPicCommandModel.OnExecute, vm.AddPicCommandModel.OnCanExecute));
        }

        /// <summary>
        /// 开始刷新当前风机的故障和诊断
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as FanViewModel).OnStart(null);
        }

        /// <summary>
        /// 状态过滤；“全部”在InitializeComponent中即选中，此时尚无DataContext
        /// </summary>
        private void DisplayMode_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                (this.DataContext as FanViewModel).SelectedDisplayMode = (DisplayMode)(sender as FrameworkElement).Tag;
            }
        }

        private void Diagnosis_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as FanViewModel).OnDiagnosis();
        }

        /// <summary>
        /// 拖动开始时选中被拖的风机
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            ((sender as FrameworkElement).DataContext as FanModel).Isselected = true;
        }

        /// <summary>
        /// 选中的风机一起移动
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Every fan in SelectedFans moves by the same change. A drag step of (5,-3) adds 5 to
            // each X and subtracts 3 from each Y.
            foreach (FanModel fan in (this.DataContext as FanViewModel).SelectedFans)
            {
                fan.X += e.HorizontalChange;
                fan.Y += e.VerticalChange;
            }
        }
    }
}
