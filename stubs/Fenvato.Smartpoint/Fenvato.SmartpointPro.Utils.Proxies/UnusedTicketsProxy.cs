// Stand-in for the host's unused-tickets proxy: configured by the tenant's provider; it records each display request.
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.UnusedTicketGateway.Models;

namespace Fenvato.SmartpointPro.Utils.Proxies
{
    public interface IUnusedTicketsProxy
    {
        ProviderConfiguration ProviderConfiguration { get; set; }

        bool IsProviderConfigured();

        void DisplayUTT(UttRequestModeEnum mode);
    }

    public class UnusedTicketsProxy : IUnusedTicketsProxy
    {
        public ProviderConfiguration ProviderConfiguration { get; set; }

        public List<UttRequestModeEnum> Displayed { get; } = new List<UttRequestModeEnum>();

        public bool IsProviderConfigured() => ProviderConfiguration != null;

        public void DisplayUTT(UttRequestModeEnum mode) => Displayed.Add(mode);
    }
}
