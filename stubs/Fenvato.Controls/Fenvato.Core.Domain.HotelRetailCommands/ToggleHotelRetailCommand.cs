// Stand-in for the Hotel Retail library's toggle command: which switch a toggle command text stands for.
using System;

namespace Fenvato.Core.Domain.HotelRetailCommands
{
    public static class ToggleHotelRetailCommand
    {
        public static PluginSwitchMethod GetToggleMethod(string command)
        {
            if (command != null && command.StartsWith("HRI", StringComparison.OrdinalIgnoreCase))
            {
                return PluginSwitchMethod.TerminalCommand;
            }
            throw new ArgumentException($"Not a Hotel Retail toggle command: {command}", nameof(command));
        }
    }
}
