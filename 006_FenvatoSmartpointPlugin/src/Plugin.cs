/*
 * Runs a hotel-retail window inside the host terminal application and routes terminal input to it.
 * Execute sets process-wide network and thread-pool settings, then builds the static bootstrapper,
 * logger, PluginStateManager and GdlHelper and subscribes to host events, but only while the
 * bootstrapper is still null. Each terminal entry reaches OnTerminalPreSend, which first consumes
 * the plugin's own control commands (toggle, logging, test provider) and then, if the feature is
 * on, turns supported entries into a GUI launch. PluginStateManager owns the on/off flag and
 * raises DisabledPluginOnTerminalPreSend so control commands still work while the host plugin is
 * disabled. Closing the shell resets the per-session state.
 */
using Caliburn.Micro;
using Fenvato.Controls;
using Fenvato.Controls.Bootstrapping;
using Fenvato.Core;
using Fenvato.Core.Domain;
using Fenvato.Core.Domain.HotelRetailCommands;
using Fenvato.Core.Helpers;
using Fenvato.Core.Interfaces.Models;
using Fenvato.Core.Services;
using Fenvato.Core.Services.Interfaces;
using Fenvato.Core.Settings;
using Fenvato.Core.Settings.Interfaces;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugin.Helpers;
using Fenvato.Smartpoint.Plugin.SmartpointControls;
using Fenvato.SmartpointClient.Factories.Interfaces;
using Fenvato.TravelData;
using Fenvato.Tracking;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using ILoggingService = Fenvato.Core.Services.ILoggingService;

namespace Fenvato.Smartpoint.Plugin
{
    [SmartPointPlugin(Developer = "Fenvato Hospitality", Company = "Fenvato", Description = "Hotel Retail", Version = "2.1.0", Build = "4")]
    public partial class Plugin : HostPlugin, IDisposable
    {
        /// <summary>
        /// SetupConnection raises both thread-pool minima to this value when either one is lower.
        /// </summary>
        private const int MinimumThreads = 30;
        private const string WindowTitle = "Hotel Retail";
        private const string CommandKey = "Command";
        /// <summary>
        /// Written to the terminal after an entry has been handed to the GUI, so the user knows
        /// where the results went.
        /// </summary>
        private const string OutputMessage = "VIEW RESULTS IN THE HOTEL RETAIL INTERFACE";

        private ILoggingService loggingService;
        private IHotelRetailCommandsValidationService hotelRetailCommandsValidationService;
        private ISettingsManager settingsManager;
        private IDesktopFactory commandProcessor;
        private IZTokenService ztokenService;

        /// <summary>
        /// Static, so it is shared by every instance of the class; Execute does all of its wiring
        /// only while this is null.
        /// </summary>
        private static Bootstrapper bootstrapper;
        private PluginStateManager stateManager;
        private GdlHelper gdlHelper;
        /// <summary>
        /// Sent with telemetry when the host is ready, and replaced in CloseWindow so each GUI
        /// session gets a fresh id.
        /// </summary>
        private Guid sessionId = Guid.NewGuid();
        /// <summary>
        /// Set by ProcessTestProviderCommand and cleared in CloseWindow; null means no test mode
        /// was requested.
        /// </summary>
        private TestProviderMode? testProviderMode = null;

        private UIHelper CurrentUIHelper => UIHelper.Instance;

        public override void Execute()
        {
            // Runs on every Execute call, even when the bootstrapper already exists.
            AssemblyRedirectHelper.Enable();
            SetupConnection();
            
            if (bootstrapper == null)
            {
                bootstrapper = new Bootstrapper(ApplicationStartupSource.Plugin, false);
                bootstrapper.ShellClosed += CloseWindow;
                bootstrapper.SearchFormOpen += OpenHotelSearchWindow;
                bootstrapper.SmartpointTerminalMessageShow += SmartpointTerminalMessageShow;
                // Must run before PluginStateManager and GdlHelper are built, because both are
                // given loggingService.
                SetupLogger();

                // The constructor reads the persisted on/off state, adds the on/off button and may
                // enable or disable the host plugin to match that state.
                stateManager = new PluginStateManager(loggingService, IoC.Get<IHotelRetailStateService>(), this);
                stateManager.DisabledPluginOnTerminalPreSend += DisabledPluginOnTerminalPreSend;
                
                // The lambda reads the static field at call time rather than passing the current
                // value.
                gdlHelper = new GdlHelper(loggingService, IoC.Get<IDesktopFactory>(), stateManager, () => bootstrapper);
                gdlHelper.StartTmcGui += LaunchTmcGui;

                // PluginStateManager subscribed its own pre-send handler in its constructor, so it
                // is registered before this one.
                CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += OnTerminalPreSend;
                CoreHelper.Instance.OnInvokePluginCommand += OnInvokePluginCommand;
                CoreHelper.Instance.OnSmartpointReady += OnSmartpointReady;
                CoreHelper.Instance.OnUserEmulated += OnUserEmulated;
                UIHelper.Instance.OnTerminalConnectionChanged += OnTerminalConnectionChanged;

                commandProcessor = IoC.Get<IDesktopFactory>();
                settingsManager = IoC.Get<ISettingsManager>();
                // Settings are initialised here, before any handler that might read them can fire.
                settingsManager.Init();
                ztokenService = IoC.Get<IZTokenService>();
                hotelRetailCommandsValidationService = IoC.Get<IHotelRetailCommandsValidationService>();
            }

            loggingService.LogInfo("Hotel Retail plugin initialized");
        }

        private void SetupConnection()
        {
            // Both settings apply process-wide: every outgoing connection uses TLS 1.2, and up to
            // 1000 concurrent connections per endpoint are allowed.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.DefaultConnectionLimit = 1000;

            // Example: minima of 8 workers and 8 IO threads become 30 and 30; minima of 40 and 8
            // also become 30 and 30, because both values are set together.
            ThreadPool.GetMinThreads(out var minWorker, out var minIOC);
            if (minWorker < MinimumThreads || minIOC < MinimumThreads)
            {
                ThreadPool.SetMinThreads(MinimumThreads, MinimumThreads);
            }
        }

        private void SetupLogger()
        {
            loggingService = IoC.Get<ILoggingService>();
            // Enables the Seq logger automatically only in the Development environment, and only
            // when logging is not already on.
            if (TelemetrySettings.Environment == EnvironmentConfiguration.Development.ToString()
                && !loggingService.IsLoggingEnabled)
            {
                loggingService.EnableSeqLogger();
            }

            loggingService.LogInfo($"Release v.{System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}");
        }

        private void OnSmartpointReady(object sender, CoreHelperEventArgs e)
        {
            loggingService.LogInfo();

            try
            {
                // A telemetry failure is swallowed so that it cannot stop the warm-up that
                // follows.
                TrackingHelper.TelemetryInitialSet(UIHelper.Instance.CurrentTEControl, StartedFrom.Smartpoint, sessionId, null);
            }
            catch (Exception)
            {
                //Ignore telemetry fail
            }

            TryToWarmUpPlugin();
        }

        private void TryToWarmUpPlugin()
        {
            loggingService.LogInfo();

            // When started from GDL, the warm-up is skipped unless GdlRunPreStartHRi is set.
            if (gdlHelper.StartedFromGdl && !gdlHelper.GdlRunPreStartHRi)
            {
                return;
            }

            // GetGtid runs on a pool thread, and the GUI launch is then posted to the UI
            // dispatcher with an empty entry. The catch only covers GetGtid and the posting; an
            // exception thrown later inside the dispatched launch is not caught here.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    TrackingHelper.GetGtid(commandProcessor);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        LaunchTmcGui(string.Empty, StartedFrom.Smartpoint);
                        return;
                    }));
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch
                {
                    //Pre-load the plugin in background only
                }
            });
        }
        private void ValidateDependencies()
        {
            var wishlistPlugin = "D47A9E36-67F3-4768-8ACE-9B12A18AD78E";

            if (!CoreHelper.Instance.Plugins.Any(p => p.Guid == Guid.Parse(wishlistPlugin) && ((HostPlugin)p).IsEnabled))
                throw new CoreHelperException(
                    "THE HOTEL RETAIL LOADING ERROR: ONE OF ITS DEPENDENCIES(TQ PLUGIN)" + " IS NOT FOUND OR DISABLED");
        }

        /// <summary>
        /// The plugin's own control commands are checked before the enabled test, so they are
        /// consumed even when the retail feature is off.
        /// </summary>
        private void OnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            if (ValidateHotelRetailCommand(e.TerminalEntry))
            {
                e.Handled = true;
                return;
            }

            if (!IsEnabled || !stateManager.HotelRetailPluginEnabled)
            {
                return;
            }

            // The validator and the GUI launch use the entry after UpdatePostalCode, but the log
            // line below records the entry as it was typed.
            var terminalEntry = TerminalEntryHelper.UpdatePostalCode(e.TerminalEntry);

            var terminalEntryValidator = new TerminalEntryValidator(terminalEntry);
            if (!terminalEntryValidator.IsSupportedCommand)
            {
                loggingService.LogInfo("Terminal entry is not valid");
                return;
            }

            loggingService.LogInfo($"Terminal entry {e.TerminalEntry}");

            // Starts as true so that, if CanHandle throws, the finally block still marks the entry
            // handled and clears it.
            var shouldHandle = true;

            try
            {

                // When this returns false, the finally block sets Handled to false and leaves the
                // entry untouched for the host.
                shouldHandle = terminalEntryValidator.CanHandle(out var message, true);
                if (!shouldHandle)
                {
                    return;
                }

                // A non-empty message replaces the launch: the text is shown in the terminal, the
                // GUI is not opened, and the entry is still consumed.
                if (!String.IsNullOrWhiteSpace(message))
                {
                    CurrentUIHelper.AddMessageInTerminal(Environment.NewLine + message, CurrentUIHelper.CurrentTEControl, true);
                }
                else
                {
                    LaunchTmcGui(terminalEntry, StartedFrom.Smartpoint);
                    CurrentUIHelper.AddMessageInTerminal(string.Empty, CurrentUIHelper.CurrentTEControl, true);
                    CurrentUIHelper.AddMessageInTerminal(OutputMessage, CurrentUIHelper.CurrentTEControl, true);
                }
            }
            finally
            {
                // A handled entry has its text cleared as well as being flagged, so nothing
                // remains for the host to process.
                e.Handled = shouldHandle;
                if (shouldHandle)
                {
                    e.TerminalEntry = String.Empty;
                }

                // A blank terminal line is added on every path past the validation, whether or not
                // the entry was handled.
                CurrentUIHelper.AddMessageInTerminal(String.Empty, CurrentUIHelper.CurrentTEControl, true);
            }
        }

        /// <summary>
        /// Raised by PluginStateManager only while the host plugin is disabled, so control commands
        /// such as the one that turns the plugin back on still work.
        /// </summary>
        private void DisabledPluginOnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            if (ValidateHotelRetailCommand(e.TerminalEntry))
            {
                e.Handled = true;
                return;
            }

        }

        private void OnInvokePluginCommand(object sender, InvokePluginCommandEventArgs e)
        {
            try
            {
                // Spaces are removed before the check, so "#TOGGLEPLUGIN 3" becomes
                // "#TOGGLEPLUGIN3". Any exception, such as a toggle command with no digits, is
                // swallowed.
                if (e.Parameters != null && e.Parameters.ContainsKey(CommandKey))
                {
                    var inputCommand = (e.Parameters[CommandKey] as string)?.Replace(" ", string.Empty);
                    stateManager.CheckHashCommand(inputCommand);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true for every hotel-retail command, valid or invalid, so the caller consumes
        /// it; false lets the entry continue through normal handling.
        /// </summary>
        private bool ValidateHotelRetailCommand(string terminalEntry)
        {
            var command = hotelRetailCommandsValidationService.ParseCommand(terminalEntry);
            if (command == null || !command.IsHotelRetailCommand)
            {
                return false;
            }

            if (!command.IsValidCommand)
            {
                SmartpointTerminalMessageShow(command.Message);
                return true;
            }

            try
            {
                switch (command.CommandType)
                {
                    case HotelRetailCommandType.Toggle:
                        // State On enables the feature and any other state disables it; the toggle
                        // method is derived from the command text.
                        var method = ToggleHotelRetailCommand.GetToggleMethod(command.Command);
                        stateManager.ToggleHotelRetailPlugin(command.State == HotelRetailCommandState.On, method);
                        break;
                    case HotelRetailCommandType.Logging:
                        ProcessLoggingCommand(command);
                        break;
                    case HotelRetailCommandType.TestProvider:
                        ProcessTestProviderCommand(command);
                        break;
                }

                // Shown only if the action above completed; if it throws, the error is logged, no
                // message appears, and the command is still reported as handled.
                SmartpointTerminalMessageShow(command.Message);
            }
            catch (Exception ex)
            {
                loggingService.LogError(ex);
            }

            return true;
        }

        private void ProcessTestProviderCommand(IHotelRetailCommand command)
        {
            // The first matching modifier wins, in the order Save, Load, LoadAds; if none matches,
            // the previous mode stays.
            if (command.Modifiers.Contains(HotelRetailCommandModifier.TestProviderSaveModifier))
            {
                testProviderMode = TestProviderMode.Save;
            }
            else if (command.Modifiers.Contains(HotelRetailCommandModifier.TestProviderLoadModifier))
            {
                testProviderMode = TestProviderMode.Load;
            }
            else if (command.Modifiers.Contains(HotelRetailCommandModifier.TestProviderLoadAdvertisementsModifier))
            {
                testProviderMode = TestProviderMode.LoadAds;
            }
        }

        private void ProcessLoggingCommand(IHotelRetailCommand command)
        {
            switch (command.State)
            {
                case HotelRetailCommandState.On:
                    // Turning logging on uses the Seq logger when the Seq modifier is present and
                    // the file logger otherwise; states other than On and Off do nothing.
                    if (command.Modifiers.Contains(HotelRetailCommandModifier.SeqLoggingModifier))
                    {
                        loggingService.EnableSeqLogger();
                    }
                    else
                    {
                        loggingService.EnableFileLogger();
                    }
                    break;
                case HotelRetailCommandState.Off:
                    loggingService.DisableLogger();
                    break;
            }
        }

        /// <summary>
        /// Window settings keyed by property name: maximised, centred, resizable with a grip and
        /// titled, together with the launch parameters for the GUI.
        /// </summary>
        private Dictionary<string, object> SetupSettings(LaunchParameters launchParameters)
        {
            return new Dictionary<string, object>()
                   {
                       {"LaunchParameters", launchParameters},
                       {"ResizeMode", ResizeMode.CanResizeWithGrip},
                       {"WindowState", WindowState.Maximized},
                       {"WindowStartupLocation", WindowStartupLocation.CenterScreen},
                       {"SizeToContent", WindowStartupLocation.Manual},
                       {"Title", WindowTitle}
                   };
        }

        /// <summary>
        /// Handles the shell closing. It notifies gdlHelper, returns focus to the terminal,
        /// disposes the telemetry tracker and resets the test mode and session id for the next
        /// launch.
        /// </summary>
        private void CloseWindow(object sender, CancelEventArgs e)
        {
            loggingService.LogInfo();

            gdlHelper.OnTmcGuiCLosed();
            CurrentUIHelper.CurrentTEControl.TerminalRTB.Focus();
            Fenvato.Tracking.Telemetry.Tracker.Dispose();
            testProviderMode = null;
            sessionId = Guid.NewGuid();
        }

        private void OpenHotelSearchWindow()
        {
            loggingService.LogInfo();

            var mainWindow = Application.Current.MainWindow;
            // If the main window is visible, both windows are restored, the hotel availability
            // search runs in the terminal, and the call blocks until the search window session
            // appears; otherwise the desktop is activated through gdlHelper.
            if (mainWindow.IsVisible)
            {
                mainWindow.Visibility = Visibility.Visible;
                if (mainWindow.WindowState == WindowState.Minimized)
                    mainWindow.WindowState = WindowState.Normal;

                if (CurrentUIHelper.CurrentSmartTerminalWindow.WindowState == WindowState.Minimized)
                    CurrentUIHelper.CurrentSmartTerminalWindow.WindowState = WindowState.Normal;

                CurrentUIHelper.CurrentTEControl.TerminalRTB.Focus();
                SmartpointCommands.HotelAvailabilitySearchCommand.Execute(null, CurrentUIHelper.CurrentTEControl);
                HotelSearchWindowHelper.WaitForSearchWindowSession();
                return;
            }
            gdlHelper.ActivateGalileoDesktop();
        }

        private void SmartpointTerminalMessageShow(string message)
        {
            loggingService.LogInfo(message);

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Dispatcher.Invoke(Action)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            // Invoke is synchronous, so the caller waits for the UI thread. If Application.Current
            // is null the message is logged but never shown.
            Application.Current?.Dispatcher.Invoke(() =>
            {

                CurrentUIHelper.AddMessageInTerminal(string.Empty, UIHelper.Instance.CurrentTEControl, true);
                CurrentUIHelper.AddMessageInTerminal(message, CurrentUIHelper.CurrentTEControl, true);

                CoreHelper.Instance.DebugWrite(message);
            });
#pragma warning restore CA1416
        }

        private void OnTerminalConnectionChanged(object sender, TerminalConnectionChangedArgs e)
        {
            UpdateTrackingPcc();
        }

        private void OnUserEmulated(object sender, CoreHelperEventArgs e)
        {
            UpdateTrackingPcc();
        }

        private void UpdateTrackingPcc()
        {
            try
            {
                // The PCC is null when there is no connection or no host user settings, and null
                // is passed on as it is.
                var pcc = UIHelper.Instance.CurrentTEControl.Connection?.HostUserSettings?.CurrentPcc;
                TrackingHelper.UpdateCurrentPcc(pcc);
            }
            catch (DesktopUserNotSignedOnException exception)
            {
                // Only the not-signed-on exception is logged here; any other exception propagates
                // to the event raiser.
                loggingService.LogError(exception);
            }
        }

        public void Dispose()
        {
            gdlHelper.Dispose();
        }
    }
}
