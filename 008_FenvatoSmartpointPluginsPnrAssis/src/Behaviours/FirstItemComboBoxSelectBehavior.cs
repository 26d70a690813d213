/*
 * Preselects a ComboBox's first entry when it loads, unless a value already shows; the check
 * reruns on every Loaded event, which WPF raises again when the control re-enters the visual tree.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    public class FirstItemComboBoxSelectBehavior : System.Windows.Interactivity.Behavior<ComboBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.Loaded += this.SelectFirstItem;
        }

        private void SelectFirstItem(object sender, RoutedEventArgs routedEventArgs)
        {
            // Either test alone counts as unselected: a set SelectedValue with empty Text is still
            // replaced by Items[0].
            var isItemNotSelectedByUser = AssociatedObject.SelectedValue == null || string.IsNullOrEmpty(AssociatedObject.Text);
            var hasItems = AssociatedObject.Items.Count > 0;

            if (isItemNotSelectedByUser && hasItems)
            {
                this.AssociatedObject.SelectedItem = AssociatedObject.Items[0];
            }
        }
    }
}
