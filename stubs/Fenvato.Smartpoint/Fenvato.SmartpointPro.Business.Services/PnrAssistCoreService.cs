// Stand-in for the host's PnrAssist core service. Not authorized unless a test's own call sets it.
using System;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Utils.Events;

namespace Fenvato.SmartpointPro.Business.Services
{
    public class PnrAssistCoreService : IPnrAssistCoreService
    {
        public bool IsAuthorizedPNRAssit { get; set; }

        public bool IsPnrAssistProductAuthorized() => IsAuthorizedPNRAssit;

        public event EventHandler<TenantChangedEventArgs> OnTenantChanged;

        public event EventHandler<RecordLocatorEventArgs> OnRecordLocatorChangedEvent;

        /// <summary>The host raises this when the agent's organisation changes.</summary>
        public void RaiseTenantChanged(TenantChangedEventArgs args) => StandInHost.Raise(OnTenantChanged, this, args ?? new TenantChangedEventArgs());

        /// <summary>The host raises this when another booking is displayed.</summary>
        public void RaiseRecordLocatorChanged(string recordLocator) =>
            StandInHost.Raise(OnRecordLocatorChangedEvent, this, new RecordLocatorEventArgs { RecordLocator = recordLocator });
    }
}
