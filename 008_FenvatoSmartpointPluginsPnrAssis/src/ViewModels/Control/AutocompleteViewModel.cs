/*
 * Wraps a text box whose typed value can be checked against a list of suggestions. The list is
 * first filled from the control's source items and can later be swapped out with Update. Value and
 * Description upper-case what they receive and then run Validate again. Validate runs the base
 * text box check first. It adds a list check only when the base check passes, the control asks for
 * list validation and a list exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control
{
    internal class AutocompleteViewModel : TextBoxViewModel, IWebServiceListModeControl
    {
        private List<ComboboxItem<string>> suggestionList;

        public AutocompleteViewModel(Enterprise.Model.Control control)
            : base(control)
        {
            // The list is seeded only when source items exist. Otherwise SuggestionList stays
            // null, and Validate skips the list check.
            if (control.ControlSourceItems != null && control.ControlSourceItems.Any())
            {
                // The source Text becomes the suggestion's Description, which is the field
                // Validate compares against, not the value.
                SuggestionList = control.ControlSourceItems.Select(i => new ComboboxItem<string>(i.Value, null)
                {
                    Description = i.Text
                }).ToList();
            }
        }

        public List<ComboboxItem<string>> SuggestionList
        {
            get
            {
                return suggestionList;
            }
            set
            {
                suggestionList = value;
                // Raising the change lets bound views pick up the new list, whether it came from
                // the constructor or from Update.
                OnPropertyChanged("SuggestionList");
            }
        }

        public string Value
        {
            get
            {
                return base.Value;
            }

            set
            {
                // The value is upper-cased before it is stored. Validation then reruns, so the
                // error state follows every edit.
                base.Value = value.ToUpper();
                Validate();

                OnPropertyChanged("Value");
            }
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                base.Description = value.ToUpper();
                Validate();

                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Replaces the whole list through the property, so the change notification fires. A null
        /// argument turns the list check off.
        /// </summary>
        public void Update(List<ComboboxItem<string>> items)
        {
            SuggestionList = items;
        }

        public override ValidationResult Validate()
        {
            var result = base.Validate();
            if (!result.IsValid)
            {
                return result;
            }

            // The list check compares the current Description with each suggestion's Description,
            // ignoring case. For example, "london" matches a suggestion described as "LONDON". An
            // empty list makes All return true, so any description fails.
            if (control.ValidateFromList && suggestionList != null &&
                suggestionList.All(i => !i.Description.Equals(Description, StringComparison.InvariantCultureIgnoreCase)))
            {
                ToolTip = "Value not in the suggestion list";
                HasError = true;
            }

            // The message is empty when there is no error.
            return new ValidationResult(!HasError, HasError ? ToolTip : string.Empty);
        }
    }
}
