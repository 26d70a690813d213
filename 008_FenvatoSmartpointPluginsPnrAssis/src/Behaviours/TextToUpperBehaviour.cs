/*
 * Forces a RadMaskedTextInput's text to upper case after every key release, using the current
 * culture's ToUpper; for example typed "abc" becomes "ABC".
 */
using System;
using System.Windows.Input;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    internal class TextToUpperBehaviour : System.Windows.Interactivity.Behavior<Telerik.Windows.Controls.RadMaskedTextInput>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyUp += AssociatedObject_PreviewKeyUp;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyUp -= AssociatedObject_PreviewKeyUp;
            base.OnDetaching();
        }

        private void AssociatedObject_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            ((Telerik.Windows.Controls.RadMaskedTextInput)sender).Text = ((Telerik.Windows.Controls.RadMaskedTextInput)sender).Text.ToUpper();
            // Marking the key-up handled keeps the paired KeyUp event from reaching handlers that
            // ignore handled events.
            e.Handled = true;
        }
    }
}
