// Stand-in for the host's built-in Fare Quote Display plug-in: once the host has answered a fare quote
// entry (FQ…, $B…) it raises FareQuoteCommandHandled for the plug-ins that decorate the quote.
using System;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.Smartpoint.Plugins.FareQuoteDisplay
{
    public class Plugin : HostPlugin
    {
        public static event EventHandler<TerminalEventArgs> FareQuoteCommandHandled;

        /// <summary>The host's reply to an entry has reached the terminal.</summary>
        internal static void HandleResponse(TerminalEventArgs args)
        {
            if (IsFareQuoteEntry(args.TerminalEntry))
            {
                StandInHost.Raise(FareQuoteCommandHandled, null, args);
            }
        }

        internal static bool IsFareQuoteEntry(string entry) => entry != null && Regex.IsMatch(entry, @"^(FQ|\$B)", RegexOptions.IgnoreCase);

        internal static void Reset() => FareQuoteCommandHandled = null;
    }
}
