/*
 * Builds and runs the list of submit actions for a dynamic form when it is submitted. The parent
 * activity's actions come first, then the activity's own. Each action is expanded into one
 * instance per context found in its condition, kept only where the resolved condition evaluates
 * true, and turned into a concrete submit action by its action code. The resulting execution is
 * started, then the shared host-entry session sends whatever host entries the actions queued. One
 * TextResolver and one HostEntrySession are created in the constructor and handed to every action,
 * and an execution that pauses with unfinished work is kept for the next call.
 */
#region using
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Managers;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils.Logging;
#endregion
#endregion
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers
{
    public sealed class FormActionManager : IFormActionManager
    {
        /// <summary>
        /// Passed to TextResolver as the empty-field action when conditions are resolved, together
        /// with escaping of condition operators.
        /// </summary>
        private const string ConditionText = "CONDITION";
        private readonly IActivityManager activityManager;
        private readonly IActivityService activityService;
        private readonly IAutoPopupulateManager autoPopulateManager;
        private readonly IExpressionEvaluatorService expressionEvaluatorService;
        private readonly IFlowService flowService;
        private readonly IFormVariablesManager formVariablesManager;
        private readonly IHostEntrySession hostEntrySession;
        private readonly ILoggingHandler loggingHandler;
        private readonly ITerminalPopupAlertService popupAlertService;
        private readonly ISmartpointCoreService smartpointCoreService;
        private readonly PnrAssistStatusManager statusManager;
        private readonly TextResolver textResolver;
        private readonly ITraveldataService traveldataService;
        private readonly IValidationManager validationManager;
        private readonly IWebServiceService webServiceService;
        private readonly IEntityVariablesResolver entityVariablesResolver;
        /// <summary>
        /// Pending actions carried between calls; created empty on first use and replaced when a
        /// run pauses with unfinished actions.
        /// </summary>
        private SubmitActionExecution execution;
        public FormActionManager(IBookingFileService bookingFileService,
                                 IPnrEditionService pnrEditionService,
                                 ISmartpointCoreService smartpointCoreService,
                                 IExpressionEvaluatorService expressionEvaluatorService,
                                 IEntityVariablesResolver entityVariablesResolver,
                                 IGeneralVariableResolverService generalVariableResolverService,
                                 IActivityManager activityManager,
                                 IActivityService activityService,
                                 IWebServiceService webServiceService,
                                 ITraveldataService traveldataService,
                                 ITerminalPopupAlertService popupAlertService,
                                 IFlowService flowService,
                                 ILoggingHandler loggingHandler,
                                 IAutoPopupulateManager autoPopulateManager,
                                 IValidationManager validationManager,
                                 IFormVariablesManager formVariablesManager,
                                 PnrAssistStatusManager statusManager)
        {
            this.smartpointCoreService = smartpointCoreService;
            this.expressionEvaluatorService = expressionEvaluatorService;
            this.activityManager = activityManager;
            this.activityService = activityService;
            this.webServiceService = webServiceService;
            this.traveldataService = traveldataService;
            this.popupAlertService = popupAlertService;
            this.entityVariablesResolver = entityVariablesResolver;
            this.flowService = flowService;
            this.loggingHandler = loggingHandler;
            this.autoPopulateManager = autoPopulateManager;
            this.validationManager = validationManager;
            this.statusManager = statusManager;
            this.formVariablesManager = formVariablesManager;

            // Built here rather than injected, so the session below and every action created by
            // CreateAction resolve text with the same instance.
            this.textResolver = new TextResolver(generalVariableResolverService, this.entityVariablesResolver, this.formVariablesManager);
            // The single queue of host entries for this manager; actions add to it, and it is
            // flushed after each execution starts and by "*R" or trigger commands.
            this.hostEntrySession = new HostEntrySession(bookingFileService, pnrEditionService, this.smartpointCoreService, this.formVariablesManager, textResolver, this.traveldataService);
        }

        public void ExecuteActions(DynamicFormViewModel viewModel, AccountActivity flowActivity)
        {
            try
            {
                SubmitActionExecution currentExecution = CreateSubmitActionExecutionFor(viewModel, flowActivity);
                // Actions run before the session is flushed, so entries they queue without
                // flushing themselves are sent here in one batch.
                currentExecution.Start();
                hostEntrySession.Start();

                if (execution == null)
                {
                    execution = new SubmitActionExecution(statusManager, hostEntrySession);
                }

                // A run that finishes or stops without pausing leaves the stored execution as it
                // was.
                if (currentExecution.Status == ExecutionState.Paused)
                {
                    // If this run paused with unfinished actions, any earlier pending actions are
                    // appended behind the current ones and the combined list becomes the stored
                    // execution.
                    if (currentExecution.Any(e => e.Status != ExecutionState.Finished))
                    {
                        currentExecution.AddRange(execution);
                        execution = currentExecution;
                    }
                }

            }
            catch (InvalidOperationException exc)
            {
                // Raised, among other cases, when the form has no buttons and First fails while a
                // condition is resolved; the user is shown a popup, and Abort discards the queued
                // entries so they are not sent with a later batch.
                this.loggingHandler.Log(exc);
                this.popupAlertService.ShowPopup("ERROR", "There is an error on the activity definition.".ToUpper(), 5);
                this.hostEntrySession.Abort();
            }
            catch (Exception)
            {
                // Any other failure, such as ArgumentOutOfRangeException for an unknown action
                // code, also clears the queue but is rethrown to the caller.
                this.hostEntrySession.Abort();
                throw;
            }
        }

        /// <summary>
        /// Maps the action code to a submit action; codes are matched exactly and case-sensitively,
        /// so "ST" stops while "st" throws. "RS" runs its snippet without any context, while "RS1"
        /// gets the context and the form. Each call returns a new instance, so one action expanded
        /// for three contexts yields three separate actions.
        /// </summary>
        protected SubmitAction CreateAction(AccountActivityAction action, object context, DynamicFormViewModel dynamicFormViewModel, AccountActivity flowActivity)
        {
            switch (action.Action)
            {
                case "S":
                    return new ChangeButtonLabelSubmitAction(action, dynamicFormViewModel);
                case "ST":
                    return new StopSubmitAction();
                case "C":
                    return new CloseFormSubmitAction(this.smartpointCoreService, flowActivity);
                case "O":
                    return new OpenFormSubmitAction(this.hostEntrySession, this.activityService, this.smartpointCoreService, this.loggingHandler, this.activityManager, this.flowService, this, action, this.statusManager);
                case "W":
                    return new WebServiceCallSubmitAction(this.hostEntrySession, this.webServiceService, this.smartpointCoreService, this.formVariablesManager, this.entityVariablesResolver, action, context, dynamicFormViewModel);
                case "F":
                    return new RefreshFormSubmitAction(this.hostEntrySession, this.autoPopulateManager, this.activityManager, this.validationManager, dynamicFormViewModel);
                case "RS":
                    return new RunCodeSnippetSubmitAction(this.textResolver, action, null);
                case "RS1":
                    return new RunCodeSnippetSubmitAction(this.textResolver, action, context, dynamicFormViewModel);
                case "A":
                    return new AddHostEntrySubmitAction(this.traveldataService, this.activityService, this.hostEntrySession, this.smartpointCoreService, this.formVariablesManager, action, context, dynamicFormViewModel);
                default:
                    throw new ArgumentOutOfRangeException("action", "Action type not found");
            }
        }

        private void AddSingleActionToExecution(DynamicFormViewModel dynamicFormViewModel, AccountActivity flowActivity, AccountActivityAction action, SubmitActionExecution currentExecution, object context = null)
        {
            // The condition is resolved with ConditionText as the empty-field action and with
            // condition operators escaped, and the resulting text goes to the boolean evaluator;
            // an action whose condition evaluates false is not added.
            string expression = this.textResolver.Resolve(action.Condition, context, dynamicFormViewModel, ConditionText, true);
            if (this.expressionEvaluatorService.EvaluateBooleanExpression(expression))
            {
                SubmitAction submitAction = CreateAction(action, context, dynamicFormViewModel, flowActivity);
                currentExecution.Add(submitAction);
            }

        }

        /// <summary>
        /// Parent actions are listed first, so they run before the activity's own actions. Each
        /// condition is checked for a repeating context: a non-null result of two items evaluates
        /// the condition twice, once per item, and can add the action twice; an empty result adds
        /// nothing; null means one evaluation with no context.
        /// </summary>
        private SubmitActionExecution CreateSubmitActionExecutionFor(DynamicFormViewModel dynamicFormViewModel, AccountActivity flowActivity)
        {
            List<AccountActivityAction> activityActions = new List<AccountActivityAction>();
            SubmitActionExecution currentExecution = new SubmitActionExecution(statusManager, hostEntrySession);
            if (flowActivity.ParentAccountActivity != null)
            {
                activityActions.AddRange(flowActivity.ParentAccountActivity.AccountActivityAction);
            }
            activityActions.AddRange(flowActivity.AccountActivityAction);
            foreach (AccountActivityAction action in activityActions)
            {
                var textContext = this.formVariablesManager.GetTextContext(action.Condition, dynamicFormViewModel);
                if (textContext != null)
                {
                    foreach (var context in textContext)
                    {
                        AddSingleActionToExecution(dynamicFormViewModel, flowActivity, action, currentExecution, context);
                    }
                }
                else
                {
                    AddSingleActionToExecution(dynamicFormViewModel, flowActivity, action, currentExecution);
                }
            }
            return currentExecution;
        }
    }
}
