/*
 * Dialog for choosing trend chart points, with the chosen ones kept in the view model's
 * SelectPoints. Callers may fill ListPoints before showing it, and those points are added to
 * SelectPoints when the window loads. Adding passes the chosen point indexes to the view model's
 * AddPoint under a limit of 12 chosen points, and removing calls RemovePoint. OK sets DialogResult
 * true and both cancel buttons set it false.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// AddTrendPoints.xaml 的交互逻辑
    /// </summary>
    public partial class AddTrendPoints : Zaltetec.Monitoring.Controls.Dazzle.DazzleWindow
    {
        /// <summary>
        /// Must be filled before the window loads; later additions are not copied into
        /// SelectPoints.
        /// </summary>
        public List<TrendPoint> ListPoints;

        public AddTrendPoints(AddTrendPointViewModel model)
        {
            InitializeComponent();

            this.DataContext = model;

            ListPoints = new List<TrendPoint>();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // SelectPoints is created here when the view model has none, so the add and remove
            // handlers can rely on it existing.
            if ((this.DataContext as AddTrendPointViewModel).SelectPoints == null)
            {
                (this.DataContext as AddTrendPointViewModel).SelectPoints = new System.Collections.ObjectModel.ObservableCollection<TrendPoint>();
            }
            foreach (var item in ListPoints)
            {
                (this.DataContext as AddTrendPointViewModel).SelectPoints.Add(item);
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With 12 or more already chosen nothing is added. With 10 chosen and 2 more selected,
            // the sum of 12 only shows the partial-add warning, and the call goes on.
            if ((this.DataContext as AddTrendPointViewModel).SelectPoints.Count >= 12)
            {
                MainWindowViewModel.ShowMessageBox(this, "添加失败，趋势图通道最多添加12个参数！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
                return;
            }
            if ((this.DataContext as AddTrendPointViewModel).SelectPoints.Count + points.SelectedItems.Count >= 12)
            {
                MainWindowViewModel.ShowMessageBox(this, "趋势图通道最多添加12个参数，本次仅添加您选择的部分参数！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation, false);
            }
            List<int> selids=new List<int>();
            foreach (var item in points.SelectedItems)
            {
                var upoint = item as UnSelectedTrendPoint;
                selids.Add(upoint.PointIdx);
            }
            (this.DataContext as AddTrendPointViewModel).SlectedIndexes = selids;
            (this.DataContext as AddTrendPointViewModel).AddPoint();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Selected items are copied first because removing them from SelectPoints also changes
            // selpoints.SelectedItems, which cannot be enumerated while it changes.
            List<TrendPoint> lst = new List<TrendPoint>();
            foreach (var item in selpoints.SelectedItems)
            {
                lst.Add(item as TrendPoint);
            }
            foreach (var item in lst)
            {
                (this.DataContext as AddTrendPointViewModel).SelectPoints.Remove(item);
            }
            (this.DataContext as AddTrendPointViewModel).RemovePoint();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void fanlist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void points_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The click handlers ignore their arguments, so passing null is enough to reuse them.
            Button_Click(null, null);
        }

        private void selpoints_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Button_Click_3(null, null);
        }

        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
