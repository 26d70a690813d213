using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartButtons.Controls
{
    /// <summary>
    /// An editable combo box that shows only the items containing the typed text. With
    /// OnlyValuesInList, text that matches no item is dropped when the box loses focus.
    /// </summary>
    public class FilterableComboBox : ComboBox
    {
        public bool OnlyValuesInList { get; set; }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (!IsEditable || e.Key == Key.Enter || e.Key == Key.Up || e.Key == Key.Down)
            {
                return;
            }

            string typed = Text ?? string.Empty;
            Items.Filter = item => typed.Length == 0 || (item?.ToString() ?? string.Empty).IndexOf(typed, StringComparison.OrdinalIgnoreCase) > -1;
            IsDropDownOpen = Items.Count > 0;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (OnlyValuesInList && IsEditable && !Items.Cast<object>().Any(i => string.Equals(i?.ToString(), Text, StringComparison.OrdinalIgnoreCase)))
            {
                Text = string.Empty;
            }

            Items.Filter = null;
        }
    }
}
