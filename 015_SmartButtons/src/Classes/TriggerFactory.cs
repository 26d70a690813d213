/*
 * Fires smart buttons automatically when host events happen: a booking file being displayed, a
 * terminal entry about to be sent, terminal responses, end-transaction XML requests and responses,
 * and load. The constructor subscribes one handler per event. Each handler checks that the view
 * model is ready, checks its own re-entry flag, and checks that some stored trigger of the right
 * type exists before it calls Run. Run walks the personal buttons and then the office buttons,
 * matches enabled trigger stores to them by name, and executes each matching button through the
 * view model. For terminal triggers, Run may then blank the entry and mark it handled. Trigger
 * stores are read as JSON from a file or an http URL, edited through AddOrUpdate, written back by
 * Save, and linked to their buttons by MarkNonEmptyTriggers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using SmartButtons.Models;
using SmartButtons.Models.Trigger;
using SmartButtons.ViewModels;
using SmartButtonsCommon;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData.Factory;

namespace SmartButtons.Classes {
    internal class TriggerFactory {
        /// <summary>
        /// Used for the readiness check, for executing buttons, and for handing terminal response
        /// lines to buttons.
        /// </summary>
        private readonly ButtonsVm _buttonsVm;

        /// <summary>
        /// Last record locator seen by the displayed handler; after-action booking triggers fire
        /// only when a different locator arrives.
        /// </summary>
        private string _currentRl;
        /// <summary>
        /// Same as _currentRl, but for the displaying handler and before-action booking triggers.
        /// </summary>
        private string _currentRlDisplaying;
        /// <summary>
        /// Set by LoadTriggerFactory when a booking file is already open, so the next displayed
        /// event only records its locator instead of firing triggers for that file.
        /// </summary>
        private bool _firstRun;
        private bool _firstRunDisplaying;
        /// <summary>
        /// Re-entry guard shared by both booking-file handlers, so one handler's event raised while
        /// the other is running Run is dropped.
        /// </summary>
        private bool _lockOnBookingFileOpen;
        /// <summary>
        /// Re-entry guard shared by the end-transaction request and response handlers.
        /// </summary>
        private bool _lockOnEndTransaction;
        private bool _lockOnTerminalCommand;
        /// <summary>
        /// Shared by the OnReceiveResponseInTE handler and the ReceivedTerminalResponse handler, so
        /// either blocks the other while running.
        /// </summary>
        private bool _lockOnReceivedTerminalResponse;
        private bool _lockOnTerminalPreSend;
        /// <summary>
        /// Toggled by the #SBTRIGGERSTRACKON / #SBTRIGGERSTRACKOFF entries; when true, trigger
        /// details, cancellations and exceptions are written to the log.
        /// </summary>
        private bool _trackTriggers;

        /// <summary>
        /// The delegates are kept in fields so LoadTriggerFactory can unsubscribe the same
        /// instances it subscribed.
        /// </summary>
        private EventHandler<BookingFileDisplayedEventArgs> bookingHandlerDisplayed;
        private EventHandler<BookingFileDisplayedEventArgs> bookingHandlerDisplaying;
        private EventHandler<TerminalEventArgs> terminalHandlerPreSend;
        private EventHandler<TerminalEventArgs> terminalHandlerResponse;
        private EventHandler<CoreHelperEventArgs> coreHelperHandler;
        private EventHandler<ReceivedTerminalResponseEventArgs> receivedHandler;
        private EventHandler<SendingXmlRequestEventArgs> xmlRequestHandler;
        private EventHandler<ReceivedXmlResponseEventArgs> xmlResponseHandler;
        /// <summary>
        /// One entry per button, keyed by the office flag plus the button name (see AddOrUpdate);
        /// empty until LoadTriggers or AddOrUpdate fills it.
        /// </summary>
        internal List<TriggerStore> TriggerStore { get; set; }
        /// <summary>
        /// Captures the one-character end indicator from the ETInd element, e.g. a request
        /// containing &lt;ETInd&gt;R&lt;/ETInd&gt; yields "R" in group 1.
        /// </summary>
        private readonly Regex _endGeneralPattern = new Regex(@"<ETInd>([E|R|Q|P])<\/ETInd>");
        /// <summary>
        /// Matches only a whole entry in upper case, since no options are given;
        /// "#SBTRIGGERSTRACKON" captures "ON", while a lowercase entry does not match.
        /// </summary>
        private readonly Regex _turnTriggersTrackCommandPattern = new Regex(@"^#SBTRIGGERSTRACK(ON|OFF)$");

        /// <summary>
        /// Subscribes all event handlers immediately; CurrentTEControl must already have a
        /// connection here, because two of the subscriptions read its communication factory.
        /// </summary>
        internal TriggerFactory(ButtonsVm buttonsVm) {
            _buttonsVm = buttonsVm;
            TriggerStore = new List<TriggerStore>();
            OnTerminalCommand();
            OnTerminalResponse();
            OnEndTransaction();
            OnOpenBookingFile();
        }

        /// <summary>
        /// When triggers are disabled in the settings, detaches every handler the constructor
        /// attached. When a booking file is already open, it arms the first-run flags so that the
        /// open file does not fire triggers.
        /// </summary>
        internal void LoadTriggerFactory() {
            if (SettingsStaticStorage.AllButtonsConfig.IsTriggersDisable) {
                PnrHelper.Instance.OnBookingFileDisplayed -= bookingHandlerDisplayed;
                PnrHelper.Instance.OnBookingFileDisplaying -= bookingHandlerDisplaying;
                CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend -= terminalHandlerPreSend;
                CoreHelper.Instance.TerminalCommunication.OnTerminalResponse -= terminalHandlerResponse;
                CoreHelper.Instance.OnReceiveResponseInTE -= coreHelperHandler;
                UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.ReceivedTerminalResponse -= receivedHandler;
                UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendingXmlRequest -= xmlRequestHandler;
                UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.ReceivedXmlResponse -= xmlResponseHandler;
            }

            if (!string.IsNullOrEmpty(PnrHelper.Instance.GetCurrentBookingFile(UIHelper.Instance.CurrentTEControl.Connection)?.RecordLocator)) {
                _firstRun = true;
                _firstRunDisplaying = true;
            }
        }

        /// <summary>
        /// Entry point for every trigger type. postAction selects the after-action (true) or
        /// before-action (false) triggers, args carries the terminal entry and response, and endInd
        /// carries the end-transaction indicator.
        /// </summary>
        private void Run(TriggerType triggerType, bool postAction = false, TerminalEventArgs args = null, string endInd = null,
            SendingXmlRequestEventArgs endEventArgs = null) {
            if (SettingsStaticStorage.AllButtonsConfig.IsTriggersDisable) {
                return;
            }
            var isOffice = false;
            // Two passes: pass 0 reads the personal buttons and pass 1 the office buttons.
            // isOfficeTemp keeps the pass's value before isOffice is flipped to true for the next
            // pass.
            for (int i = 0; i < 2; i++) {
                var isOfficeTemp = isOffice;
                ObservableCollection<MagicButton> windowButtonsCollection = isOfficeTemp ? WindowsContext.OfficeButtonsCollection : WindowsContext.PersonalButtonsCollection;
                isOffice = true;
                if (!windowButtonsCollection.Any()) {
                    continue;
                }

                // A store qualifies when it is enabled, belongs to the current collection, and has
                // a trigger of this type with the same post-action flag. OnSbLoaded triggers
                // qualify whatever their post-action flag.
                var smartPointTriggers = TriggerStore.Where(a => a.Triggers.Any(g => g.SelectedTriggerType == triggerType && (g.PostAction == postAction || triggerType == TriggerType.OnSbLoaded)) &&
                                                                 a.IsOfficeButton == isOfficeTemp && a.IsEnabled).ToArray();
                foreach (TriggerStore buttonTrigger in smartPointTriggers) {
                    // Office buttons that are configured as hidden are skipped; personal buttons
                    // are matched by name whether hidden or not.
                    MagicButton button = windowButtonsCollection.FirstOrDefault(b => b.ButtonConfig.ButtonName == buttonTrigger.ButtonName && (!b.IsOffice || b.IsOffice && !b.ButtonConfig.Hide));
                    if (button == null) {
                        continue;
                    }

                    // Load triggers need no further matching: the button runs once per qualifying
                    // store.
                    if (triggerType == TriggerType.OnSbLoaded) {
                        TriggerMagicButton(button, triggerType);
                        continue;
                    }

                    var triggersToRun = buttonTrigger.Triggers.Where(g => g.SelectedTriggerType == triggerType && g.PostAction == postAction).ToArray();
                    if (!triggersToRun.Any()) {
                        continue;
                    }

                    // The button fires when any of its end-transaction triggers accepts the
                    // indicator; end-transaction calls never reach the terminal handling below.
                    if (triggerType == TriggerType.EndTransaction) {
                        if (triggersToRun.FirstOrDefault(f => FindTriggerByEndIndicator(f, endInd)) != null) {
                            TriggerMagicButton(button, triggerType, postAction, null, endInd);
                        }

                        continue;
                    }

                    // Booking-file calls pass no args, so after the button fires they stop at the
                    // null check that follows.
                    if (triggerType == TriggerType.OpenBookingFile) {
                        TriggerMagicButton(button, triggerType, postAction);
                    }

                    if (args == null) {
                        continue;
                    }

                    TriggerData triggerToRun = null;

                    // Only the first matching trigger decides the handling below, even if several
                    // match. The full response is handed to the view model before the button runs.
                    if (triggerType == TriggerType.TerminalResponse) {
                        triggerToRun = triggersToRun
                            .FirstOrDefault(f => FindTriggerByResponse(args.TerminalResponse, f));
                        _buttonsVm.AllLinesFromTeControl = args.TerminalResponse;
                    } else if (triggerType == TriggerType.TerminalCommand) {
                        triggerToRun = triggersToRun
                            .FirstOrDefault(f => FindTriggerByEntry(args.TerminalEntry, f));
                    }

                    if (triggerToRun == null) {
                        continue;
                    }

                    // The bool returned by the button execution is read as "the button asked to
                    // cancel".
                    var triggerCanceled = TriggerMagicButton(button, triggerType, postAction, args, endInd);
                    if (triggerCanceled && _trackTriggers) {
                        Logger.Write($"Button [{button.ButtonConfig.ButtonName}] triggered by {triggerType} {(postAction ? "(after)" : "(before)")} was canceled");
                    }
                    // Handling blanks the terminal entry and sets Handled on the live event args;
                    // this matters mainly for the pre-send handler, where the entry has not been
                    // sent yet.
                    switch (triggerToRun.SelectedHandleActionType) {
                        case HandleActionType.DontHandle:
                            // DontHandle suppresses the entry only when the button cancelled and
                            // the trigger does not ignore cancel requests.
                            if (!triggerToRun.IgnoreCancelRequest & triggerCanceled) {
                                args.TerminalEntry = "";
                                args.Handled = true;
                            }
                            break;
                        case HandleActionType.HandleAlways:
                            args.TerminalEntry = "";
                            args.Handled = true;
                            break;
                        case HandleActionType.HandleConditionally:
                            // Suppresses the entry when the button's variable named HandleVarName
                            // equals HandleValue, ignoring case (e.g. "yes" equals "YES").
                            // Otherwise it falls back to the DontHandle rule.
                            if (button.ButtonConfig.VariableVsdValue.TryGetValue(triggerToRun.HandleVarName, out var fetchedValue) &&
                                string.Equals(fetchedValue, triggerToRun.HandleValue, StringComparison.OrdinalIgnoreCase)) {
                                args.TerminalEntry = "";
                                args.Handled = true;
                            } else if (!triggerToRun.IgnoreCancelRequest & triggerCanceled) {
                                args.TerminalEntry = "";
                                args.Handled = true;
                            }

                            break;
                    }

                    // Runs for every fired terminal trigger, handled or not, on the event's TE
                    // control or else the current one.
                    UIHelper.Instance.ClearTextAfterActiveSOM(args.TEControl ?? UIHelper.Instance.CurrentTEControl);
                }
            }
        }
        
        /// <summary>
        /// Contains tests each response line as it is; Equal, StartsWith and EndsWith trim each
        /// line first. RegEx joins the lines with no separator and matches case-sensitively, so
        /// lines "ABC" and "DEF" become "ABCDEF" and the pattern "CD" matches across the break. Any
        /// other match type returns false.
        /// </summary>
        private bool FindTriggerByResponse(ReadOnlyCollection<string> terminalResponse, TriggerData trigger) {
            if (trigger.SelectedMatchType == CommandMatchType.Contains) {
                return terminalResponse.Any(a => a.IndexOf(trigger.TerminalCommand, StringComparison.OrdinalIgnoreCase) > -1);
            }

            if (trigger.SelectedMatchType == CommandMatchType.Equal) {
                return terminalResponse.Any(a => a.Trim().Equals(trigger.TerminalCommand, StringComparison.OrdinalIgnoreCase));
            }

            if (trigger.SelectedMatchType == CommandMatchType.StartsWith) {
                return terminalResponse.Any(a => a.Trim().StartsWith(trigger.TerminalCommand, StringComparison.OrdinalIgnoreCase));
            }

            if (trigger.SelectedMatchType == CommandMatchType.EndsWith) {
                return terminalResponse.Any(a => a.Trim().EndsWith(trigger.TerminalCommand, StringComparison.OrdinalIgnoreCase));
            }

            return trigger.SelectedMatchType == CommandMatchType.RegEx &&
                   new Regex(trigger.TerminalCommand).IsMatch(string.Join("", terminalResponse));
        }

        /// <summary>
        /// Logs the trigger context when tracking is on, then returns the view model's execution
        /// result, which Run reads as a cancellation flag.
        /// </summary>
        private bool TriggerMagicButton(MagicButton button, TriggerType triggerType, bool postAction = false,
            TerminalEventArgs args = null, string endInd = null) {
            if (_trackTriggers) {
                Logger.Write(string.Format("Trigger info - Type: {0}, Is after action: {1}, Command: {2}, Has response: {3}, End indicator: {4}",
                    triggerType, postAction, args?.TerminalEntry, args?.TerminalResponse?.Any(), endInd));
            }

            return _buttonsVm.SmartButtonCommandExecute(button, triggerType);
        }

        /// <summary>
        /// Maps the indicator to a trigger type: "E" and "R" match their own types, and "P", "B" or
        /// "Q" all match QorP. A null or any other indicator matches nothing.
        /// </summary>
        private static bool FindTriggerByEndIndicator(ITrigger trigger, string endInd) {
            if (trigger.SelectedEndTransactionType == EndTransactionType.E && endInd == "E") {
                return true;
            }

            if (trigger.SelectedEndTransactionType == EndTransactionType.R && endInd == "R") {
                return true;
            }

            if (trigger.SelectedEndTransactionType == EndTransactionType.QorP && (endInd == "P" || endInd == "B" || endInd == "Q")) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares against the whole entry without trimming; every match type ignores case except
        /// RegEx, which is case-sensitive and unanchored. A pattern that is not valid throws here,
        /// and the calling handler's catch receives the exception.
        /// </summary>
        private static bool FindTriggerByEntry(string terminalEntry, ITrigger trigger) {
            if (trigger.SelectedMatchType == CommandMatchType.Contains) {
                return terminalEntry.IndexOf(trigger.TerminalCommand, StringComparison.OrdinalIgnoreCase) > -1;
            }

            if (trigger.SelectedMatchType == CommandMatchType.Equal) {
                return terminalEntry.Equals(trigger.TerminalCommand, StringComparison.OrdinalIgnoreCase);
            }

            if (trigger.SelectedMatchType == CommandMatchType.StartsWith) {
                return terminalEntry.StartsWith(trigger.TerminalCommand, StringComparison.OrdinalIgnoreCase);
            }

            if (trigger.SelectedMatchType == CommandMatchType.EndsWith) {
                return terminalEntry.EndsWith(trigger.TerminalCommand, StringComparison.OrdinalIgnoreCase);
            }

            return trigger.SelectedMatchType == CommandMatchType.RegEx && new Regex(trigger.TerminalCommand).IsMatch(terminalEntry);
        }

        // What happens when user selects new BF
        private void OnOpenBookingFile() {
            // Handles after-action booking triggers. Checks run in order: readiness, first run
            // (only record the locator), re-entry lock or no such triggers, then a null or
            // unchanged locator.
            bookingHandlerDisplayed += (sender, args) => {
                if (!_buttonsVm.IsSbReady) {
                    return;
                }

                if (_firstRun) {
                    _currentRl = args.BookingFile?.RecordLocator;
                    _firstRun = false;
                    return;
                }

                // Returning here leaves _currentRl unchanged, so once a trigger is added later,
                // the next file is compared against the older locator.
                if (_lockOnBookingFileOpen || !TriggerStore.Any(a => a.Triggers.Any(t => t.SelectedTriggerType == TriggerType.OpenBookingFile && t.PostAction))) {
                    return;
                }

                if (args.BookingFile?.RecordLocator == null || _currentRl == args.BookingFile.RecordLocator) {
                    return;
                }

                // The locator is stored before Run, so the same file does not fire again even if
                // Run throws; the empty catch ignores any exception and the lock is always
                // released.
                _currentRl = args.BookingFile.RecordLocator;
                _lockOnBookingFileOpen = true;
                try {
                    Run(TriggerType.OpenBookingFile, true);
                }
                catch { }

                _lockOnBookingFileOpen = false;
            };
            PnrHelper.Instance.OnBookingFileDisplayed += bookingHandlerDisplayed;

            // Counterpart for before-action booking triggers, with its own locator and first-run
            // flag but the same lock.
            bookingHandlerDisplaying += (sender, args) => {
                if (!_buttonsVm.IsSbReady) {
                    return;
                }

                if (_firstRunDisplaying) {
                    _currentRlDisplaying = args.BookingFile?.RecordLocator;
                    _firstRunDisplaying = false;
                    return;
                }

                if (_lockOnBookingFileOpen || !TriggerStore.Any(a => a.Triggers.Any(t => t.SelectedTriggerType == TriggerType.OpenBookingFile && !t.PostAction))) {
                    return;
                }

                if (args.BookingFile?.RecordLocator == null || _currentRlDisplaying == args.BookingFile.RecordLocator) {
                    return;
                }

                _currentRlDisplaying = args.BookingFile.RecordLocator;
                _lockOnBookingFileOpen = true;
                try {
                    Run(TriggerType.OpenBookingFile);
                }
                catch { }

                _lockOnBookingFileOpen = false;
            };
            PnrHelper.Instance.OnBookingFileDisplaying += bookingHandlerDisplaying;
        }

        /// <summary>
        /// Not gated by readiness or any lock; each call fires every enabled, visible button that
        /// has a load trigger.
        /// </summary>
        internal void OnSbLoaded() {
            Run(TriggerType.OnSbLoaded);
        }

        private void OnEndTransaction() {
            // Captures the communication factory of the TE control that is current at construction
            // time; both XML handlers stay attached to it.
            SessionedCommunicationFactory xsCommFactory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            // Before-action end-transaction triggers fire when an outgoing XML request contains an
            // ETInd element.
            xmlRequestHandler = (sender, args) => {
                if (!_buttonsVm.IsSbReady) {
                    return;
                }

                if (_lockOnEndTransaction || !TriggerStore.Any(a => a.Triggers.Any(t => t.SelectedTriggerType == TriggerType.EndTransaction && !t.PostAction))) {
                    return;
                }

                Match match = _endGeneralPattern.Match(args.Request.OuterXml);
                if (args.Request != null && match.Success) {
                    string endInd = match.Groups[1].Value;
                    _lockOnEndTransaction = true;
                    try {
                        Run(TriggerType.EndTransaction, endInd: endInd, endEventArgs: args);
                    }
                    catch (Exception e) {
                        if (_trackTriggers) {
                            Logger.Write("Trigger exception - Type: [SendingXmlRequest] (before), " + $"Error: {e}");
                        }
                    }

                    _lockOnEndTransaction = false;

                }
            };
            xsCommFactory.SendingXmlRequest += xmlRequestHandler;

            // After-action end-transaction triggers fire only when the request carried ETInd and
            // the response text contains a "<PNRBFRetrieve>" tag or an empty "<ErrSeverityInd />"
            // tag, checked as plain substrings.
            xmlResponseHandler = (sender, args) => {
                if (!_buttonsVm.IsSbReady) {
                    return;
                }

                if (_lockOnEndTransaction || !TriggerStore.Any(a => a.Triggers.Any(t => t.SelectedTriggerType == TriggerType.EndTransaction && t.PostAction))) {
                    return;
                }

                Match match = _endGeneralPattern.Match(args.Request.OuterXml);
                if (args.Request != null && match.Success) {
                    if (args.Response.OuterXml.Contains("<PNRBFRetrieve>") || args.Response.OuterXml.Contains("<ErrSeverityInd />")) {
                        string endInd = match.Groups[1].Value;
                        _lockOnEndTransaction = true;
                        try {
                            Run(TriggerType.EndTransaction, true, endInd: endInd);
                        }
                        catch (Exception e) {
                            if (_trackTriggers) {
                                Logger.Write("Trigger exception - Type: [ReceivedXmlResponse] (after), " + $"Error: {e}");
                            }
                        }

                        _lockOnEndTransaction = false;
                    }
                }
            };
            xsCommFactory.ReceivedXmlResponse += xmlResponseHandler;
        }

        private void OnTerminalCommand() {
            // The pre-send handler receives the live args, so Run can blank the entry and set
            // Handled before the entry goes to the host.
            terminalHandlerPreSend = (sender, args) => {
                if (!_buttonsVm.IsSbReady) {
                    return;
                }

                if (_lockOnTerminalPreSend || string.IsNullOrEmpty(args.TerminalEntry)) {
                    return;
                }

                Match match = _turnTriggersTrackCommandPattern.Match(args.TerminalEntry);
                // The tracking toggle marks the entry handled and shows a confirmation line in the
                // TE control; the handler then continues to the trigger check.
                if (match.Success) {
                    string state = match.Groups[1].Value;
                    _trackTriggers = state.Equals("ON", StringComparison.OrdinalIgnoreCase);
                    args.Handled = true;
                    MyExtensions.ShowHostResponseLinesInTEControl(new List<string> {
                        $"SB TRIGGERS TRACKING IS {state}"
                    }, args.TEControl, true, true);
                }

                if (!TriggerStore.Any(a => a.Triggers.Any(t => t.SelectedTriggerType == TriggerType.TerminalCommand))) {
                    return;
                }

                _lockOnTerminalPreSend = true;
                try {
                    Run(TriggerType.TerminalCommand, false, args);
                }
                catch (Exception e) {
                    if (_trackTriggers) {
                        Logger.Write("Trigger exception - Type: [OnTerminalPreSend] (beofre), " + $"Command: {args?.TerminalEntry}. Error: {e}");
                    }
                }

                _lockOnTerminalPreSend = false;
            };
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += terminalHandlerPreSend;

            // Fires after-action response triggers once an entry has a non-empty response. The
            // gate accepts stores that have either command or response triggers, although only
            // response triggers are run.
            terminalHandlerResponse = (sender, args) => {
                if (!_buttonsVm.IsSbReady) {
                    return;
                }

                if (_lockOnTerminalCommand || string.IsNullOrEmpty(args.TerminalEntry) || args.TerminalResponse == null || args.TerminalResponse.Count <= 0 ||
                    !TriggerStore.Any(a => a.Triggers.Any(t => t.SelectedTriggerType == TriggerType.TerminalCommand || t.SelectedTriggerType == TriggerType.TerminalResponse))) {
                    return;
                }

                _lockOnTerminalCommand = true;
                try {
                    Run(TriggerType.TerminalResponse, true, args);
                }
                catch (Exception e) {
                    if (_trackTriggers) {
                        Logger.Write("Trigger exception - Type: [OnTerminalResponse] (after), " + $"Command: {args?.TerminalEntry}. Response: {string.Join(Environment.NewLine, args?.TerminalResponse)}. " +
                                     $"Error: {e}");
                    }
                }


                _lockOnTerminalCommand = false;
            };
            CoreHelper.Instance.TerminalCommunication.OnTerminalResponse += terminalHandlerResponse;

            // Rebuilds args from the static last terminal command with no response and runs
            // after-action command triggers. Handling changes land only on this new local args
            // object.
            coreHelperHandler = (sender, args) => {
                if (!_buttonsVm.IsSbReady) {
                    return;
                }

                var command = CoreHelper.LastTerminalCommand;
                if (_lockOnReceivedTerminalResponse || string.IsNullOrEmpty(command) ||
                    !TriggerStore.Any(a => a.Triggers.Any(t => t.SelectedTriggerType == TriggerType.TerminalCommand))) {
                    return;
                }

                _lockOnReceivedTerminalResponse = true;
                try {
                    var termArgs = new TerminalEventArgs { TerminalEntry = command, TerminalResponse = null };
                    Run(TriggerType.TerminalCommand, true, termArgs);
                }
                catch (Exception e) {
                    if (_trackTriggers) {
                        Logger.Write("Trigger exception - Type: [OnReceiveResponseInTE] (before), " + $"Command: {command}. Error: {e}");
                    }
                }

                _lockOnReceivedTerminalResponse = false;
            };
            CoreHelper.Instance.OnReceiveResponseInTE += coreHelperHandler;
        }

        private void OnTerminalResponse() {
            // Runs before-action and then after-action response triggers on one args object, so an
            // entry blanked by the first run is seen by the second. Response matching reads only
            // the response lines.
            receivedHandler = (sender, args) => {
                if (!_buttonsVm.IsSbReady) {
                    return;
                }

                if (_lockOnReceivedTerminalResponse || string.IsNullOrEmpty(args.Command) || args.Response == null || args.Response.Count <= 0 ||
                    !TriggerStore.Any(a => a.Triggers.Any(t => t.SelectedTriggerType == TriggerType.TerminalResponse))) {
                    return;
                }

                _lockOnReceivedTerminalResponse = true;
                try {
                    var termArgs = new TerminalEventArgs { TerminalEntry = args.Command, TerminalResponse = args.Response };
                    Run(TriggerType.TerminalResponse, false, termArgs);
                    Run(TriggerType.TerminalResponse, true, termArgs);
                }
                catch (Exception e) {
                    if (_trackTriggers) {
                        Logger.Write("Trigger exception - Type: [ReceivedTerminalResponse] (before), " + $"Command: {args?.Command}. Response: {string.Join(Environment.NewLine, args?.Response)}. " +
                                     $"Error: {e}");
                    }
                }


                _lockOnReceivedTerminalResponse = false;
            };
            UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.ReceivedTerminalResponse += receivedHandler;
        }

        /// <summary>
        /// Starts a new list if the property was set to null. An existing store (same office flag,
        /// name equal ignoring case) keeps its name as stored and receives only the new enabled
        /// flag and triggers.
        /// </summary>
        internal void AddOrUpdate(TriggerStore trigger) {
            if (TriggerStore == null) {
                TriggerStore = new List<TriggerStore>();
            }

            TriggerStore existingTrigger = TriggerStore.FirstOrDefault(a => a.IsOfficeButton == trigger.IsOfficeButton
                                                                            && string.Equals(a.ButtonName, trigger.ButtonName, StringComparison.OrdinalIgnoreCase));
            if (existingTrigger == null) {
                TriggerStore.Add(trigger);
            } else {
                existingTrigger.IsEnabled = trigger.IsEnabled;
                existingTrigger.Triggers = trigger.Triggers;
            }
        }

        /// <summary>
        /// Nothing is written without a configured path. Only stores with real triggers whose
        /// button still exists in the matching collection are kept, compared by exact,
        /// case-sensitive name; e.g. a personal store "Ticket" is saved only if a personal button
        /// is named exactly "Ticket".
        /// </summary>
        internal void Save() {
            string configPath = SettingsStaticStorage.AllButtonsConfig.TriggerConfigFilePath;
            if (string.IsNullOrEmpty(configPath)) {
                return;
            }

            try {
                // MarkNonEmptyTriggers also re-links each button to its store as a side effect of
                // saving.
                string triggerContent = JsonConvert.SerializeObject(MarkNonEmptyTriggers().Where(a => WindowsContext.OfficeButtonsCollection.Any(t => t.ButtonConfig.ButtonName == a.ButtonName && a.IsOfficeButton)
                                                                              || WindowsContext.PersonalButtonsCollection.Any(t => t.ButtonConfig.ButtonName == a.ButtonName && !a.IsOfficeButton)).ToArray(),
                    new JsonSerializerSettings { Formatting = Formatting.Indented });

                // Overwrites the whole file as indented UTF-8 JSON; any failure is logged with its
                // message only.
                File.WriteAllText(configPath, triggerContent, Encoding.UTF8);
            }
            catch (Exception e) {
                Logger.Write($"Saving triggers configuration failed: {e.Message}");
            }
        }

        internal void LoadTriggers() {
            var configPath = SettingsStaticStorage.AllButtonsConfig.TriggerConfigFilePath;
            // A path starting with "http" in any case is fetched over the web; any other non-empty
            // path must exist as a file, otherwise the store list is reset to empty.
            bool isWeb = configPath?.StartsWith("http", StringComparison.OrdinalIgnoreCase) == true;
            if (string.IsNullOrEmpty(configPath) || (!isWeb && !File.Exists(configPath))) {
                TriggerStore = new List<TriggerStore>();
                return;
            }

            try {
                using (var ms = new MemoryStream()) {
                    if (isWeb) {
                        var request = WebRequest.Create(configPath);
                        var response = (HttpWebResponse)request.GetResponse();
                        response.GetResponseStream()?.CopyTo(ms);
                    } else {
                        using (var fs = new FileStream(configPath, FileMode.Open, FileAccess.Read)) {
                            fs.CopyTo(ms);
                        }
                    }

                    // Copying leaves the buffer at its end, so the position is rewound before
                    // deserialising.
                    ms.Position = 0;
                    TriggerStore = SmartButtonsCommon.CommonHelper.Deserialize<TriggerStore[]>(ms).ToList();
                }

                MarkNonEmptyTriggers();
            }
            catch (Exception e) {
                TriggerStore = new List<TriggerStore>();
                Logger.Write($"Reading triggers configuration failed: {e.Message}");
            }
        }

        /// <summary>
        /// A store counts as non-empty when its trigger list is not null and holds at least one
        /// trigger whose type is not Select. With none, buttons keep whatever store they had linked
        /// before. Otherwise every button in both collections is re-linked by exact name, or set to
        /// null when no store matches.
        /// </summary>
        internal TriggerStore[] MarkNonEmptyTriggers() {
            TriggerStore[] notEmptyTriggerStores = TriggerStore.Where(a => a.Triggers != null && a.Triggers.Any(t => t.SelectedTriggerType != TriggerType.Select)).ToArray();
            if (!notEmptyTriggerStores.Any()) {
                return notEmptyTriggerStores;
            }

            foreach (MagicButton magicButton in WindowsContext.OfficeButtonsCollection) {
                magicButton.ButtonTriggerStore = notEmptyTriggerStores.FirstOrDefault(a => a.IsOfficeButton && a.ButtonName == magicButton.ButtonConfig.ButtonName);
            }

            foreach (MagicButton magicButton in WindowsContext.PersonalButtonsCollection) {
                magicButton.ButtonTriggerStore = notEmptyTriggerStores.FirstOrDefault(a => !a.IsOfficeButton && a.ButtonName == magicButton.ButtonConfig.ButtonName);
            }

            return notEmptyTriggerStores;
        }
    }
}
