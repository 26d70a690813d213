using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Managers;
using Fenvato.SmartpointPro.Framework;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils.Logging;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers
{
    /// <summary>
    /// Listens for terminal entries and, when one matches a configured activity trigger, opens the
    /// matching form in place of sending the entry to the host.
    /// </summary>
    public class DynamicFormsCore
    {
        /// <summary>
        /// The separator for the bar entries.
        /// </summary>
        private const char BarEntrySeparator = ':';

        /// <summary>
        /// The end and retrieve command.
        /// </summary>
        private const string EndAndRetrieveCommand = "ER";

        /// <summary>
        /// The apollo receive command pattern.
        /// </summary>
        private const string ApolloReceiveCommandPattern = "R:{0}";

        /// <summary>
        /// The galileo receive command pattern.
        /// </summary>
        private const string GalileoReceiveCommandPattern = "R.{0}";

        /// <summary>
        /// The receiver name.
        /// </summary>
        private const string ReceiverName = "PNRASSIST";

        /// <summary>
        /// The IActivity manager.
        /// </summary>
        private readonly IActivityManager activityManager;

        /// <summary>
        /// The IActivityService.
        /// </summary>
        private readonly IActivityService activityService;

        /// <summary>
        /// The IBookingFileService.
        /// </summary>
        private readonly IBookingFileService bookingFileService;

        /// <summary>
        /// The IFormActionManager.
        /// </summary>
        private readonly IFormActionManager formActionManager;

        /// <summary>
        /// The ISmartpointCoreService.
        /// </summary>
        private readonly ISmartpointCoreService smartpointCoreService;

        /// <summary>
        /// The ITraveldataService.
        /// </summary>
        private readonly ITraveldataService travelDataService;

        /// <summary>
        /// The IFlowService.
        /// </summary>
        private readonly IFlowService flowService;

        /// <summary>
        /// The PnrAssistStatusManager.
        /// </summary>
        private readonly PnrAssistStatusManager statusManager;

        /// <summary>
        /// The logging handler
        /// </summary>
        private readonly ILoggingHandler loggingHandler;

        /// <summary>
        /// To avoid the pop ups to be shown more than once
        /// </summary>
        private bool alreadyShownAtStartup;

        /// <summary>
        /// The pnrAssistCoreService.
        /// </summary>
        private IPnrAssistCoreService pnrAssistCoreService;

        /// <summary>
        /// DynamicFormsCore constructor.
        /// </summary>
        /// <param name="smartpointCoreService">The ISmartpointCoreService.</param>
        /// <param name="activityService">The IActivityService.</param>
        /// <param name="activityManager">The IActivityManager.</param>
        /// <param name="formActionManager">The IFormActionManager.</param>
        /// <param name="bookingFileService">The IBookingFileService.</param>
        /// <param name="travelDataService">The ITraveldataService.</param>
        /// <param name="flowService">The IFlowService.</param>
        /// <param name="loggingHandler">The ILoggingHandler.</param>
        /// <param name="statusManager">The PnrAssistStatusManager.</param>
        /// <param name="pnrAssistCoreService">The IPnrAssistCoreService.</param>
        public DynamicFormsCore(
            ISmartpointCoreService smartpointCoreService,
            IActivityService activityService,
            IActivityManager activityManager,
            IFormActionManager formActionManager,
            IBookingFileService bookingFileService,
            ITraveldataService travelDataService,
            IFlowService flowService,
            ILoggingHandler loggingHandler,
            PnrAssistStatusManager statusManager,
            IPnrAssistCoreService pnrAssistCoreService)
        {
            this.activityManager = activityManager;
            this.activityService = activityService;
            this.formActionManager = formActionManager;
            this.bookingFileService = bookingFileService;
            this.travelDataService = travelDataService;
            this.smartpointCoreService = smartpointCoreService;
            // Subscribed in the constructor, so every terminal entry passes through
            // TerminalPreSend for as long as this instance is alive.
            this.smartpointCoreService.OnTerminalPreSend += this.TerminalPreSend;
            this.flowService = flowService;
            this.statusManager = statusManager;
            this.loggingHandler = loggingHandler;
            this.smartpointCoreService.OnUserEmulated += this.OnUserEmulated;
            this.smartpointCoreService.OnSmartpointReady += this.OnSmarpointReady;
            this.pnrAssistCoreService = pnrAssistCoreService;
        }

        /// <summary>
        /// When user emulation occurs
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="args">Core helper event arguments. (Not used.)</param>
        private void OnUserEmulated(object sender, CoreHelperEventArgs args)
        {
            // Queued at ContextIdle so the global values form opens after pending UI work. The
            // flag is set first so that OnSmarpointReady does not open it a second time.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.alreadyShownAtStartup = true;
                this.activityManager.ShowGlobalValues(true);
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// When the Smartpoint is ready to show a form, it will fire this event
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="args">Core helper event arguments. (Not used.)</param>
        private void OnSmarpointReady(object sender, CoreHelperEventArgs args)
        {
            // Global values open at most once at startup, whichever of emulation or ready fires
            // first.
            if (!this.alreadyShownAtStartup)
            {
                this.alreadyShownAtStartup = true;
                this.activityManager.ShowGlobalValues(true);
            }
        }

        /// <summary>
        /// The TerminalPreSend handler.
        /// </summary>
        /// <param name="sender">The terminal pre send sender.</param>
        /// <param name="args">The terminal event args.</param>
        private void TerminalPreSend(object sender, TerminalEventArgs args)
        {
            if (this.pnrAssistCoreService.IsAuthorizedPNRAssit)
            {
                var trigger = args.TerminalEntry;
                if (!string.IsNullOrEmpty(trigger))
                {
                    string originalTrigger = trigger;

                    // "#CBAR:name" is reduced to "#CBAR" for the trigger lookup, while the full
                    // entry is kept in trigger so the bar name can be read later.
                    if (originalTrigger.StartsWith("#CBAR"))
                    {
                        if (originalTrigger.StartsWith("#CBAR:"))
                        {
                            originalTrigger = "#CBAR";
                        }
                        else
                        {
                            List<string> barTemplateList = this.activityService.GetBarTemplateList();
                            // A bare "#CBAR" shows the template picker only when templates exist;
                            // with none, it falls through to the normal trigger lookup.
                            if (barTemplateList.Count > 0)
                            {
                                BarTemplatesView barNameTemplate = new BarTemplatesView()
                                {
                                    DataContext = new BarTemplatesViewModel(barTemplateList, this.smartpointCoreService)
                                };
                                this.smartpointCoreService.SetContentInCurrentTeControl((Paragraph)barNameTemplate);
                                args.Handled = true;
                                // Clearing the entry and setting Handled stops it from being sent
                                // to the host.
                                args.TerminalEntry = string.Empty;
                                return;
                            }
                        }
                    }

                    Activity activity = this.activityService.GetActivityByTrigger(originalTrigger, this.travelDataService.CurrentGds, out string activityName);
                    if (activity != null)
                    {
                        // Once an activity matches, the entry is consumed even if no form ends up
                        // opening.
                        args.Handled = true;
                        args.TerminalEntry = string.Empty;

                        // While the status manager is inactive, no new form opens and the agent
                        // gets a terminal message instead.
                        if (!this.statusManager.Active)
                        {
                            this.smartpointCoreService.SetMessageInCurrentTerminal(Resources.FormAlreadyOpenMinimizedError.ToUpper());
                            return;
                        }

                        this.smartpointCoreService.ClearCurrentTEControl();

                        FrameworkElement view;
                        bool minimizable = false;

                        // These names must match the configured activity names exactly; any other
                        // name throws.
                        switch (activityName)
                        {
                            case "ADD TO BOOKING":
                            {
                                view = this.CreateAddToBookingView(trigger, activity);
                                minimizable = true;
                                break;
                            }

                            case "QUALITY CONTROL":
                            {
                                view = this.CreateQualityControlView(trigger, activity);
                                break;
                            }

                            case "GLOBAL LABELS":
                            {
                                view = this.CreateGlobalValuesView();
                                break;
                            }

                            case "PAR CREATION":
                            {
                                view = this.CreateParView(activity);
                                break;
                            }

                            case "BAR CREATION":
                            {
                                view = this.CreateBarView(trigger);
                                break;
                            }

                            default:
                            {
                                throw new InvalidOperationException(Resources.Activity_NotSupported);
                            }
                        }

                        // PAR creation, quality control and global values open their own UI and
                        // return null, so only add-to-booking and bar forms reach the window code
                        // below.
                        if (view != null)
                        {
                            var currentFlow = this.flowService.CurrentFlow;
                            // With a "#CBAR:name" entry the window title is the part after the
                            // last colon; otherwise it is the current flow's account name.
                            string windowName = trigger.Contains(BarEntrySeparator) ? trigger.Split(BarEntrySeparator).Last() : currentFlow.AccountName;
                            // Only add-to-booking windows get the minimizing command; the others
                            // get an empty setup action.
                            var windowCreationOptions = new SmartpointWindowCreationOptions() { Content = view, Name = activity.ActivityName, Title = windowName, Owner = this.smartpointCoreService.CurrentSmartTerminalWindow, AdditionalSetup = minimizable ? new Action<ISmartpointWindow>(this.statusManager.SetUpMinimizingCommand) : (setupWindow) => { }, SizableMode = ResizeMode.NoResize };
                            var window = this.smartpointCoreService.CreateMinimizableWindow(windowCreationOptions);

                            // The previous 'if' can be true and be a non minimizable form, prevents us from trying to push this element into the NOT minimizable element again.
                            if (!this.statusManager.Contains(window))
                            {
                                this.statusManager.Push(window);
                            }

                            this.smartpointCoreService.ShowWindow(true, false, window);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the end and retrieve command and check that the host pnr is what we think it is.
        /// </summary>
        /// <param name="trigger">The entered trigger.</param>
        /// <param name="activity">The tak Activity.</param>
        /// <returns>A bool if the operation was successful.</returns>
        private bool EndAndRetrievePnr(string trigger, Activity activity)
        {
            Gds currentGds = this.smartpointCoreService.CurrentConnection.ConnectionType.Gds;
            // Both the receive pattern and the trigger lookup use the GDS of the current
            // connection, not the travel data service.
            string receiveCommandPattern = currentGds == Gds.Galileo ? GalileoReceiveCommandPattern : ApolloReceiveCommandPattern;

            var activityTrigger = this.activityService.GetTriggerByCommand(trigger, currentGds);

            // Not form to execute to retrieve, so we just continue, we don't have the data neeed.
            // The only way of doing this is using ER + retrieve <RECORDLOCATOR> commands but we don't know the RECORDLOCATOR so that's not possible without another terminal emulation again.
            // Anyway this is useful in minimizable forms since as activity/manager if we do it twice means we broke a form being used
            if (activityTrigger == null || !activityTrigger.EndAndRetrieve)
            {
                return true;
            }

            // A received-from line is sent first, so the ER command has a receiver name on the
            // booking.
            this.travelDataService.SendTerminalCommand(string.Format(receiveCommandPattern, ReceiverName));
            var endAndRetrieveResults = new List<string>(this.travelDataService.SendTerminalCommand(EndAndRetrieveCommand));
            string hostPnr = string.Empty;

            // The first ER response line is treated as a booking only when it starts with six word
            // characters followed by a slash.
            Regex regexExpectedPnrRegex = new Regex(@"\w{6}/.*");
            if (endAndRetrieveResults.Count > 0 && regexExpectedPnrRegex.IsMatch(endAndRetrieveResults.First()))
            {
                hostPnr = this.GetRecordLocator();
            }

            // With no locator found, "/" is used, so success then means the response itself starts
            // with a slash.
            if (string.IsNullOrEmpty(hostPnr))
            {
                hostPnr = "/";
            }

            // The response list is checked again here, since the Count check above only guards
            // the regex match.
            if (endAndRetrieveResults.Count > 0 && endAndRetrieveResults.First().StartsWith(hostPnr))
            {
                return true;
            }

            // On a mismatch the activity name and the first host response line are shown in upper
            // case, and the form does not open.
            var errorMessage = string.Format(Resources.AutoER_Error_Running_Form, activity.ActivityName, endAndRetrieveResults.FirstOrDefault());
            this.smartpointCoreService.SetMessageInCurrentTerminal(errorMessage.ToUpper());
            return false;
        }

        /// <summary>
        /// Gets the current hostpnr using the SDK.
        /// </summary>
        /// <returns>The current hostpnr/record locator.</returns>
        private string GetRecordLocator()
        {
            // Refresh it - This may cause problems to the pnr assist when building multiple fares
            this.bookingFileService.RefreshCurrentBookingFile();
            BookingFile bookingFile = this.bookingFileService.CurrentBookingFile;
            if (bookingFile != null)
            {
                return bookingFile.RecordLocator;
            }

            return string.Empty;
        }

        /// <summary>
        /// The create par view.
        /// </summary>
        /// <param name="activity">The account Activity.</param>
        /// <returns>A framework element.</returns>
        private FrameworkElement CreateParView(Activity activity)
        {
            // The most recent BAR association on the booking is used; a PAR cannot be created
            // until a BAR has been moved in.
            var barAssoc = this.bookingFileService.CurrentBookingFile?.ClientFileAssociations.LastOrDefault(c => c.FileType == ClientFileType.BarEntry);
            if (barAssoc == null)
            {
                this.smartpointCoreService.ShowMessageBox(Resources.CreatePAR_MoveBARFirst, MessageBoxButton.OK);
                return null;
            }

            var accountActivity = this.GetCurrentAccountActivityByActivity(activity);
            if (accountActivity == null)
            {
                return null;
            }

            this.activityManager.ShowParCreation(accountActivity, barAssoc.BusinessTitle, barAssoc.AgencyTitle, false);
            return null;
        }

        /// <summary>
        /// The create bar view.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <returns> The framework element.</returns>
        private FrameworkElement CreateBarView(string trigger)
        {
            FrameworkElement element = null;

            // A trigger with no colon creates no view, and nothing is shown.
            if (trigger.Contains(BarEntrySeparator))
            {
                var barName = trigger.Split(BarEntrySeparator).Last();

                var accountActivity = this.activityService.GetBarByName(barName);
                if (accountActivity == null)
                {
                    this.smartpointCoreService.SetMessageInCurrentTerminal(string.Format(Resources.CreateBAR_NotFound, barName));
                }
                else
                {
                    DynamicFormViewModel barFormViewModel = this.activityManager.CreateBarViewModel(accountActivity);
                    if (barFormViewModel != null)
                    {
                        element = new ProfileCreationForm()
                        {
                            DataContext = barFormViewModel
                        };
                    }
                }
            }

            return element;
        }

        /// <summary>
        /// The create global label view.
        /// </summary>
        /// <returns> A framework element</returns>
        private FrameworkElement CreateGlobalValuesView()
        {
            this.activityManager.ShowGlobalValues(false);
            return null;
        }

        /// <summary>
        /// The create quality control view.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <param name="activity">The account Activity.</param>
        /// <returns> The view. </returns>
        private FrameworkElement CreateQualityControlView(string trigger, Activity activity)
        {
            var accountActivity = this.GetCurrentAccountActivityByActivity(activity);
            if (accountActivity == null)
            {
                return null;
            }

            this.activityManager.CreateQualityCheckViewModel(accountActivity, this.formActionManager, trigger);
            return null;
        }

        /// <summary>
        /// The create add to booking view.
        /// </summary>
        /// <param name="trigger">The received trigger.</param>
        /// <param name="activity">The account Activity.</param>
        /// <returns> The view. </returns>
        private FrameworkElement CreateAddToBookingView(string trigger, Activity activity)
        {
            DynamicFormViewModel dynamicViewModel = null;

            var accountActivity = this.GetCurrentAccountActivityByActivity(activity);
            if (accountActivity != null)
            {
                // A failed end and retrieve leaves the view model null, so no view is created.
                if (this.EndAndRetrievePnr(trigger, activity))
                {
                    dynamicViewModel = this.activityManager.CreateAddTobookingViewModel(accountActivity, this.formActionManager);

                    // Forms with any Xpath group are never shown; their actions run at once and
                    // null is returned.
                    if (accountActivity.AccountActivityGroup.Any(g => g.Type == eGroupType.Xpath))
                    {
                        // If we have some xpath selectors we don't show the form. Just execute it.
                        // Not the best approach, but this way we don't duplicate too much code here.
                        this.formActionManager.ExecuteActions(dynamicViewModel, accountActivity);
                        return null;
                    }
                }
            }

            // The stopwatch only measures creating the view, not building the view model before
            // it.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            var view = dynamicViewModel == null ? null : new GlobalValuesView(true) { DataContext = dynamicViewModel };

            string message = string.Format("PNR Assist: Time Creating view: {0}ms", sw.ElapsedMilliseconds);
            loggingHandler.Log(LogLevel.Information, message);

            if (dynamicViewModel != null)
            {
                // OnViewLoaded is attached only when a view was created, because view is null
                // whenever the view model is null.
                view.Loaded += dynamicViewModel.OnViewLoaded;
            }

            return view;
        }

        /// <summary>
        /// Gets an account activity by activity name.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns>An AccountActivity.</returns>
        private AccountActivity GetCurrentAccountActivityByActivity(Activity activity)
        {
            AccountActivity accountActivity = this.activityService.GetCurrentFlowtActivity(activity);
            if (accountActivity == null)
            {
                // When the current flow has no matching activity, the agent gets a terminal
                // message and callers get null.
                string message = string.Format(Resources.Activity_not_found_for_flow_warning.ToUpper(), activity.ActivityName, this.flowService.CurrentFlow.AccountName);
                this.smartpointCoreService.SetMessageInCurrentTerminal(message);
            }

            return accountActivity;
        }
    }
}
