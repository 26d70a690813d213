/*
 * Settable trigger properties: what fires it, how the command is matched, how the action is
 * handled, the end-transaction kind, plus a handle value and variable name.
 */
namespace SmartButtons.Models.Trigger
{
    internal interface ITrigger
    {
        string HandleValue { get; set; }
        string HandleVarName { get; set; }
        bool IgnoreCancelRequest { get; set; }
        bool PostAction { get; set; }
        HandleActionType SelectedHandleActionType { get; set; }
        CommandMatchType SelectedMatchType { get; set; }
        TriggerType SelectedTriggerType { get; set; }
        EndTransactionType SelectedEndTransactionType { get; set; }
        string TerminalCommand { get; set; }
    }
}
