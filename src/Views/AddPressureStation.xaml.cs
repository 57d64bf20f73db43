/*
 * Code-behind for a pressure-station user control. Its only logic is loading the XAML layout in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.View.ViewModel;
using WPF.DazzleUI2.Util;
using Visifire.Charts;


namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// AddPressureStation.xaml 的交互逻辑
    /// </summary>
    public partial class AddPressureStation : UserControl
    {
        public AddPressureStation()
        {
            // InitializeComponent builds the controls declared in the XAML, so without it the
            // control shows nothing.
            InitializeComponent();
        }

    }
}
