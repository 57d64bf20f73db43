/*
 * Shows the inverter list bound to the application-wide FanViewModel taken from App, and handles
 * the routed add, edit and delete commands. Add and edit both open the AddInvertor dialog owned by
 * the enclosing window. When the dialog returns true, add scrolls the list box to the view model's
 * current model, and both ask WPF to requery command state. Delete is passed straight to the view
 * model's delete command model, and the remaining handlers are empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zaltetec.Monitoring.View.Extensions;
using Zaltetec.Monitoring.View.ViewModel;


namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Interaction logic for InverterView2.xaml
    /// </summary>
    public partial class InverterView2 : UserControl
    {
        public FanViewModel ViewModel
        {
            // The as-cast yields null if DataContext is not a FanViewModel, so the handlers that
            // use ViewModel rely on the constructor's assignment.
            get { return DataContext as FanViewModel; }
        }

        public InverterView2()
        {
            InitializeComponent();

            //Set the context for this view.
            DataContext = (Application.Current as App).FanViewModel;
        }

        // Add Command
        private void AddCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // All three CanExecute handlers return true, so add, edit and delete stay enabled
            // whatever is selected.
            e.CanExecute = true;
        }

        private void AddCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // IsNewCustomer = true is the only difference from the edit handler, which opens the
            // same dialog without it; the owner is found by walking up the tree to the parent
            // Window.
            bool? dialogResult = new AddInvertor
            {
                Owner = UIElementExtension.FindParent(this, typeof(Window)) as Window,
                IsNewCustomer = true
            }.ShowDialog();

            if (dialogResult == true)
            {
                // refresh listbox
                InverterListBox.ScrollIntoView(this.ViewModel.CurrentFanModel);
                // Makes WPF re-evaluate CanExecute for every command so bound buttons reflect the
                // changed list.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        // Edit Command
        private void EditCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void EditCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            bool? dialogResult = new AddInvertor
            {
                Owner = UIElementExtension.FindParent(this, typeof(Window)) as Window
            }.ShowDialog();

            if (dialogResult == true)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        // Delete Command
        private void DeleteCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DeleteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The view and the routed arguments are handed to the view model's command model, and
            // the requery that follows runs whether or not anything was deleted.
            this.ViewModel.DeleteCommandModel.OnExecute(this, e);
            CommandManager.InvalidateRequerySuggested();
        }

        private void ViewOrdersCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
        }

        private void ViewOrdersCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CustomerListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void CustomerListBox_KeyDown(object sender, KeyEventArgs e)
        {
        }


    }
}
