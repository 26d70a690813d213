using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.SmartpointPro.Business.Interfaces;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control
{
    /// <summary>
    /// Dropdown whose item list can be replaced through Update.
    /// </summary>
    public class DropdownViewModel : ControlViewModelBase, IWebServiceListModeControl
    {
        #region Private Fields

        private List<ComboboxItem<string>> comboboxItems;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the combobox items.
        /// </summary>
        public List<ComboboxItem<string>> ComboboxItems
        {
            get => comboboxItems;
            set
            {
                comboboxItems = value;
                OnPropertyChanged(nameof(ComboboxItems));
            }
        }

        /// <summary>
        /// Hides the base property, so a set through a ControlViewModelBase reference skips the
        /// check below.
        /// </summary>
        public new string Description
        {
            get => base.Description;
            set
            {
                // Text that matches no item, ignoring case, is also taken as the Value, so free
                // text survives; a match leaves Value as it is. A null ComboboxItems counts as no
                // match.
                if (ComboboxItems == null || !ComboboxItems.Any(i => i.Description.Equals(value, StringComparison.InvariantCultureIgnoreCase)))
                {
                    Value = value;
                }
                base.Description = value;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DropdownViewModel"/> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public DropdownViewModel(Enterprise.Model.Control control) : base(control)
        {
            // Without source items ComboboxItems stays null until Update is called.
            if(control.ControlSourceItems != null && control.ControlSourceItems.Any())
            {
                // Items are shown in RowOrder, not in their source order.
                this.ComboboxItems = control.ControlSourceItems
                    .OrderBy(i => i.RowOrder)
                    .Select(i => new ComboboxItem<string>(i.Value)
                    {
                        Description = i.Text
                    })
                    .ToList();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>ValidationResult</returns>
        public override ValidationResult Validate()
        {
            // Only an empty value is checked; any non-empty string passes, even one that is not in
            // the list.
            if (isMandatory && string.IsNullOrEmpty(Value))
            {
                ToolTip = Resources.MandatoryValidationRule_The_field_is_mandatory;
                HasError = true;
            }
            else
            {
                HasError = false;
                // Restores the configured tooltip so an earlier error message does not stay on
                // screen.
                ToolTip = control.Tooltip;
            }

            return new ValidationResult(!HasError, HasError ? ToolTip : string.Empty);
        }

        public void Update(List<ComboboxItem<string>> items)
        {
            ComboboxItems = items;
        }

        #endregion
    }
}
