// Stand-in for the host's built-in Fare Quote Display plug-in: once the host has answered a fare quote
// entry (FQ…, $B…) it raises FareQuoteCommandHandled for the plug-ins that decorate the quote; an entry made in
// the host's calculator is shown through the fare quote displays of the loaded plug-ins.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FareQuoteDisplay.Model;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData.Factory;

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

        /// <summary>The fare quote displays (BaseFareQuoteDisplay implementations) of the loaded plug-ins.</summary>
        public static List<BaseFareQuoteDisplay> Displays { get; } = new List<BaseFareQuoteDisplay>();

        /// <summary>An entry made in the host's calculator: each display sends it and gives the lines of the whole reply.</summary>
        public static List<(BaseFareQuoteDisplay Display, ReadOnlyCollection<string> Lines)> CalculatorEntry(string entry) =>
            Displays.Select(display => (display, display.GetAllLinesFromResponse(
                (SessionedCommunicationFactory)UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory, entry))).ToList();

        internal static void Reset()
        {
            FareQuoteCommandHandled = null;
            Displays.Clear();
        }
    }
}
