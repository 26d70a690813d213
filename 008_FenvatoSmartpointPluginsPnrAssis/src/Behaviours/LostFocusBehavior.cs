/*
 * Validates a field's view model when focus leaves the Border hosting it. LostFocus is a bubbling
 * routed event, so any focused element inside the Border that loses focus reaches this handler,
 * and validation runs on each field exit.
 */
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    public class LostFocusBehavior : System.Windows.Interactivity.Behavior<Border>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e) 
        {
            if (sender == null) return;

            var border = sender as Border;

            // A Border whose DataContext is missing or not a ControlViewModelBase is skipped
            // without any effect.
            if (border != null && border.DataContext != null)
            {
                var controlViewModel = border.DataContext as ControlViewModelBase;

                if (controlViewModel != null)
                {
                    controlViewModel.Validate();
                }
            }
        }
    }
}
