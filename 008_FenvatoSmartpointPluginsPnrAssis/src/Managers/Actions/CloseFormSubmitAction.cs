/*
 * Closes the window whose ID is the flow activity's name and reports the action as finished
 * straight away, without waiting for anything else.
 */
#region using

#region Using

using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.SmartpointPro.Framework.Interfaces;

#endregion

#endregion

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    internal class CloseFormSubmitAction : SubmitAction
    {
        private readonly AccountActivity accountActivity;
        private readonly ISmartpointCoreService smartpointCoreService;

        public CloseFormSubmitAction(ISmartpointCoreService smartpointCoreService, AccountActivity accountActivity)
        {
            this.smartpointCoreService = smartpointCoreService;
            this.accountActivity = accountActivity;
        }

        protected override SubmitActionResult ExecuteCustomTask()
        {
            // The window ID passed here is the activity name, not a separate window handle.
            this.smartpointCoreService.CloseWindowByWindowID(this.accountActivity.Activity.ActivityName);

            var result = new SubmitActionResult {Result = true, Status = ExecutionState.Finished};
            this.Status = result.Status;
            return result;
        }
    }
}
