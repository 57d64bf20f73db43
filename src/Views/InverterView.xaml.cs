/*
 * Code-behind for a form that enters a fan's name, description and type, either for a new FanModel
 * or for the view model's current one. Loaded decides which mode applies from the hosting dialog.
 * Both buttons go through Submit, which validates the text, copies it into the target model, runs
 * the matching view-model command and closes an AddInvertor host.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// InverterView.xaml 的交互逻辑
    /// </summary>
    public partial class InverterView : UserControl
    {
        public InverterView()
        {
            InitializeComponent();
            // DataContext has to be set before the command bindings, because the ViewModel
            // property reads it back; if the application's FanViewModel is null, the next lines
            // throw.
            DataContext = ((App)Application.Current).FanViewModel;
            // 视图模型的新增、修改命令由本表单发出并在此处理
            CommandBindings.Add(new CommandBinding(ViewModel.AddCommandModel.Command, ViewModel.AddCommandModel.OnExecute, ViewModel.AddCommandModel.OnCanExecute));
            CommandBindings.Add(new CommandBinding(ViewModel.EditCommandModel.Command, ViewModel.EditCommandModel.OnExecute, ViewModel.EditCommandModel.OnCanExecute));
        }

        public FanViewModel ViewModel
        {
            get { return DataContext as FanViewModel; }
        }

        /// <summary>
        /// 在AddInvertor中修改时显示当前设备并只能保存；新增时只能添加
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            AddInvertor dialog = Window.GetWindow(this) as AddInvertor;
            FanModel current = ViewModel.CurrentFanModel;
            // Edit mode needs all three conditions: an AddInvertor host, that dialog not flagged
            // as new, and a current model. When the form is hosted anywhere else, it is always in
            // add mode.
            bool isnew = dialog == null || dialog.IsNewCustomer || current == null;
            btnAdd.IsEnabled = isnew;
            btnSave.IsEnabled = !isnew;
            if (!isnew)
            {
                txtBox1.Text = current.Name;
                txtBox2.Text = current.Desc;
                txtBox3.Text = current.Type;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            Submit(ViewModel.AddCommandModel, new FanModel());
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Submit(ViewModel.EditCommandModel, ViewModel.CurrentFanModel);
        }

        /// <summary>
        /// 名称、描述、类型都填写了命令才可执行；执行后关闭所在的对话框
        /// </summary>
        private void Submit(CommandModel command, FanModel model)
        {
            FanModel input = new FanModel { Name = txtBox1.Text, Desc = txtBox2.Text, Type = txtBox3.Text };
            // CanExecute receives a throwaway FanModel that holds only the typed text, so rejected
            // input never touches the target model.
            if (!command.Command.CanExecute(input, this))
            {
                MainWindowViewModel.ShowMessageBox(Window.GetWindow(this), "名称、描述和类型都不能为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            model.Name = input.Name;
            model.Desc = input.Desc;
            model.Type = input.Type;
            command.Command.Execute(model, this);
            // Setting DialogResult closes the AddInvertor dialog; under any other window the form
            // stays open after the command runs.
            if (Window.GetWindow(this) is AddInvertor)
            {
                Window.GetWindow(this).DialogResult = true;
            }
        }
    }
}
