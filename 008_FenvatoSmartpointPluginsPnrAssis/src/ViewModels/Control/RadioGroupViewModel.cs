/*
 * Turns a control definition into a list of radio options and tracks the chosen one; choosing an
 * option copies its description and value into the inherited Description and Value. Options come
 * from the control's session-variable details or its source items, and can be chosen by value or
 * by description text.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.CommonLibrary.ExtensionMethods;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.Smartpoint.CommonLibrary.ExtensionMethods;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control
{
    public class RadioGroupViewModel : ControlViewModelBase
    {
        #region Private Fields

        private ObservableCollection<ControlItem<string>> items;
        private ControlItem<string> selectedItem;

        #endregion

        #region Properties

        public ControlItem<string> SelectedItem
        {
            get => selectedItem;
            set
            {
                // The item must be non-null: its Description and Value are read right after it is
                // stored, Description first.
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                Description = selectedItem.Description;
                Value = selectedItem.Value;
            }
        }

        /// <summary>
        /// Derived from IsReadOnly on each read.
        /// </summary>
        public bool IsEnabled => !IsReadOnly;

        public ObservableCollection<ControlItem<string>> Items
        {
            get => items;
            set
            {
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        #endregion

        #region Constructor

        public RadioGroupViewModel(Enterprise.Model.Control control) : base(control)
        {
            // Starts empty so Items is never null when neither source has entries.
            this.Items = new ObservableCollection<ControlItem<string>>();

            if (control.AutoPopulateSource != null &&
                control.AutoPopulateSource.CorporateAccountSessionVariable != null &&
                control.AutoPopulateSource.CorporateAccountSessionVariable.SessionVariableDetail.Any())
            {
                // Session-variable details map Code to the option value.
                this.Items = control.AutoPopulateSource.CorporateAccountSessionVariable
                    .SessionVariableDetail
                    .Select((i) => new ControlItem<string>(i.Code)
                    {
                        Description = i.Description
                    })
                    .ToObservableCollection();
            }
            
            // Source items, when present, replace any session-variable options, so they take
            // precedence.
            if (control.ControlSourceItems != null && control.ControlSourceItems.Any())
            {
                this.Items = control.ControlSourceItems
                    .Select((i) => new ControlItem<string>(i.Value)
                    {
                        Description = i.Text
                    })
                    .ToObservableCollection();
            }
            // Replaces the empty group name the base constructor sets with this control's unique
            // name.
            this.GroupName = control.UniqueName;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>ValidationResult</returns>
        public override ValidationResult Validate()
        {
            // A radio group never fails validation.
            return ValidationResult.ValidResult;
        }

        public void SelectItemByValue(string valueToFill)
        {
            // Exact, case-sensitive match; no match leaves the current selection, and two items
            // with the same value make SingleOrDefault throw InvalidOperationException.
            var item = this.Items.SingleOrDefault(i => i.Value == valueToFill);
            if (item != null)
            {
                SelectedItem = item;
            }
        }
        public void SelectItemByDescription(string valueToFill)
        {
            // Same rules as SelectItemByValue, but compared against the option descriptions.
            var item = this.Items.SingleOrDefault(i => i.Description == valueToFill);
            if (item != null)
            {
                SelectedItem = item;
            }
        }

        #endregion
    }
}
