// Stand-in for the host's PnrAssist core service contract.
using System;
using Fenvato.SmartpointPro.Utils.Events;

namespace Fenvato.SmartpointPro.Business.Interfaces
{
    public interface IPnrAssistCoreService
    {
        bool IsAuthorizedPNRAssit { get; }

        bool IsPnrAssistProductAuthorized();

        event EventHandler<TenantChangedEventArgs> OnTenantChanged;

        event EventHandler<RecordLocatorEventArgs> OnRecordLocatorChangedEvent;
    }
}
