/*
 * Selects all text in a RadWatermarkTextBox when it gets keyboard focus or mouse capture, so
 * typing replaces the old value. Both handlers apply the same rule: with nothing selected, select
 * everything; with a selection present, keep it and only call Focus.
 */
using Telerik.Windows.Controls;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    public class SelectTextOnFocusBehaviour : System.Windows.Interactivity.Behavior<RadWatermarkTextBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.GotKeyboardFocus += AssociatedObject_GotKeyboardFocus;
            AssociatedObject.GotMouseCapture += AssociatedObject_GotMouseCapture;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.GotKeyboardFocus -= AssociatedObject_GotKeyboardFocus;
            AssociatedObject.GotMouseCapture -= AssociatedObject_GotMouseCapture;
            base.OnDetaching();
        }

        private void AssociatedObject_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = (RadWatermarkTextBox)sender;
            // SelectedText.Any() treats the string as a character sequence, so it is true once at
            // least one character is selected; an empty box still goes to SelectAll, which selects
            // nothing.
            bool contentIsSelected = textBox.SelectedText.Any();
            if (!contentIsSelected)
            {
                textBox.SelectAll();
            }
            else
            {
                textBox.Focus();
            }
        }

        private void AssociatedObject_GotMouseCapture(object sender, MouseEventArgs e)
        {
            var textBox = (RadWatermarkTextBox)sender;
            // A mouse press in a text box takes mouse capture, so clicking into a box with no
            // selection runs SelectAll, while clicking with a selection present only refocuses.
            bool contentIsSelected = textBox.SelectedText.Any();
            if (!contentIsSelected)
            {
                textBox.SelectAll();
            }
            else
            {
                textBox.Focus();
            }
        }

    }
}
