using System.Windows;
using System.Windows.Controls;

using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// Overview.xaml 的交互逻辑
    /// </summary>
    public partial class Overview : UserControl
    {
        /// <summary>
        /// Empty page: the matching XAML holds only an empty grid.
        /// </summary>
        public Overview()
        {
            this.InitializeComponent();
        }

    }

 
}
