/*
 * Declares the operations that turn an AccountActivity into a shown form: showing flow activities
 * and global values, building DynamicFormViewModel instances for add-to-booking, PAR and BAR
 * forms, and applying visibility and read-only state to a form view model.
 */
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces
{
    public interface IActivityManager
    {
        void ShowFlowActivity(AccountActivity flowActivity);
        void ShowGlobalValues(bool fromEmulation);
        DynamicFormViewModel CreateAddTobookingViewModel(AccountActivity accountActivity, IFormActionManager formActionManager);
        /// <summary>
        /// Unlike the other Create members, this returns void, so callers get no view model back.
        /// </summary>
        void CreateQualityCheckViewModel(AccountActivity flowActivity, IFormActionManager formActionManager, string trigger);
        DynamicFormViewModel CreateParViewModel(AccountActivity flowActivity, string parentBarName, string parentBarPcc, bool createPnr);
        DynamicFormViewModel CreateBarViewModel(AccountActivity flowActivity);
        void ShowParCreation(AccountActivity flowPar, string parentBarName, string parentBarPcc, bool isPnrCreation);
        void SetVisibilities(DynamicFormViewModel accountActivityViewModel);
        void SetReadOnlyControls(DynamicFormViewModel viewModel);
    }
}
