/*
 * Declares the steps that fill a DynamicFormViewModel with values: from session variables, web
 * services, bindings, commands tied to an AccountActivity, and string or list code snippets.
 */
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces
{
    public interface IAutoPopupulateManager
    {
        void PopulateSessionVariables(DynamicFormViewModel viewModel);
        void PopulateWebServices(DynamicFormViewModel viewModel);
        void SetUpBindings(DynamicFormViewModel viewModel);
        void PrepopulateFormFromCommands(DynamicFormViewModel dynamicFormViewModel,AccountActivity flowActivity);
        void PopulateStringCodeSnippets(DynamicFormViewModel viewModel);
        void PopulateListCodeSnippets(DynamicFormViewModel viewModel);
    }
}
