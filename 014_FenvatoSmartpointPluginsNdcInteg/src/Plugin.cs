/*
 * Connects an NDC booking workflow to the Smartpoint host. The constructor adds NdcModule to the
 * container builder, and Execute subscribes to sign-on, ready, emulation and terminal-connection
 * events. OnSmartpointReady then wires the per-window search controls, grid and booking-file
 * hooks, terminal pre-send filtering and alert rewriting, and unsubscribes itself after the wiring
 * completes. Other plugins call the PluginInvokedMethod commands with parameter dictionaries and
 * get dictionaries back. Two nullable flag fields and LastRecordLocator are shared state:
 * booking-file handlers fill them lazily and emulation clears the flags, which controls which
 * toolbar button is shown and when the browser connection is re-routed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autofac;
using Fenvato.Logging;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Plugins.FocalpointShopping;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Modules;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
using Fenvato.TravelData.Helpers;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin
{
    /// <summary>
    /// Other plugins reach the methods tagged with PluginInvokedMethod by command name, passing a
    /// parameter dictionary; each returns a dictionary or null.
    /// </summary>
    [SmartPointPlugin(
        Developer = "Smartpoint Desktop Team",
        Company = "Fenvato",
        Description = "NDC Plugin for evolve NDC Flight Window",
        Id = "35221a98-7da5-49dc-9704-80694cc97926",
        Version = "3.0.0.0")]
    public class Plugin : HostPlugin
    {

        /// <summary>
        /// Key under which IsFeatureEnabled returns its boolean answer.
        /// </summary>
        private static readonly string ResultKey = "result";

        /// <summary>
        /// UpdateBrowserConnection compares this value with the displayed booking file so the same
        /// PNR does not re-route the browser twice; OnBeforeBookingFileRefreshed also writes it.
        /// </summary>
        public string LastRecordLocator { get; set; } = string.Empty;

        /// <summary>
        /// Must stay declared before EmptyNdcCarriers: static initializers run in textual order,
        /// and the dictionary below captures this list.
        /// </summary>
        private static readonly List<string> EmptyCarriers = new List<string>();
        /// <summary>
        /// One shared dictionary is returned for every GetNdcCarriers call that finds no NDC
        /// carrier, so all such callers receive the same instance.
        /// </summary>
        private static readonly Dictionary<string, object> EmptyNdcCarriers = CreateNdcCarrier(EmptyCarriers);

        private bool initialLoadComplete = false;
        /// <summary>
        /// Tri-state cache: null means the feature flag has not been read yet;
        /// HandleGbfIconVisibility fills it, and emulation resets it so the emulated user's flags
        /// are read again.
        /// </summary>
        private bool? shouldShowNewNdcToolBarIcon = null;
        private bool? shouldShowGdsToolbarIcon = null;

        public Plugin()
        {
            // The module is registered on the builder at construction, before any handler below
            // resolves its types from SmartpointContainer.Instance.
            SmartpointContainer.Builder.RegisterModule(new NdcModule());
        }

        public override void Execute()
        {
            // Runs first in Execute, before any event subscription.
            PluginVersionOverride.UpdateWithAssemblyVersion(this);

            CoreHelper.Instance.OnUserSignedOn += OnUserSignedOn;
            CoreHelper.Instance.OnSmartpointReady += OnSmartpointReady;
            // Besides this lambda, OnSmartpointReady later subscribes OnUserEmulated, so after the
            // ready event an emulation also re-routes the browser to the PNR view.
            CoreHelper.Instance.OnUserEmulated += (sender, args) =>
            {
                SmartpointContainer.Instance.Resolve<IFeatureCacheProvider>().Initialize();
                this.shouldShowNewNdcToolBarIcon = null;
                this.shouldShowGdsToolbarIcon = null;
            };

            UIHelper.Instance.OnTerminalConnectionChanged += OnTerminalConnectionChanged;

        }

        [PluginInvokedMethod(Command = "GetNdcCarriers")]
        public Dictionary<string, object> GetNdcCarriers(IPlugin pluginSender, Dictionary<string, object> _params)
        {
            // If _params is null the shared empty list is used. If the value is not a
            // List<string>, the as-cast yields null and the empty list is used too. A missing key
            // makes the dictionary indexer throw.
            List<string> carrierList = _params?["CarrierCodeList"] as List<string> ?? EmptyCarriers;

            // When any given carrier is NDC, the full NdcCarrierList is returned, not only the
            // matching codes. For example, ["AA","XX"] with one NDC code returns the whole list.
            return NdcCarrierHelper.AnyNdcCarrier(carrierList) ? CreateNdcCarrier(NdcCarrierHelper.NdcCarrierList) : EmptyNdcCarriers;
        }

        [PluginInvokedMethod(Command = "OpenSPCSearch")]
        public Dictionary<string, object> OpenSPCSearch(IPlugin pluginSender, Dictionary<string, object> _params)
        {
            // Opens the shop route with the search path; null tells the caller there is no result
            // dictionary.
            SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>().ShowWindow(Properties.Settings.Default.RouteOptionShop, true, "/flights?Search=true", "");
            return null;
        }

        [PluginInvokedMethod(Command = "LaunchSPC")]
        public Dictionary<string, object> LaunchSPC(IPlugin pluginSender, Dictionary<string, object> _params)
        {
            // Login is ensured with empty arguments before the launch, and the facade's dictionary
            // is passed back unchanged.
            NdcHelper.EnsureUserLoggedIn(string.Empty, string.Empty);
            return SmartpointCloudFacadeInstance.TryLaunch(_params);
        }

        [PluginInvokedMethod(Command = "IsFeatureEnabled")]
        public Dictionary<string, object> IsFeatureEnabled(IPlugin pluginSender, Dictionary<string, object> _params)
        {
            // The facade's bool is wrapped under ResultKey so the caller gets the dictionary shape
            // every command uses.
            var isFeatureEnabled = SmartpointCloudFacadeInstance.IsFeatureEnabled(_params);
            return new Dictionary<string, object>()
            {
                { ResultKey, isFeatureEnabled }
            };
        }

        [PluginInvokedMethod(Command = "AddBanner")]
        public Dictionary<string, object> AddBanner(IPlugin pluginSender, Dictionary<string, object> _params)
        {
            // The facade builds the whole reply from the caller's parameters.
            return SmartpointCloudFacadeInstance.TryAddBanner(_params);
        }

        #region EventHandlers

        /// <summary>
        /// One-time wiring once the host is ready. The terminal window list is fetched once and
        /// shared by the search, environment-selector and key-press helpers. If any step throws,
        /// the error is logged and the later steps, including the self-unsubscribe, are skipped, so
        /// a later ready event would run the wiring again.
        /// </summary>
        internal void OnSmartpointReady(object sender, CoreHelperEventArgs e)
        {
            try
            {
                SmartpointContainer.Instance
                    .Resolve<IPnrHelperWrapper>()
                    .SubscribeOnBookingFileDisplayed(OnBookingFileDisplayed);
                IEnumerable<ISmartTerminalWindow> smartTerminalWindows = SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().GetSmartTerminalWindows();
                SmartpointContainer.Instance.Resolve<NdcHelper>().AddNdcSearchInAllWindows(smartTerminalWindows);
                SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().SuscribeOnCreateSmartpointWindow(OnCreateSmartpointWindow);
                SmartpointContainer.Instance.Resolve<IEnvHelperWrapper>().AddEnvSelectorInAllWindows(smartTerminalWindows);
                SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().SubscribeOnGridViewOpen(OnGridViewVisibilityChange);
                SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().SubscribeOnGridViewClosed(OnGridViewVisibilityChange);
                SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>().SubscribeOnKeyPress(smartTerminalWindows);
                // Keyed resolve; the null-conditional calls below skip browser setup when no
                // helper is returned.
                IBrowserHelperWrapper browserHelper = SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper");
                browserHelper?.AddInsights(ExecutingAssemblyInsights());
                browserHelper?.SubscribeOnBeforeBookingFileRefreshed(OnBeforeBookingFileRefreshed);
                browserHelper?.EnableHideBrowserWindowFeature();

                // Removing this handler here keeps the subscriptions below from being added twice
                // if the ready event is raised again.
                CoreHelper.Instance.OnSmartpointReady -= this.OnSmartpointReady;
                CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += this.TerminalCommunication_OnTerminalPreSend;

                CoreHelper.Instance.OnUserEmulated += this.OnUserEmulated;
                Fenvato.Smartpoint.Plugins.FocalpointShopping.Plugin.FocalpointShoppingReceivedResponse += Plugin_FocalpointShoppingReceivedResponse;

                // The alerts helper may not exist, so alert rewriting is wired only when it does.
                if (AgentAlertsHelper.Instance != null)
                {
                    AgentAlertsHelper.Instance.MessagesCollection.CollectionChanged += this.MessagesCollection_CollectionChanged;
                }
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, "An error occurred while loading NDC Plugin: " + ex.Message);
            }
        }

        /// <summary>
        /// Storing the PNR before the refresh makes the refreshed booking file look unchanged. For
        /// example, pnrOnNdc "ABC123" followed by a displayed file with "ABC123" skips
        /// UpdateConnection.
        /// </summary>
        private void OnBeforeBookingFileRefreshed(string pnrOnNdc)
        {
            LastRecordLocator = pnrOnNdc;
        }

        /// <summary>
        /// On sign-on, any open browser window is closed, and the force-close flag is set before
        /// Close is called.
        /// </summary>
        private void OnUserSignedOn(object sender, CoreHelperEventArgs e)
        {
            IBrowserHelperWrapper browserHelper = SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper");
            IUIHelperWrapper uIHelperWrapper = browserHelper.GetUIHelperWrapper();

            ISmartpointWindow browserWindow = uIHelperWrapper.GetSmartBrowserWindow();

            if (browserHelper is not null && browserWindow is not null)
            {
                browserHelper.SetForceCloseBrowserWindow();
                browserWindow.Close();
            }

        }

        /// <summary>
        /// A sender that is not an ISmartTerminalWindow reaches AddNdcSearchInWindow as null
        /// through the as-cast.
        /// </summary>
        internal void OnCreateSmartpointWindow(object sender, EventArgs e)
        {
            SmartpointContainer.Instance.Resolve<NdcHelper>().AddNdcSearchInWindow(sender as ISmartTerminalWindow);

        }

        /// <summary>
        /// The same handler serves both the open and closed grid events subscribed in
        /// OnSmartpointReady.
        /// </summary>
        internal void OnGridViewVisibilityChange(object sender, UIHelperArgs e)
        {
            SmartpointContainer.Instance.Resolve<NdcHelper>().AddNdcSearchInGridWindow(sender as SmartpointUserControl);
        }

        /// <summary>
        /// Toolbar buttons are updated before the browser connection; a null args passes a null
        /// booking file to both.
        /// </summary>
        internal void OnBookingFileDisplayed(object sender, BookingFileDisplayedEventArgs args)
        {
            this.HandleGbfIconVisibility(args?.BookingFile);
            this.UpdateBrowserConnection(args?.BookingFile);
        }

        /// <summary>
        /// Both flags are read at most once per cache lifetime and logged. Cases: GDS flag on and
        /// GDS booking shows the Gbf button; an NDC booking shows the Gbf button when the new-icon
        /// flag is on, otherwise the NDC button; a GDS booking with the GDS flag off falls through
        /// to the NDC test; anything else leaves no button.
        /// </summary>
        private void HandleGbfIconVisibility(Fenvato.TravelData.BookingFile bookingFile)
        {
            /*Feature Flag for GDS toolbar icon and Default toolbar icon*/
            if (!this.shouldShowNewNdcToolBarIcon.HasValue)
            {
                this.shouldShowNewNdcToolBarIcon = SmartpointCloudFacadeInstance.IsFeatureEnabled(new Dictionary<string, object>() { { "source", UnlocalizableResources.FF_SHOW_NEW_NDC_ICON } });
                Tracing.LogInformation($"Feature flags {UnlocalizableResources.FF_SHOW_NEW_NDC_ICON} value is {this.shouldShowNewNdcToolBarIcon}.");
            }

            if (!this.shouldShowGdsToolbarIcon.HasValue)
            {
                this.shouldShowGdsToolbarIcon = SmartpointCloudFacadeInstance.IsFeatureEnabled(new Dictionary<string, object>() { { "source", UnlocalizableResources.FF_SHOW_GDS_ICON } });
                Tracing.LogInformation($"Feature flags {UnlocalizableResources.FF_SHOW_GDS_ICON} value is {this.shouldShowGdsToolbarIcon}.");
            }

            // Clearing first keeps a re-displayed booking file from stacking a second Gbf or NDC
            // button, and removes a stale button when the new file qualifies for none.
            this.ClearGbfToolbarButton();

            if (this.shouldShowGdsToolbarIcon == true && bookingFile.IsGdsBooking())
            {
                GbfButtonController gbfButtonController = SmartpointContainer.Instance.Resolve<GbfButtonController>();

                gbfButtonController.ShowToolbarButton(bookingFile);
            }
            else if (bookingFile.IsNdcBooking())
            {
                if (this.shouldShowNewNdcToolBarIcon == true)
                {
                    GbfButtonController gbfButtonController = SmartpointContainer.Instance.Resolve<GbfButtonController>();

                    gbfButtonController.ShowToolbarButton(bookingFile);
                }
                else
                {
                    /*Check feature flag disabled or ERROR for NDC Booking*/
                    ButtonController buttonController = SmartpointContainer.Instance.Resolve<ButtonController>();

                    buttonController.ChangeNdcToolbarButton(bookingFile);
                }
            }
        }

        /// <summary>
        /// Removes at most the first Gbf button and the first NDC button from the live contextual
        /// toolbar list.
        /// </summary>
        private void ClearGbfToolbarButton()
        {
            IPnrHelperWrapper pnrHelper = SmartpointContainer.Instance.Resolve<IPnrHelperWrapper>();
            var buttonList = pnrHelper.GetCurrentPnrContextualToolbar();

            SmartPnrContextualToolbarButton gbfToolbarButton = buttonList.FirstOrDefault(a => a is GbfToolbarButton);
            if (gbfToolbarButton != null) buttonList.Remove(gbfToolbarButton);

            SmartPnrContextualToolbarButton ndcToolbarButton = buttonList.FirstOrDefault(a => a is NdcToolbarButton);
            if (ndcToolbarButton != null) buttonList.Remove(ndcToolbarButton);
        }

        internal void MessagesCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only added alerts are rewritten; removals and resets are ignored.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (AgentAlertMessage notif in e.NewItems.OfType<AgentAlertMessage>())
                {
                    // Alerts carrying the #NDCAPP marker get their click actions replaced with
                    // opening the NDC shop.
                    if (notif.ExtUrl != null && notif.ExtUrl.Contains("#NDCAPP"))
                    {
                        string itinerary = notif.ExtUrl.Replace("https://#NDCAPP-", string.Empty);
                        notif.Action = () =>
                        {
                            Dictionary<string, object> param = new()
                            {
                                { "IsAdRequest", true },
                                { "Request", itinerary },
                            };
                            // Opens the shop route on /flights with the extracted itinerary.
                            SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>().ShowWindow(Settings.Default.RouteOptionShop, true, "/flights", itinerary);
                        };
                        // The RCB action shares the same delegate, so both entry points open the
                        // same window.
                        notif.RcbAction = notif.Action;

                    }
                }
            }
        }

        /// <summary>
        /// Acts only while the browser window is visible and the record locator differs from the
        /// last one seen, and LastRecordLocator is updated even when neither branch fires. A
        /// non-empty locator routes to the PNR view. An empty one routes to shop only on Sabre.
        /// Example: last "ABC123", new file with no locator on Sabre stores null and opens shop.
        /// </summary>
        private void UpdateBrowserConnection(Fenvato.TravelData.BookingFile bookingFile)
        {
            ISmartpointWindow browserWindow = SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().GetSmartBrowserWindow();
            // With no current terminal control this is null, so the Sabre branch cannot match.
            string gds = UIHelper.Instance?.CurrentTEControl?.Gds.ToCode();

            if (browserWindow != null && browserWindow.Visibility == Visibility.Visible && this.LastRecordLocator != bookingFile?.RecordLocator)
            {
                this.LastRecordLocator = bookingFile?.RecordLocator;

                if (!string.IsNullOrEmpty(this.LastRecordLocator))
                {
                    SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper").UpdateConnection(Settings.Default.RouteOptionPnr);
                }
                else if (gds == Fenvato.TravelData.Gds.Sabre.ToCode() && string.IsNullOrEmpty(bookingFile?.RecordLocator))
                {
                    SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper").UpdateConnection(Settings.Default.RouteOptionShop);
                }
            }
        }

        /// <summary>
        /// Returns set of app insights paramaters based on plugin version
        /// </summary>
        private Dictionary<string, string> ExecutingAssemblyInsights()
        {

            // Produces one entry whose key is the assembly's simple name followed by "-VERSION"
            // and whose value is its four-part version string.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string assemblyName = assembly.GetName().Name;
            string assemblyVersion = assembly.GetName().Version.ToString();
            return new Dictionary<string, string>()
            {
                { assemblyName + "-VERSION", assemblyVersion }
            };
        }
        /// <summary>
        /// The checks run in order on the entry being sent. Blocking a fare quote or ticket entry
        /// sets Handled and empties TerminalEntry, so the later checks see an empty entry rather
        /// than the original command.
        /// </summary>
        internal void TerminalCommunication_OnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            NdcSegmentHelper ndcSegmentHelper = SmartpointContainer.Instance.Resolve<NdcSegmentHelper>();

            Fenvato.TravelData.BookingFile currentBookingFile = ndcSegmentHelper.GetCurrentBookingFileInfo();

            // A fare-quote entry, except the follow-up form, is blocked for NDC bookings with
            // mixed segments unless the quote is one the booking allows without mixed segments.
            if (e.TerminalEntry.StartsWith(UnlocalizableResources.FareQuote) && !e.TerminalEntry.Equals(UnlocalizableResources.FareQuoteFollow) &&
                currentBookingFile != null && currentBookingFile.IsNdcBookingWithMixedSegments() && !(currentBookingFile.IsNdcFareQuoteWithoutMixedSegments(e.TEControl.Gds, e.TerminalEntry)))
            {
                e.Handled = true;
                e.TerminalEntry = string.Empty;

                ndcSegmentHelper.ShowMessageOnPricing();
            }

            // A ticketing entry is blocked when the booking is an NDC ticketing case with mixed
            // segments.
            if (e.TerminalEntry.StartsWith(UnlocalizableResources.Ticket)
                && currentBookingFile != null && currentBookingFile.IsNdcTicketingWithMixedSegments(e.TerminalEntry))
            {
                e.Handled = true;
                e.TerminalEntry = string.Empty;

                ndcSegmentHelper.ShowMessageOnTicketing();
            }

            // Any entry that is not a fare shop hides the NDC button;
            // Plugin_FocalpointShoppingReceivedResponse shows it again after a qualifying shop
            // response.
            if (!e.TerminalEntry.StartsWith(UnlocalizableResources.FareShop))
            {
                SmartpointContainer.Instance.Resolve<NdcHelper>().HideNdcButton();
            }

            /* Reset record locator information when user enters I command */
            if (e.TerminalEntry.StartsWith("I"))
            {
                SmartpointContainer.Instance.Resolve<IPnrHelperWrapper>().ResetLastPnrLocator();
            }

            // Each command is read from the browser helper's CommonSettings by key; a missing key
            // throws from the dictionary indexer.
            Dictionary<string, object> settings = SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper").CommonSettings;
            if (e.TerminalEntry.CompareTo(settings["EnvEnableCommand"]) == 0 ||
                e.TerminalEntry.CompareTo(settings["EnvEnableInternalCommand"]) == 0 ||
                e.TerminalEntry.CompareTo(settings["EnvDisableCommand"]) == 0 ||
                e.TerminalEntry.CompareTo(settings["UatEnable"]) == 0 ||
                e.TerminalEntry.CompareTo(settings["UatDisable"]) == 0)
            {
                // The entry is consumed whether or not the user agrees; the environment switch and
                // restart happen only on Yes.
                e.Handled = true;
                if (SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().ShowResultMessageWithIcon(Properties.Resources.NdcSmartpointRestartPrompt, MessageBoxButton.YesNo, MessageBoxImage.Question).Equals(MessageBoxResult.Yes))
                {
                    SmartpointContainer.Instance.Resolve<IEnvHelperWrapper>().ShowOrHideEnvironmentSelector(e.TerminalEntry);
                    CoreHelper.Instance.RestartSmartpoint();
                }
            }

            // The launch command matches regardless of case, opens the shop window at the root
            // route and clears the terminal message.
            if (e.TerminalEntry.Equals(UnlocalizableResources.LaunchPluginCommand, StringComparison.InvariantCultureIgnoreCase))
            {
                SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>().ShowWindow(Settings.Default.RouteOptionShop, true, "", "");
                SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().ShowMessageInTerminal(string.Empty);
                e.Handled = true;
            }
        }

        internal void Plugin_FocalpointShoppingReceivedResponse(object sender, FocalpointShoppingEventArgs e)
        {
            // Reacts only to a non-null shopping response while no PNR is loaded.
            if (e.Response != null && string.IsNullOrEmpty(SmartpointContainer.Instance.Resolve<IPnrHelperWrapper>().GetCurrentBookingFile().RecordLocator))
            {
                if (SmartpointContainer.Instance.Resolve<NdcSegmentHelper>().ValidateNdcCarriers(e.Response))
                {
                    // Invoke runs the button change synchronously on the UI thread, since the
                    // response event may arrive on another thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SmartpointContainer.Instance.Resolve<NdcHelper>().ShowNdcButton();
                        // Telemetry is recorded only when the button is shown, tagged with the
                        // configured browser id.
                        ApplicationsInsightsTraceListenerWrapper.TraceEvent(
                        NonLocalizableTelemetryResources.NdcButtonOnFareQuote,
                        TraceCustomEvent.EventType.Click,
                        NonLocalizableTelemetryResources.NdcTelemetryCategory,
                        Properties.Settings.Default.BrowserId);

                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SmartpointContainer.Instance.Resolve<NdcHelper>().HideNdcButton();
                    });
                }
            }
        }

        internal void OnUserEmulated(object sender, CoreHelperEventArgs e)
        {
            // Emulation re-routes the browser to the PNR view, alongside the flag reset done by
            // the lambda in Execute.
            SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper").UpdateConnection(Settings.Default.RouteOptionPnr);
        }

        internal void OnTerminalConnectionChanged(object sender, TerminalConnectionChangedArgs e)
        {
            // Grid controls and terminal windows need different insertion methods, so the sender's
            // runtime type picks one.
            if (sender is SmartpointUserControl)
            {
                SmartpointContainer.Instance.Resolve<NdcHelper>().AddNdcSearchInGridWindow(sender as SmartpointUserControl);
            }
            else
            {
                SmartpointContainer.Instance.Resolve<NdcHelper>().AddNdcSearchInWindow(sender as ISmartTerminalWindow);
            }
        }

        #endregion EventHandlers

        /// <summary>
        /// Static so the EmptyNdcCarriers field initializer can call it; the list is stored under
        /// "NdcCarrierList" without copying.
        /// </summary>
        private static Dictionary<string, object> CreateNdcCarrier(List<string> ndcCarriers) => new Dictionary<string, object>
        {
            { "NdcCarrierList", ndcCarriers }
        };

        /// <summary>
        /// Resolved anew from the container on every access; no instance is cached in this class.
        /// </summary>
        private ISmartpointCloudFacade SmartpointCloudFacadeInstance => SmartpointContainer.Instance.Resolve<ISmartpointCloudFacade>();
    }

}
