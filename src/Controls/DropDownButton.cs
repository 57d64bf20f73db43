/*
 * A toggle button that opens an attached Popup beneath itself when clicked, with its checked state
 * tied to whether that popup is open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Zaltetec.Monitoring.View.Controls
{
    public class DropDownButton : ToggleButton
    {
        // Using a DependencyProperty as the backing store for DropDown.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.Register("DropDown", typeof(Popup), typeof(DropDownButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Binding IsChecked to this button's own DropDown.IsOpen makes it look checked exactly
        /// while the popup is open, and unchecked again once it closes.
        /// </summary>
        public DropDownButton()
        {
            Binding binding = new Binding("DropDown.IsOpen");
            binding.Source = this;
            this.SetBinding(IsCheckedProperty, binding);
        }

        public Popup DropDown
        {
            get { return (Popup)this.GetValue(DropDownProperty); }
            set { this.SetValue(DropDownProperty, value); }
        }

        /// <summary>
        /// Base OnClick is not called, so a click never toggles IsChecked itself; with no popup set
        /// a click does nothing.
        /// </summary>
        protected override void OnClick()
        {
            if (DropDown == null)
                return;

            DropDown.PlacementTarget = this;
            DropDown.Placement = PlacementMode.Bottom;

            DropDown.IsOpen = true;
        }



    }
}
