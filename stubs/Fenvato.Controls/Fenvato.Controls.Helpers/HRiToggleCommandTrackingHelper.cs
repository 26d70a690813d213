// Stand-in for the Hotel Retail library's toggle tracking: it keeps the agent's latest entries and tracks them
// with the new state when the plug-in is switched.
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Fenvato.Core.Domain;
using Fenvato.Core.Tracking;
using Fenvato.Core.Tracking.Events;

namespace Fenvato.Controls.Helpers
{
    public static class HRiToggleCommandTrackingHelper
    {
        private const int KeptEntries = 10;
        private static readonly Queue<string> entries = new Queue<string>();

        public static string State { get; set; }

        public static void CollectTrackingData(string command, bool isToggle)
        {
            if (isToggle)
            {
                IoC.Get<IStatisticTrackingService>().TrackEvent(new ToggleCommandTracking
                {
                    State = State, Command = command, PreviousEntries = entries.ToList(), ProviderType = ProviderType.HotelRetail
                });
                entries.Clear();
                return;
            }
            entries.Enqueue(command);
            if (entries.Count > KeptEntries) entries.Dequeue();
        }
    }
}
