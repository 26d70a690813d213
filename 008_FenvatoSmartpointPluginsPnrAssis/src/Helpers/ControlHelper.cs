/*
 * Builds the view model for a designer control by switching on its type. Textboxes get an
 * autocomplete model when their textbox type is WebServicesResults, and label text reuses the
 * textbox model.
 */
using System;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers
{
    public class ControlHelper
    {
        public static ControlViewModelBase GetViewModel(Control control)
        {
            switch (control.Type)
            {
                case eControlType.Dropdown:
                    return new DropdownViewModel(control);
                case eControlType.TextBox:
                    // The cast gives both branches of the conditional the common base type; a
                    // textbox with no TextboxType set falls through to a plain TextBoxViewModel.
                    return control.TextboxType.HasValue && control.TextboxType.Value == eTextboxType.WebServicesResults ? (ControlViewModelBase)new AutocompleteViewModel(control) : new TextBoxViewModel(control);
                case eControlType.Empty:
                    return new EmptyControlViewModel(control);
                case eControlType.Calendar:
                    return new CalendarViewModel(control);
                case eControlType.CheckBox:
                    return new CheckBoxViewModel(control);
                case eControlType.LabelText:
                    return new TextBoxViewModel(control);
                case eControlType.RadioGroup:
                    return new RadioGroupViewModel(control);
                // Any control type not listed above is rejected rather than given a default model.
                default:
                    throw new ArgumentException("Control not supported");
            }
        }
    }
}
