/*
 * Rebuilds a dynamic form from scratch as one submit step. After starting the host entry session,
 * it resets the form and refills it from session variables, web services and the commands of the
 * form's account activity. It then reapplies visibility, read-only state, mandatory fields and
 * bindings through the activity, validation and auto-populate managers. It always reports success
 * with Finished, so it never aborts the surrounding SubmitActionExecution.
 */
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    internal class RefreshFormSubmitAction : SubmitAction
    {
        private readonly IActivityManager activityManager;
        private readonly IAutoPopupulateManager autoPopulateManager;
        private readonly DynamicFormViewModel dynamicFormViewModel;
        private readonly IHostEntrySession hostEntrySession;
        private readonly IValidationManager validationManager;

        public RefreshFormSubmitAction(IHostEntrySession hostEntrySession, IAutoPopupulateManager autoPopulateManager, IActivityManager activityManager, IValidationManager validationManager, DynamicFormViewModel dynamicFormViewModel)
        {
            this.hostEntrySession = hostEntrySession;
            this.autoPopulateManager = autoPopulateManager;
            this.activityManager = activityManager;
            this.validationManager = validationManager;
            this.dynamicFormViewModel = dynamicFormViewModel;
        }

        protected override SubmitActionResult ExecuteCustomTask()
        {
            hostEntrySession.Start();
            // Resetting first means every later step works on the reset form rather than on the
            // current field values.
            dynamicFormViewModel.ResetForm();
            autoPopulateManager.PopulateSessionVariables(dynamicFormViewModel);
            autoPopulateManager.PopulateWebServices(dynamicFormViewModel);
            autoPopulateManager.PrepopulateFormFromCommands(dynamicFormViewModel, dynamicFormViewModel.AccountActivity);
            // Visibility, read-only and mandatory rules are applied only after all three
            // population steps, and bindings are set up last.
            activityManager.SetVisibilities(dynamicFormViewModel);
            activityManager.SetReadOnlyControls(dynamicFormViewModel);
            validationManager.SetUpMandatories(dynamicFormViewModel);
            autoPopulateManager.SetUpBindings(dynamicFormViewModel);
            SubmitActionResult result = new SubmitActionResult
            {
               Result = true,
               Status = ExecutionState.Finished
            };

            // Setting Status to Finished is what stops RunActions from selecting this action
            // again.
            Status = result.Status;
            return result;
        }
    }
}
