using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces
{
    /// <summary>
    /// IActivityManager takes this when it builds add-to-booking and quality-check view models.
    /// </summary>
    public interface IFormActionManager
    {
        /// <summary>
        /// Executes list code snippets and predefined script actions defined if any
        /// </summary>
        void ExecuteActions(DynamicFormViewModel dynamicFormViewModel, AccountActivity flowActivity);
    }
}
