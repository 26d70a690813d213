using System;
using Fenvato.Smartpoint.Helpers.Core;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Writes the plug-in's diagnostic lines to the host's log.
    /// </summary>
    internal static class Logger
    {
        internal static void Write(string message) => CoreHelper.Log("SmartButtons: " + message);
    }
}
