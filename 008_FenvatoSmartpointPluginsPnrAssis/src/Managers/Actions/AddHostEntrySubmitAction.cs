/*
 * Turns the commands of one configured action into host entries for the current reservation
 * system. Commands are first filtered to the active GDS. Each remaining command is then either
 * queued into the shared host-entry session or, for "*R" and trigger commands, makes the session
 * send what it has queued so far. The session is shared with the other submit actions, so entries
 * queued here go out in the same batch as theirs when a later flush runs.
 */
#region using
#region Using
using System.Linq;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.TravelData;
#endregion
#endregion
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    internal class AddHostEntrySubmitAction : SubmitAction
    {
        private readonly AccountActivityAction action;
        private readonly IActivityService activityService;
        private readonly object context;
        private readonly DynamicFormViewModel dynamicFormViewModel;
        private readonly IHostEntrySession hostEntrySession;
        private readonly ISmartpointCoreService smartpointCoreService;
        private readonly ITraveldataService traveldataService;
        private readonly IFormVariablesManager formVariablesManager;

        public AddHostEntrySubmitAction(ITraveldataService traveldataService, IActivityService activityService, IHostEntrySession hostEntrySession, ISmartpointCoreService smartpointCoreService, IFormVariablesManager formVariablesManager,
            AccountActivityAction action, object context, DynamicFormViewModel dynamicFormViewModel)
        {
            this.traveldataService = traveldataService;
            this.activityService = activityService;
            this.hostEntrySession = hostEntrySession;
            this.smartpointCoreService = smartpointCoreService;
            this.action = action;
            this.context = context;
            this.dynamicFormViewModel = dynamicFormViewModel;
            this.formVariablesManager = formVariablesManager;
        }

        protected override SubmitActionResult ExecuteCustomTask()
        {
            // Commands store their GDS as a number: 1 matches Galileo and 0 every other system, so
            // with Galileo active only commands whose Gds equals 1 run.
            int gds = traveldataService.CurrentGds == Gds.Galileo ? 1 : 0;
            foreach (AccountActivityActionCommand command in this.action.AccountActivityActionCommand.Where(c => c.Gds == gds))
            {
                bool isTrigger = this.activityService.IsTrigger(command.Command);
                // A "*R" or a trigger flushes the queue first, so everything queued before it
                // reaches the host ahead of it; a trigger is then sent on its own, while "*R"
                // itself is not sent here.
                if (command.Command.Equals("*R") | isTrigger)
                {
                    this.hostEntrySession.Start();
                    if (isTrigger)
                    {
                        this.smartpointCoreService.SendCommandInCurrentTE(command.Command, true, true);
                    }
                }
                else if (this.context == null)
                {
                    // Without an outer context the command itself may name a repeating context; a
                    // result of three items queues three entries, each resolved against one item,
                    // and null queues one entry without context.
                    var textContext = this.formVariablesManager.GetTextContext(command.Command, dynamicFormViewModel);
                    if (textContext != null)
                    {
                        foreach (var context in textContext)
                        {
                            hostEntrySession.AddNew(context, command, dynamicFormViewModel);
                        }
                    }
                    else
                    {
                        hostEntrySession.AddNew(null, command, dynamicFormViewModel);
                    }

                }

                else
                {
                    this.hostEntrySession.AddNew(this.context, command, this.dynamicFormViewModel);
                }
            }

            var result = new SubmitActionResult {Result = true, Status = ExecutionState.Finished};
            Status = result.Status;
            return result;
        }
    }
}
