/*
 * Reports failure and does nothing else. SubmitActionExecution answers a false Result by aborting,
 * so actions queued after this one never run.
 */
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    internal class StopSubmitAction : SubmitAction
    {
        protected override SubmitActionResult ExecuteCustomTask()
        {
            SubmitActionResult result = new SubmitActionResult
            {
                Result = false,
                Status = ExecutionState.Finished
            };
            Status = result.Status;
            return result;
        }
    }
}
