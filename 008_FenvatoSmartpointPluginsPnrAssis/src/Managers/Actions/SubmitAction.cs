/*
 * Execute calls the overridable ExecuteCustomTask. The default reports success without changing
 * Status, while subclasses set Status to mark themselves done for the runner.
 */
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    public abstract class SubmitAction
    {
        public ExecutionState Status { get; protected set; }

        public SubmitActionResult Execute()
        {
            return ExecuteCustomTask();
        }

        protected virtual SubmitActionResult ExecuteCustomTask()
        {
            return new SubmitActionResult { Result = true, Status = ExecutionState.Finished };
        }
    }
}
