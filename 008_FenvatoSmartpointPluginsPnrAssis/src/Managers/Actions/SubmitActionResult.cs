/*
 * Outcome of one submit action: a false Result makes SubmitActionExecution abort, and ReturnValue
 * carries data such as a snippet's return value.
 */
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    public sealed class SubmitActionResult
    {
        public SubmitActionResult()
        {
            this.ReturnValue = null;
        }

        public ExecutionState Status { get; set; }

        public bool Result { get; set; }

        public object ReturnValue { get; set; }
    }
}
