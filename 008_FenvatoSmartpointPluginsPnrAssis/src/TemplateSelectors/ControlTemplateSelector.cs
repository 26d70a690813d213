/*
 * Chooses, for each control view model, which view type WPF creates. The control type picks a
 * branch, textbox sub-types and masking refine textboxes, and the unique-name suffix splits
 * dropdowns between two views. The chosen type is wrapped in a fresh DataTemplate whose single
 * element is built from that type. Items that are not control view models get an empty template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.TemplateSelectors
{
    /// <summary>
    /// Inherits DataTemplateSelector, so WPF calls SelectTemplate for each bound item.
    /// </summary>
    public class ControlTemplateSelector : DataTemplateSelector
    {
        private const string Dot = ".";

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A new template per call, returned empty when the item is not a control view model.
            DataTemplate dt = new DataTemplate();
            if (item is ControlViewModelBase controlItem)
            {
                Type type;

                switch (controlItem.ControlType)
                {
                    case eControlType.Textbox:
                        switch (controlItem.TextBoxType)
                        {
                            case eTextboxType.FormatTextbox:
                                type = typeof(FormatedTextView);
                                break;
                            case eTextboxType.AutocompleteTextbox:
                                type = typeof(AutocompleteView);
                                break;
                            default:
                                // Only a TextBoxViewModel can be masked; a masked one gets
                                // PasswordView, and any other textbox falls back to TextBoxView.
                                type = (controlItem is TextBoxViewModel textboxViewModel && textboxViewModel.IsMaskedText) ? typeof(PasswordView) :  typeof(Views.TextBoxView);
                                break;
                        }
                        break;

                    case eControlType.Dropdown:
                        // Suffixes match ignoring case, so a unique name such as "PAX.Seg" gets
                        // SelectorDropdownView; FOPTYPE names do so only when the group name is
                        // not exactly "TICKETNUMBER", compared case-sensitively.
                        if (controlItem.UniqueName.EndsWith(".SEG", StringComparison.InvariantCultureIgnoreCase) ||
                            controlItem.UniqueName.EndsWith(".FARENUM", StringComparison.InvariantCultureIgnoreCase) ||
                            controlItem.UniqueName.EndsWith(".PASSENGERNAME", StringComparison.InvariantCultureIgnoreCase) ||
                            controlItem.UniqueName.EndsWith(".TICKETNUMBER", StringComparison.InvariantCultureIgnoreCase) ||
                            (controlItem.UniqueName.EndsWith(".FOPTYPE", StringComparison.InvariantCultureIgnoreCase) &&
                             !controlItem.GroupName.Equals("TICKETNUMBER")))
                        {
                            type = typeof(SelectorDropdownView);
                        }
                        else
                        {
                            type = typeof(ComboboxView);
                        }
                        break;

                    case eControlType.Calendar:
                        type = typeof(CalendarView);
                        break;

                    case eControlType.BlankSpace:
                        type = typeof(EmptyControlView);
                        break;                        

                    case eControlType.CheckBox:
                        type = typeof(Views.Control.CheckBox);
                        break;

                    case eControlType.GridView:
                        type = typeof(Grid);
                        break;

                    case eControlType.RadioGroup:
                        type = typeof(RadioGroupView);
                        break;

                    // Control types without a branch raise ArgumentException instead of producing
                    // an empty template.
                    default:
                        throw new ArgumentException("Control not supported");
                }
                // The element is named after the control's unique name, with dots removed.
                dt.VisualTree = new FrameworkElementFactory(type, controlItem.UniqueName.Replace(Dot, string.Empty));
            }
            return dt;
        }
    }
}
