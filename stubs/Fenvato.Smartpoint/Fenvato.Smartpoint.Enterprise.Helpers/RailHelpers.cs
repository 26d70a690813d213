// Stand-in for the host's rail helpers: which rail search the agent's last entry was, fare ids of rail fares,
// the discount cards of the last booking and notices sent to the notifier plug-in (NOTIFYEVENT).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Enterprise.Helpers
{
    public class CommandHelper
    {
        public static CommandHelper Instance { get; internal set; } = new CommandHelper();

        /// <summary>The rail search entry that the host's rail search ran last (none until one runs).</summary>
        public string RailSearchCommand { get; set; }

        public bool IsRailSearchCommandExecuted(ref string command)
        {
            command = RailSearchCommand ?? string.Empty;
            return !string.IsNullOrEmpty(RailSearchCommand);
        }
    }

    public class RailHelper
    {
        public static RailHelper Instance { get; internal set; } = new RailHelper();

        /// <summary>Discount cards of the passengers kept for the next booking (removed once a booking starts).</summary>
        public string MultiDiscountJson { get; set; }

        public string CreateFareIdString(string ptcCode, string fareQuantity, Collection<Person> passengers) =>
            "#/" + ptcCode + "/" + fareQuantity + "/" + passengers.Count + "/#";

        public void RemovePreviousPopulationMultiDiscountJson() => MultiDiscountJson = null;
    }

    public static class NotifyEventHelper
    {
        /// <summary>Sends a notice to the notifier plug-in's NOTIFYEVENT command.</summary>
        public static void SendToNotifier(string source, string type, string message)
        {
            CoreHelper.Instance.InvokePluginCommand("NOTIFYEVENT", new Dictionary<string, object>
            {
                { "Source", source },
                { "Type", type },
                { "Message", message },
                { "TimeStamp", DateTime.Now.ToString("s", CultureInfo.InvariantCulture) }
            });
        }
    }
}
