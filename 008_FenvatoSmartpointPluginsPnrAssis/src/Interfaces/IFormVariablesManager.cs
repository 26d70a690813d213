using System;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Enterprise.Model;
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces
{
    /// <summary>
    /// Form variables manager interface
    /// </summary>
    public interface IFormVariablesManager
    {
        /// <summary>
        /// Resolves the form variables from a text to resolve resolve
        /// Converts {#} into format: shortname.value ex: {DESCR} -> Mr.Robert
        ///                           {FNAME##} -> Robert
        ///                           {PR} -> *DP
        ///                           {TK:TC~"NGT"~TC}~#.Freq~{TK:TC~"NGT"~TC end}-> NGT0/A0106:**Share With**End
        /// </summary>
        /// <param name="textToResolve">Text to resolve.</param>
        /// <param name="dynamicFormViewModel">Dynamic form viewmodel.</param>
        /// <param name="context">The context in which the text will be resolved</param>
        /// <param name="emptyFieldAction">The action to take if a field is empty - 'DELETE' or 'REMOVE'</param>
        /// <param name="resolveOnlyReadOnly">Whether to resolve only fields that are set to read only</param>
        /// <param name="scapeConditionOperators">True if condition operators (<= instead of <) need to scaped (treat char is not as a condition symbol)</param>
        /// <returns>The resulting formatted text</returns>
        string ResolveFormVariables(string textToResolve, DynamicFormViewModel dynamicFormViewModel, object context = null, string emptyFieldAction = null, bool resolveOnlyReadOnly = false, bool scapeConditionOperators = false, bool noFormatAppliedValue = false);

        /// <summary>
        /// Gets the view models from a text to resolve.
        /// </summary>
        /// <param name="textToResolve">Text to resolve.</param>
        /// <param name="dynamicFormViewModel">Dynamic form viewmodel.</param>
        /// <param name="context">Context.</param>
        /// <returns>List of resolved viewmodels from text</returns>
        List<ControlViewModelBase> GetViewModelsFromText(string textToResolve, DynamicFormViewModel dynamicFormViewModel, object context = null);

        /// <summary>
        /// Gets the context of a text to resolve.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="dynamicFormViewModel">The DynamicFormViewModel where the text is currently being resolved.</param>
        /// <returns>The context(s) in which the text can/should be resolved.</returns>
        IEnumerable<object> GetTextContext(string text, DynamicFormViewModel dynamicFormViewModel);

        /// <summary>
        /// Fills the form from a command.
        /// </summary>
        /// <param name="dynamicFormViewModel">Dynamic form viewmodel to fill.</param>
        /// <param name="activityActionCommand">Activity action command.</param>
        /// <param name="matchingCommand">Matching command.</param>
        /// <param name="context">The context where the form will get filled.</param>
        /// <returns>Whether form was filled correctly</returns>
        bool FillFormFromCommand(DynamicFormViewModel dynamicFormViewModel, AccountActivityActionCommand activityActionCommand, string matchingCommand, object context = null);

        /// <summary>
        /// Gets the ViewModel by unique name.
        /// </summary>
        /// <param name="dynamicFormViewModel">Dynamic form viewmodel.</param>
        /// <param name="uniqueName">Unique name of the control.</param>
        /// <param name="context">The context of the control.</param>
        /// <returns>The Control viewmodel whose unique name is <paramref name="uniqueName"/></returns>
        ControlViewModelBase GetViewModelByUniqueName(DynamicFormViewModel dynamicFormViewModel, string uniqueName, object context = null);

        /// <summary>
        /// Replaces the context variables.
        /// </summary>
        /// <returns>The formatted context variables.</returns>
        /// <param name="text">Text to resolve the context variable</param>
        /// <param name="dynamicFormViewModel">Current form viewmodel</param>
        /// <param name="cntxt">Object that represents the context </param>
        string ReplaceContextVariables(string text, DynamicFormViewModel dynamicFormViewModel, object cntxt);
    }
}
