using Fenvato.Core.Interfaces.Models;
using Fenvato.Smartpoint.Plugin.Helpers;

namespace Fenvato.Smartpoint.Plugin
{
    public partial class Plugin
    {
        /// <summary>
        /// Opens the Hotel Retail window on the entry's search, or brings the open one back with it. Throws when
        /// the TQ plug-in it needs is missing or disabled, and when no agent is signed on.
        /// </summary>
        private void LaunchTmcGui(string terminalEntry, StartedFrom from)
        {
            gdlHelper.SetQuerySource(from);
            ValidateDependencies();
            TrackingHelper.TelemetryInitialSet(CurrentUIHelper.CurrentTEControl, from, sessionId, commandProcessor);

            var launchParameters = new LaunchParameters
            {
                TerminalEntry = terminalEntry,
                TestProviderMode = testProviderMode,
                SessionId = sessionId,
                ZToken = ztokenService.GetZToken(),
                Environment = settingsManager.Environment
            };

            if (bootstrapper.IsShellOpen)
            {
                bootstrapper.ActivateShell(launchParameters);
            }
            else
            {
                bootstrapper.ShowShell(SetupSettings(launchParameters));
            }
        }
    }
}
