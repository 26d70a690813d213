// Stand-in for the Hotel Retail library's tracked events: the plug-in switched on or off, and the entries
// that led to it.
using System.Collections.Generic;
using Fenvato.Core.Domain;

namespace Fenvato.Core.Tracking.Events
{
    public class PluginSwitchEventTracking : TrackingEvent
    {
        public PluginSwitchEventTracking(bool isEnabled, PluginSwitchMethod method)
        {
            IsEnabled = isEnabled;
            Method = method;
        }

        public bool IsEnabled { get; }

        public PluginSwitchMethod Method { get; }
    }

    public class ToggleCommandTracking : TrackingEvent
    {
        public string State { get; set; }

        public string Command { get; set; }

        public List<string> PreviousEntries { get; set; }
    }
}
