// Stand-in for the host's tenant entitlements: nothing is authorized unless a test's own call sets it.
namespace Fenvato.Smartpoint.Enterprise.Helpers
{
    public class TenantHelper
    {
        public static TenantHelper Instance { get; internal set; } = new TenantHelper();

        public bool PnrBuilderAuthorized { get; set; }

        public bool IsPnrBuilderAuthorized() => PnrBuilderAuthorized;
    }
}
