/*
 * Preselects a ListBox's first entry on each Loaded event when nothing is selected yet.
 */
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    public class FirstItemListBoxSelectBehavior : System.Windows.Interactivity.Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.Loaded += this.SelectFirstItem;
        }

        private void SelectFirstItem(object sender, RoutedEventArgs routedEventArgs)
        {
            // Only SelectedValue is tested here, unlike the ComboBox variant, which also checks
            // Text; with zero items the selection is left alone.
            var isItemNotSelectedByUser = AssociatedObject.SelectedValue == null;
            var hasItems = AssociatedObject.Items.Count > 0;

            if (isItemNotSelectedByUser && hasItems)
            {
                this.AssociatedObject.SelectedItem = AssociatedObject.Items[0];
            }
        }
    }
}
