// Stand-in for the host's tenant (organisation) service contract.
namespace Fenvato.SmartpointPro.Framework.Interfaces
{
    public interface ITenantService
    {
        bool IsTripQuoteProductAuthorized();
    }
}
