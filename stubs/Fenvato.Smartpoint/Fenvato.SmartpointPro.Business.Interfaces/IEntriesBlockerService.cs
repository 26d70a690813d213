// Stand-in for the host's entries-blocker service contract.
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.SmartpointPro.Business.Interfaces
{
    public interface IEntriesBlockerService
    {
        List<HostEntryBlocker> GetBlockedEntries();
    }
}
