using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host
{
    /// <summary>
    /// Text resolver
    /// </summary>
    internal interface ITextResolver
    {
        /// <summary>
        /// Resolves a text given a context
        /// </summary>
        /// <param name="text">Text to resolve</param>
        /// <param name="cntxt">Context for text to resolve</param>
        /// <param name="dynamicFormViewModel">The current DynamicFormViewModel</param>
        /// <param name="emptyFieldAction">What to do with empty variables, REMOVE variable or DELETE entire line</param>
        /// <param name="scapeConditionOperators">True if condition operators (<= instead of <) need to scaped (treat char is not as a condition symbol)</param>
        /// <returns>Resolved text</returns>
        string Resolve(string text, object cntxt, DynamicFormViewModel dynamicFormViewModel, string emptyFieldAction = null, bool scapeConditionOperators = false);
    }
}
