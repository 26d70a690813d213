/*
 * Opens a follow-up form in its own window when the submitted action names a target account
 * activity. The code loads that activity, asks the activity service for the matching activity in
 * the current flow, has the activity manager build a form view model from it, and hosts the view
 * model in a non-resizable minimizable window. That window is registered with the shared
 * PnrAssistStatusManager, the same object whose active state pauses and resumes
 * SubmitActionExecution. Every return path reports Result true, so a missing activity or form
 * never aborts the surrounding run.
 */
using System;
using System.Windows;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.SmartpointPro.Business;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Managers;
using Fenvato.SmartpointPro.Framework;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils.Logging;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    internal class OpenFormSubmitAction : SubmitAction
    {
        private readonly AccountActivityAction action;
        private readonly IActivityManager activityManager;
        private readonly IActivityService activityService;
        private readonly IFlowService flowService;
        private readonly IFormActionManager formActionManager;
        private readonly IHostEntrySession hostEntrySession;
        private readonly ILoggingHandler loggingHandler;
        private readonly ISmartpointCoreService smartpointCoreService;
        private readonly PnrAssistStatusManager statusManager;

        public OpenFormSubmitAction(IHostEntrySession hostEntrySession, IActivityService activityService, ISmartpointCoreService smartpointCoreService, ILoggingHandler loggingHandler, IActivityManager activityManager, IFlowService flowService, IFormActionManager formActionManager, AccountActivityAction action, PnrAssistStatusManager statusManager)
        {
            this.hostEntrySession = hostEntrySession;
            this.activityService = activityService;
            this.smartpointCoreService = smartpointCoreService;
            this.loggingHandler = loggingHandler;
            this.activityManager = activityManager;
            this.flowService = flowService;
            this.action = action;
            this.statusManager = statusManager;
            this.formActionManager = formActionManager;
        }

        /// <summary>
        /// The host entry session is started before any lookup, so it starts even when there is
        /// nothing to open.
        /// </summary>
        protected override SubmitActionResult ExecuteCustomTask()
        {
            hostEntrySession.Start();
            
            SubmitActionResult result = new SubmitActionResult { Result = true, Status = ExecutionState.Finished };
            // Without a target id the action reports success at once and opens no window.
            bool hasAccountActivity = action.TargetAccountActivityIdFky.HasValue;
            if (!hasAccountActivity)
            {
                return result;
            }
            AccountActivity targetAccountActivity = activityService.GetAccountActivityById(action.TargetAccountActivityIdFky.Value);

            var childAccountActivity = GetCurrentFlowBy(targetAccountActivity.Activity);
            // Null means the current flow has no matching activity. GetCurrentFlowBy has already
            // written a terminal message, and this branch adds a logged warning.
            if (childAccountActivity == null)
            {
                string message = string.Format(Resources.ErrorOpeningSecondActivity, targetAccountActivity.Activity.ActivityName);
                loggingHandler.Log(LogLevel.Warning, message);
                // Marking the action Finished keeps SubmitActionExecution.RunActions, which only
                // picks Paused or Pending actions, from selecting it again.
                Status = ExecutionState.Finished;
                return result;
            }

            var vmForm = activityManager.CreateAddTobookingViewModel(childAccountActivity, formActionManager);
            if (vmForm != null)
            {
                GlobalValuesView childView = new GlobalValuesView(true)
                {
                    DataContext = vmForm 
                };

                // The handler is attached before the window is created and shown, so it is in
                // place when the view first loads.
                childView.Loaded += vmForm.OnViewLoaded;

                // AdditionalSetup hands the window to statusManager.SetUpMinimizingCommand, the
                // manager whose ActiveChanged event pauses and resumes SubmitActionExecution.
                ISmartpointWindowCreationOptions childWindow =
                    new SmartpointWindowCreationOptions
                    {
                       Content = childView,
                       Name = childAccountActivity.Activity.ActivityName,
                       Title = flowService.CurrentFlow.AccountName,
                       Owner = smartpointCoreService.CurrentSmartpointWindow,
                       AdditionalSetup = statusManager.SetUpMinimizingCommand,
                       SizableMode = ResizeMode.NoResize
                    };
                ISmartpointWindow childSmartWindow = smartpointCoreService.CreateMinimizableWindow(childWindow);

                // add to the childsmartwindow collection
                if (!statusManager.Contains(childSmartWindow))
                {
                    // The Contains check keeps the same window from being pushed twice.
                    statusManager.Push(childSmartWindow);
                }
                smartpointCoreService.ShowWindow(true, true, childSmartWindow);
            }
            // Finished is copied onto the action even when no view model was created, so that case
            // still completes the action.
            Status = result.Status;
            return result;
        }
        private AccountActivity GetCurrentFlowBy(Activity activity)
        {
            var childAccountActivity = activityService.GetCurrentFlowtActivity(activity);
            if (childAccountActivity == null)
            {
                // The resource template is upper-cased before formatting, so only the template
                // text changes case. The activity and account names inserted into it keep theirs:
                // an activity named Seat stays Seat.
                string message = string.Format(Properties.Resources.Activity_not_found_for_flow_warning.ToUpper(), activity.ActivityName, flowService.CurrentFlow.AccountName);
                smartpointCoreService.SetMessageInCurrentTerminal(message);
            }

            return childAccountActivity;
        }
    }
}
