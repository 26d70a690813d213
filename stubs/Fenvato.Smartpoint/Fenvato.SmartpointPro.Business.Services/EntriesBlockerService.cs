// Stand-in for the host's entries-blocker service: returns the rules the example or a test gave it.
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.SmartpointPro.Business.Interfaces;

namespace Fenvato.SmartpointPro.Business.Services
{
    public class EntriesBlockerService : IEntriesBlockerService
    {
        public List<HostEntryBlocker> Rules { get; } = new List<HostEntryBlocker>();

        public List<HostEntryBlocker> GetBlockedEntries() => new List<HostEntryBlocker>(Rules);
    }
}
