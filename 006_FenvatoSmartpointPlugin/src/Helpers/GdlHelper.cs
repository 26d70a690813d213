/*
 * Coordinates this process with a peer process that signals through named global mutexes and
 * exchanges messages over a TCP socket message bus. The constructor creates a world-accessible
 * beacon mutex. It reads the command line and the peer's mutexes to decide whether the main window
 * stays hidden, then hooks core and window events. When the core raises OnSmartpointReady, the bus
 * is created and its subscriptions take over: they answer readiness queries, validate terminal
 * entries on the UI dispatcher, raise StartTmcGui and relay booking and view-toggle results back.
 * The stopwatch restarted at readiness gates booking-file refreshes, and firstLaunch is shared
 * between the entry handler and the launch step.
 */
#region Using Directives
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.MessageExchange;
using Fenvato.MessageExchange.MessageTypes;
using Fenvato.SmartpointClient.Factories.Interfaces;
using Fenvato.Core.Services;
using Fenvato.Core.Plugin.Domain;
using Fenvato.Core.Helpers;
using Fenvato.Tracking.Telemetry;
using Fenvato.Core.Tracking;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Core.Domain;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using System.Security.Principal;
using System.Security.AccessControl;
using Fenvato.Controls.Bootstrapping;

#endregion

namespace Fenvato.Smartpoint.Plugin.Helpers
{
    public enum StartedFrom
    {
        Smartpoint,
        Galileo
    }

    // ReSharper disable once ClassNeverInstantiated.Global
    public class GdlHelper : IDisposable
    {
        /// <summary>
        /// Milliseconds after the stopwatch start during which a terminal entry skips the
        /// booking-file refresh: 4000 ms elapsed means no refresh, while 6000 ms means refresh.
        /// </summary>
        private const long SkipRefreshBookingFileTimeout = 5000;
        private const string StartFromGalileoArg = "GDSTART";
        private const string GdHiddenBeaconMutexName = "GdBeaconMutexHidden";
        private const string GdDefaultBeaconMutexName = "GdBeaconMutexDefault";
        private const string PrestartHRiMutexName = "GdPrestartHRiMutex";
        private const string BookingFileRefreshedKey = "BookingFileRefreshedKey";
        /// <summary>
        /// The only mutex this class creates. The peer's mutex names are only probed, with a
        /// Global\ prefix, in MutexExists.
        /// </summary>
        private const string BeaconMutexName = "SmartpointHRiBeaconMutex";

        private readonly Window smartPointWindow;
        private readonly PluginStateManager stateManager;
        private readonly Func<Bootstrapper> bootstrapperAccess;
        private readonly ILoggingService loggingService;
        private readonly IDesktopFactory desktopFactory;
        /// <summary>
        /// Set once in the constructor. It is true only when the GDSTART argument is present and
        /// the hidden beacon mutex exists.
        /// </summary>
        private readonly bool startedFromGdl;
        private MessageBus messageBus;
        private Mutex beaconMutex;
        private StartedFrom queryFrom;
        private bool hideSmartpoint;
        /// <summary>
        /// Written in OnSmartPointReady and read by the readiness-request subscription, which
        /// answers on the bus without marshalling to the dispatcher.
        /// </summary>
        private volatile bool smartpointReady;
        /// <summary>
        /// Started in the constructor and replaced by a fresh running stopwatch at readiness, so
        /// NeedToRefreshBookingFile then measures time since readiness.
        /// </summary>
        private Stopwatch smartpointStartTimestamp;
        /// <summary>
        /// Stays true until the first launch that passes validation. While true, the reply to the
        /// peer is delayed by one second.
        /// </summary>
        private bool firstLaunch;
        /// <summary>
        /// Window id from the most recent terminal entry. It is echoed in GdBookingMessage so the
        /// booking result goes back to that window. It starts at 1 until an entry arrives.
        /// </summary>
        private int latestWindowId = 1;

        public event Action<string, StartedFrom> StartTmcGui;

        /// <summary>
        /// CheckIfStartedFromGd sets hideSmartpoint as a side effect before any handler that reads
        /// it is attached. Application.Current.MainWindow must already exist because its events are
        /// hooked here.
        /// </summary>
        public GdlHelper(ILoggingService loggingService, IDesktopFactory desktopFactory, PluginStateManager stateManager, Func<Bootstrapper> bootstrapperAccess)
        {
            CreateBeaconMutex();
            smartpointStartTimestamp = Stopwatch.StartNew();
            smartPointWindow = Application.Current.MainWindow;
            this.bootstrapperAccess = bootstrapperAccess;
            this.loggingService = loggingService;
            this.desktopFactory = desktopFactory;
            this.stateManager = stateManager;
            startedFromGdl = CheckIfStartedFromGd();
            firstLaunch = true;
            CoreHelper.Instance.OnSmartpointReady += OnSmartPointReady;
            // Only in hidden mode are the splash screen hidden and the sign-on and window handlers
            // attached; otherwise those handlers never run.
            if (startedFromGdl)
            {
            	UIHelper.Instance.HideSplashScreen();
                CoreHelper.Instance.OnSignOnWindowOpening += OnSmartpointSignOnWindowOpening;
                smartPointWindow.Activated += OnSmartPointWindowActivated;
                smartPointWindow.SourceInitialized += OnSmartPointWindowSourceInitialized;
            }
        }

        public bool StartedFromGdl => startedFromGdl;

        /// <summary>
        /// True while the peer holds the prestart mutex in the global namespace.
        /// </summary>
        public bool GdlRunPreStartHRi => MutexExists(PrestartHRiMutexName);

        private bool NeedToRefreshBookingFile => smartpointStartTimestamp.ElapsedMilliseconds > SkipRefreshBookingFileTimeout;

        public void SetQuerySource(StartedFrom source)
        {
            queryFrom = source;
        }

        public void OnTmcGuiCLosed()
        {
            // messageBus is null before readiness or if bus creation failed, so these
            // notifications are then no-ops.
            messageBus?.Notify(new TmcGuiHasBeenClosedMessage());
        }

        public void ActivateGalileoDesktop()
        {
            messageBus?.Notify(new GdSetFocusMessage { BringToFront = true });
        }

        /// <summary>
        /// Both the argument and a peer mutex are needed. With GDSTART and the hidden mutex,
        /// hideSmartpoint becomes true and the method returns true. With only the default mutex,
        /// hideSmartpoint becomes false and it returns false. Without the argument it returns false
        /// and leaves hideSmartpoint unchanged.
        /// </summary>
        private bool CheckIfStartedFromGd()
        {
            if (Environment.GetCommandLineArgs().Contains(StartFromGalileoArg))
            {
                if (MutexExists(GdHiddenBeaconMutexName))
                {
                    hideSmartpoint = true;
                    return true;
                }

                if (MutexExists(GdDefaultBeaconMutexName))
                {
                    hideSmartpoint = false;
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Wires all subscriptions before returning the bus. A FileNotFoundException from the
        /// factory yields null, which every later use of messageBus tolerates.
        /// </summary>
        private MessageBus InitMessageBus()
        {
            try
            {
                var messageBus = TcpSocketMessageBusFactory.GetInstance(MessageBusHost.Server, MessageBusHost.Client,
                    loggingService);

                SubscribeToInterprocMessageBus(messageBus);

                return messageBus;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        private void SubscribeToInterprocMessageBus(MessageBus bus)
        {
            // The readiness reply reports the current flag directly, so a request that arrives
            // before OnSmartPointReady finishes may get false.
            bus?.Subscribe<GdSmartpointIsReadyRequest>(msg => bus.Notify(new GdSmartpointIsReadyResponse { IsReady = smartpointReady }));
            bus?.Subscribe<GdTerminalEntryMessage>(msg => OnGdTerminalEntryMessage(msg, bus));
            bus?.Subscribe<TmcGuiBookingMessage>(OnTmcGuiBookingMessage);
            bus?.Subscribe<TmcGuiToggleViewMessage>(OnTmcGuiToggleViewMessage);
            // Plugin toggling is moved onto the UI thread through AppDispatcherRun.
            bus?.Subscribe<GdHriPluginStateChanged>(msg => AppDispatcherRun(() => stateManager.ToggleHotelRetailPlugin(msg.EnabledState, PluginSwitchMethod.GalileoDesktop)));
        }

        /// <summary>
        /// Blocks the calling thread until the dispatcher work (refresh, storage marker,
        /// validation) is done. The event is set in finally, so a throw there still releases the
        /// wait and leaves validationResult null, which makes the method return without replying.
        /// </summary>
        private void OnGdTerminalEntryMessage(GdTerminalEntryMessage msg, MessageBus bus)
        {
            AutoResetEvent launchEvent = new AutoResetEvent(false);
            string entry = msg.TerminalEntry.ToUpperInvariant();
            TmcGuiValidateTerminalEntry validationResult = null;
            latestWindowId = msg.WindowId;
            launchEvent.Reset();

            AppDispatcherRun(() =>
            {
                try
                {
                    // Refreshes only when more than 5000 ms have passed and no desktop transaction
                    // is running. Refresh failures are logged and do not stop validation.
                    if (NeedToRefreshBookingFile && !desktopFactory.IsTransactionInProgress) //avoid race condition in Core
                    {
                        try
                        {
                            var hostUserSettings = UIHelper.Instance.CurrentTEControl?.Connection?.HostUserSettings;
                            Tracker.TrackDependency(TrackingDependencyTypes.Other.ToString(), "Smartpoint SDK: Refresh Current Booking File", () => PnrHelper.Instance.RefreshCurrentBookingFile());
                            if(hostUserSettings != null)
                            {
                                Tracker.TrackDependency(TrackingDependencyTypes.Other.ToString(), "Smartpoint SDK: Refresh Current PCC", () => hostUserSettings.RefreshCurrentPcc());
                            }
                        }
                        catch (Exception e)
                        {
                            loggingService.LogError(e);
                        }
                    }

                    // The marker is stored on every entry, whether or not the refresh ran.
                    Tracker.TrackDependency(TrackingDependencyTypes.Other.ToString(), "Smartpoint SDK: Store Value In General Storage For Booking File Refreshed Key", () => CoreHelper.Instance.StoreValueInGeneralStorage(BookingFileRefreshedKey, BookingFileRefreshedKey));
                    // The entry is passed by ref so that the postal-code rewrite carries into the
                    // later LaunchTmcGui call.
                    validationResult = ValidateGdCommand(ref entry, out bool _);
                }
                finally
                {
                    launchEvent.Set();
                }
            });

            launchEvent.WaitOne();
            launchEvent.Dispose();

            if (validationResult is null)
                return;

            // firstLaunch is read here off the dispatcher. It is cleared only inside the
            // dispatched launch below, so entries that fail validation keep the one-second delay.
            if (firstLaunch)
            {
                Thread.Sleep(1000);
                bus?.Notify(validationResult);
            }
            else
            {
                bus?.Notify(validationResult);
            }

            // The launch happens only when the command is supported, can be handled and carries no
            // error message. The flag is captured and cleared in the same dispatched step, so
            // later entries see false.
            if (validationResult.CanHandle && validationResult.SupportedCommand && string.IsNullOrEmpty(validationResult.ErrorMessage))
            {
                AppDispatcherRun(() =>
                {
                    bool isFirstLaunch = firstLaunch;
                    firstLaunch = false;
                    LaunchTmcGui(entry, isFirstLaunch);
                });
            }
        }

        /// <summary>
        /// Raises StartTmcGui with StartedFrom.Galileo and turns DesktopUserNotSignedOnException
        /// into UserSignedOut. The started message is sent in both cases, carrying the
        /// bootstrapper's window handle, and the main window is then hidden in hidden mode.
        /// </summary>
        private void LaunchTmcGui(string terminalEntry, bool isFirstLaunch)
        {
            bool isUserSignedOut = false;
            try
            {
                StartTmcGui?.Invoke(terminalEntry, StartedFrom.Galileo);
            }
            catch (DesktopUserNotSignedOnException)
            {
                isUserSignedOut = true;
            }

            messageBus?.Notify(new TmcGuiHasBeenStartedMessage { MainWindowHandle = bootstrapperAccess().TmcGuiWindowMainWindowHandle, UserSignedOut = isUserSignedOut });
            if (startedFromGdl && hideSmartpoint)
            {
                smartPointWindow.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// An unsupported entry returns only SupportedCommand false, leaving CanHandle false,
        /// ErrorMessage null and isSegmentCommand false. A supported entry takes CanHandle and its
        /// error message from validator.CanHandle called with false.
        /// </summary>
        private TmcGuiValidateTerminalEntry ValidateGdCommand(ref string terminalEntry, out bool isSegmentCommand)
        {
            terminalEntry = TerminalEntryHelper.UpdatePostalCode(terminalEntry);
            var validator = new TerminalEntryValidator(terminalEntry);

            isSegmentCommand = false;
            if (!validator.IsSupportedCommand)
            {
                return new TmcGuiValidateTerminalEntry { SupportedCommand = false };
            }

            string errorMessage = null;
            bool canHandle = validator.IsSupportedCommand && validator.CanHandle(out errorMessage, false);
            isSegmentCommand = validator.IsSegmentCommand;

            return new TmcGuiValidateTerminalEntry
            {
                SupportedCommand = validator.IsSupportedCommand,
                CanHandle = canHandle,
                ErrorMessage = errorMessage
            };
        }

        /// <summary>
        /// When the query source set by SetQuerySource is StartedFrom.Galileo, the result goes to
        /// the peer tagged with latestWindowId. Otherwise the main window is shown and activated on
        /// the UI thread.
        /// </summary>
        private void OnTmcGuiBookingMessage(TmcGuiBookingMessage msg)
        {
            if(queryFrom == StartedFrom.Galileo)
            {
                messageBus?.Notify(new GdBookingMessage { SuccessMessage = msg.SuccessMessage, WindowId = latestWindowId });
            }
            else
            {
                AppDispatcherRun(() =>
                {
                    smartPointWindow.Visibility = Visibility.Visible;
                    smartPointWindow.Activate();
                });
            }
        }

        /// <summary>
        /// If the launched window has focus, the shell is minimized and focus is handed to the
        /// peer. If not, it is relaunched with an empty entry and isFirstLaunch false, which leaves
        /// firstLaunch as it is.
        /// </summary>
        private void OnTmcGuiToggleViewMessage(TmcGuiToggleViewMessage msg)
        {
            if (msg.TmcGuiIsFocused)
            {
                AppDispatcherRun(() => bootstrapperAccess()?.MinimizeShell());
                messageBus?.Notify(new GdSetFocusMessage());
            }
            else
            {
                AppDispatcherRun(() => LaunchTmcGui(string.Empty, false));
            }
        }

        /// <summary>
        /// Runs inline on the UI thread and otherwise queues without waiting. Callers that need the
        /// result, such as OnGdTerminalEntryMessage, therefore wait on their own event.
        /// </summary>
        private void AppDispatcherRun(Action action)
        {
            if (Application.Current.Dispatcher.CheckAccess())
                action();
            else
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// The mutex is opened only to test that it exists and is released at once. Only
        /// WaitHandleCannotBeOpenedException counts as absent; any other exception from
        /// OpenExisting propagates.
        /// </summary>
        private bool MutexExists(string mutexName)
        {
			try
			{
                using (Mutex.OpenExisting(@"Global\" + mutexName))
                {
                    return true;
                }
            }
			catch (WaitHandleCannotBeOpenedException)
			{
				return false;
			}
		}

		/// <summary>
		/// FullControl for the world SID lets processes under other accounts open the mutex. It is
		/// not initially owned, and because the createdNew result is discarded, an existing mutex
		/// of that name is simply opened.
		/// </summary>
		private void CreateBeaconMutex()
		{
            var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var mutexRule = new MutexAccessRule(sid, MutexRights.FullControl, AccessControlType.Allow);
            var mutexSec = new MutexSecurity();
            mutexSec.AddAccessRule(mutexRule);
            beaconMutex = new Mutex(false, BeaconMutexName, out _, mutexSec);
        }

		private void OnSmartpointSignOnWindowOpening(object sender, CoreHelperEventArgs e)
		{
			// Marks the sign-on window opening as handled only in hidden mode.
			e.Handled = hideSmartpoint;
		}

		private void OnSmartPointWindowSourceInitialized(object sender, EventArgs e)
        {
            if (hideSmartpoint)
            {
                smartPointWindow.WindowState = WindowState.Minimized;
                smartPointWindow.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The bus is created only here, so it exists only after readiness. Restarting the
        /// stopwatch makes the refresh delay count from this point, and the focus message hands
        /// focus back to the peer.
        /// </summary>
        private void OnSmartPointReady(object sender, CoreHelperEventArgs e)
        {
            messageBus = InitMessageBus();
            smartpointReady = true;
            smartpointStartTimestamp = new Stopwatch();
            smartpointStartTimestamp.Start();
            messageBus?.Notify(new GdSetFocusMessage());
        }

        /// <summary>
        /// In hidden mode this hides the main window again on each activation, but only once the
        /// bootstrapper accessor returns non-null.
        /// </summary>
        private void OnSmartPointWindowActivated(Object sender, EventArgs e)
        {
            if (bootstrapperAccess() != null)
			{
                if (hideSmartpoint)
                {
                    smartPointWindow.Visibility = Visibility.Hidden;
                }
            }
        }

        public void Dispose()
        {
            beaconMutex.Close();
        }
    }
}
