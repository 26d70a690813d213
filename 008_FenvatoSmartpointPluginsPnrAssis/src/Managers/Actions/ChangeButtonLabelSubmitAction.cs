/*
 * Sets the label of the form's first button to the action's description in upper case, then
 * reports itself finished. TextResolver substitutes this label for %SUBMIT.LABEL%, and First
 * throws if the form has no buttons.
 */
using System.Linq;

#region using
#region Using
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Enterprise.Model;
#endregion
#endregion
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    internal class ChangeButtonLabelSubmitAction : SubmitAction
    {
        private readonly AccountActivityAction action;
        private readonly DynamicFormViewModel dynamicFormViewModel;

        public ChangeButtonLabelSubmitAction(AccountActivityAction action, DynamicFormViewModel dynamicFormViewModel)
        {
            this.dynamicFormViewModel = dynamicFormViewModel;
            this.action = action;
        }

        protected override SubmitActionResult ExecuteCustomTask()
        {
            dynamicFormViewModel.Buttons.First().Name = this.action.Description.ToUpper();
            var result = new SubmitActionResult {Result = true, Status = ExecutionState.Finished};
            Status = result.Status;
            return result;
        }
    }
}
