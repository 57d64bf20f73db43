/*
 * A dialog for renaming the parameter lists. Its view model, built on TcpProvider.Instance, holds
 * the editable names; the caller fills them in before ShowDialog and reads them back only after a
 * true result. Confirming first asks the view model to validate, and both other buttons return
 * false.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Util;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// ParaListModifyView.xaml 的交互逻辑
    /// </summary>
    public partial class ParaListModifyView : Zaltetec.Monitoring.Controls.Dazzle.DazzleWindow
    {
        private List<string> SavedGroupNames = new List<string>();
        public ParaListModifyView()
        {
            InitializeComponent();
            this.DataContext = new ParaListModifyViewModel(TcpProvider.Instance);
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// 列表名不合法时提示并选中该行，否则关闭并返回true
        /// </summary>
        private void ParaList_Modify(object sender, RoutedEventArgs e)
        {
            ParaListModifyViewModel vm = this.DataContext as ParaListModifyViewModel;
            if (vm.IsInputILegal())
            {
                MainWindowViewModel.ShowMessageBox(this, vm.ILegalMsg, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Selects the row reported by ILegalLine, so the user sees which name was rejected
                // while the dialog stays open.
                this.ParaListGrid.SelectedIndex = vm.ILegalLine;
                return;
            }
            this.DialogResult = true;
        }

        /// <summary>
        /// Closing with false tells the caller to keep its existing headers.
        /// </summary>
        private void Cancel_Modify(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void DazzleButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
