/*
 * Keeps the hotel-retail on/off state consistent across the persisted setting, a toolbar button
 * and the host plugin's enabled flag. The constructor loads the persisted value, adds the button
 * and aligns the host plugin with it. Every switch, whether from a typed command, a button click
 * or a hash command, goes through ToggleHotelRetailPlugin, which tracks the change, updates the
 * button and saves the new state. It also watches terminal input and forwards entries to
 * DisabledPluginOnTerminalPreSend while the host plugin is disabled.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls.Primitives;
using Caliburn.Micro;
using Fenvato.Controls.Helpers;
using Fenvato.Core.Domain;
using Fenvato.Core.Services;
using Fenvato.Core.Services.Interfaces;
using Fenvato.Core.Tracking;
using Fenvato.Core.Tracking.Events;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugin.SmartpointControls;
using CoreHelper = Fenvato.Smartpoint.Helpers.Core.CoreHelper;
using ILoggingService = Fenvato.Core.Services.ILoggingService;

namespace Fenvato.Smartpoint.Plugin
{
    public class PluginStateManager
    {
        private const string TogglePluginCommand = "#TOGGLEPLUGIN";

        /// <summary>
        /// Case-insensitive and unanchored, so it matches the command text anywhere in the string.
        /// </summary>
        private static readonly Regex togglePluginRegex =
            new Regex(TogglePluginCommand, RegexOptions.IgnoreCase);

        /// <summary>
        /// Match returns the first run of digits, so "#TOGGLEPLUGIN12" yields 12.
        /// </summary>
        private static readonly Regex pluginNumberRegex = new Regex(@"\d+", RegexOptions.IgnoreCase);

        public event EventHandler<TerminalEventArgs> DisabledPluginOnTerminalPreSend;

        private readonly ILoggingService loggingService;
        private readonly IHotelRetailStateService stateService;
        private readonly HostPlugin hostPlugin;
        private readonly HriOnOffSmartpointButton hriOnOffSmartpointButton;
        private bool hotelRetailPluginEnabled;

        public bool HotelRetailPluginEnabled => hotelRetailPluginEnabled;

        public PluginStateManager(ILoggingService loggingService, IHotelRetailStateService stateService, HostPlugin plugin)
        {
            this.loggingService = loggingService;
            this.stateService = stateService;
            this.hostPlugin = plugin;
            hotelRetailPluginEnabled = this.stateService.PersistentState.HotelRetailEnabled;
            hriOnOffSmartpointButton = HriOnOffSmartpointButton.AddToSmartpoint(hotelRetailPluginEnabled);
            hriOnOffSmartpointButton.Click += HriOnOffSmartpointButtonClick;
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += OnTerminalPreSend;
            // When the persisted flag and the host plugin disagree, the host plugin is changed to
            // match the persisted value.
            if (hotelRetailPluginEnabled != hostPlugin.IsEnabled)
            {
                ToggleSmartpointPlugin(hotelRetailPluginEnabled);
            }
        }

        public void ToggleHotelRetailPlugin(bool value, PluginSwitchMethod pluginSwitchMethod)
        {
            // Requests for the current state do nothing: no tracking, no button update and no
            // save.
            if ((hotelRetailPluginEnabled && value) || (!hotelRetailPluginEnabled && !value))
            {
                return;
            }

            var status = value ? "On" : "Off";

            loggingService.LogInfo($"Hotel Retail plugin turned to {status}");
            HRiToggleCommandTrackingHelper.State = status;
            HRiToggleCommandTrackingHelper.CollectTrackingData(CoreHelper.LastTerminalCommand, true);
            TrackToggleHotelRetailPlugin(value, pluginSwitchMethod);
            hotelRetailPluginEnabled = value;
            // A hash-command switch leaves the host plugin's enabled state alone; every other
            // method also enables or disables it.
            if (pluginSwitchMethod != PluginSwitchMethod.HashCommand)
            {
                ToggleSmartpointPlugin(value);
            }

            hriOnOffSmartpointButton.SetButtonState(value);
            // The state is saved after every real change, so the next constructor run starts from
            // it.
            stateService.PersistentState.HotelRetailEnabled = hotelRetailPluginEnabled;
            stateService.SavePersistentState();
        }

        public void CheckHashCommand(string hashCommand)
        {
            if (hashCommand != null && togglePluginRegex.IsMatch(hashCommand))
            {
                loggingService.LogInfo($"Hash command {hashCommand}");
                // Example: at index 2 in the host's plugin list, "#TOGGLEPLUGIN2" matches and the
                // state flips. With no digits, int.Parse throws.
                var pluginOrder = CoreHelper.Instance.Plugins.IndexOf(hostPlugin);
                var pluginOrderInHashCommand = int.Parse(pluginNumberRegex.Match(hashCommand).Value);
                if (pluginOrderInHashCommand == pluginOrder)
                {
                    // The new value is the opposite of the host plugin's enabled flag, not the
                    // opposite of this class's own flag.
                    ToggleHotelRetailPlugin(!hostPlugin.IsEnabled, PluginSwitchMethod.HashCommand);
                }
            }
        }

        private void TrackToggleHotelRetailPlugin(bool isEnabled, PluginSwitchMethod pluginSwitchMethod)
        {
            var pluginSwitchEventTracking = new PluginSwitchEventTracking(isEnabled, pluginSwitchMethod)
            {
                ProviderType = ProviderType.HotelRetail
            };
            IoC.Get<IStatisticTrackingService>().TrackEvent(pluginSwitchEventTracking);
        }

        private void HriOnOffSmartpointButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is HriOnOffSmartpointButton hriSwitchButton)
            {

                // EnabledState is treated as the requested state, and the confirmation text is
                // posted to the UI thread without waiting.
                ToggleHotelRetailPlugin(hriSwitchButton.EnabledState, PluginSwitchMethod.SmartpointButton);
                var message = hriSwitchButton.EnabledState ? "HOTEL RETAIL INTERFACE ENABLED" : "HOTEL RETAIL INTERFACE DISABLED";
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UIHelper.Instance.AddMessageInTerminal(string.Empty, UIHelper.Instance.CurrentTEControl, true);
                    UIHelper.Instance.AddMessageInTerminal(message, UIHelper.Instance.CurrentTEControl, true);
                }));
            }
        }

        private void OnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            // Entries are forwarded only while the host plugin is disabled, but tracking data is
            // collected for every entry.
            if (!hostPlugin.IsEnabled)
            {
                DisabledPluginOnTerminalPreSend?.Invoke(sender, e);
            }
            HRiToggleCommandTrackingHelper.CollectTrackingData(e.TerminalEntry, false);
        }

        private void ToggleSmartpointPlugin(bool enable)
        {
            if (enable)
            {
                //enable plugin in smartpoint
                PluginDisablerHelper.Instance.EnablePlugin(hostPlugin);
            }
            else
            {
                //disable plugin in smartpoint
                PluginDisablerHelper.Instance.DisablePlugin(hostPlugin);
            }
        }
    }
}
