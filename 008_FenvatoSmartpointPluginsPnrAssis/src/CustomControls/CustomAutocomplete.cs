/*
 * Telerik RadAutoCompleteBox that exposes the selected item's Description and Value as two
 * bindable string properties. Picking an item in the box writes both properties. Setting either
 * property from outside selects the first ComboboxItem<string> in ItemsSource whose matching field
 * is equal, ignoring case under the current culture.
 */
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.CustomControls
{
    using System;
    using System.Windows.Controls;

    public class CustomAutocomplete : RadAutoCompleteBox
    {
        public static readonly DependencyProperty SelectedDescriptionProperty =
            DependencyProperty.Register("SelectedDescription", typeof (string), typeof (CustomAutocomplete),
                new PropertyMetadata(null, DescriptionChangedCallback));

        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof (string), typeof (CustomAutocomplete),
                new PropertyMetadata(null, ValueChangedCallback));

        public CustomAutocomplete()
        {
            // SelectedItem must be a ComboboxItem<string> or the cast throws. A null selection
            // returns early, so clearing the box leaves both properties at their last values.
            SelectionChanged += (sender, args) =>
            {
                var repository = (ComboboxItem<string>) SelectedItem;

                if (repository == null)
                {
                    return;
                }

                SelectedDescription = repository.Description;
                SelectedValue = repository.Value;
            };
        }

        public string SelectedDescription
        {
            get { return (string) GetValue(SelectedDescriptionProperty); }
            set { SetValue(SelectedDescriptionProperty, value); }
        }

        public string SelectedValue
        {
            get { return (string) GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// If ItemsSource has no item with this description, SelectedItem becomes null. Items with
        /// a null Description never match.
        /// </summary>
        private static void DescriptionChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var autoCompleteBox = ((CustomAutocomplete) d);
            var newDescription = (string) e.NewValue;

            if (autoCompleteBox.ItemsSource != null)
            {
                autoCompleteBox.SelectedItem = autoCompleteBox.ItemsSource.OfType<ComboboxItem<string>>()
                    .FirstOrDefault(i => i.Description != null && i.Description.Equals(newDescription, StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Selects by Value. When nothing ends up selected, for example with no ItemsSource or an
        /// unknown value such as "XYZ", the raw value is shown as the description instead. Setting
        /// it runs DescriptionChangedCallback, which tries a match by description.
        /// </summary>
        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var autoCompleteBox = ((CustomAutocomplete) d);
            var newValue = (string) e.NewValue;

            if (autoCompleteBox.ItemsSource != null)
            {
                autoCompleteBox.SelectedItem = autoCompleteBox.ItemsSource.OfType<ComboboxItem<string>>()
                    .FirstOrDefault(i => i.Value != null && i.Value.Equals(newValue, StringComparison.CurrentCultureIgnoreCase));
            }

            if (autoCompleteBox.SelectedItem == null)
            {
                autoCompleteBox.SelectedDescription = newValue;
            }
        }
    }
}
