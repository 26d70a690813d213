// Stand-in for the host's entries-blocker status event arguments.
using System;

namespace Fenvato.SmartpointPro.Utils
{
    public class EntriesBlockerStatusChangedEventArgs : EventArgs
    {
        public bool IsEnabled { get; set; }
    }
}
