// Stand-in for the host's tenant service. Trip Quote is not authorized unless a test's own call sets it.
using Fenvato.SmartpointPro.Framework.Interfaces;

namespace Fenvato.SmartpointPro.Framework.Services
{
    public class TenantService : ITenantService
    {
        public bool TripQuoteAuthorized { get; set; }

        public bool IsTripQuoteProductAuthorized() => TripQuoteAuthorized;
    }
}
