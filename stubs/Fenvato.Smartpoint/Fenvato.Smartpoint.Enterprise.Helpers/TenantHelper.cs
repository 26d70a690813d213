// Stand-in for the host's tenant (organisation) helper. Entitlements: no product is authorized unless a
// test's own call adds it to AuthorizedProducts.
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Enterprise.Helpers
{
    public class TenantHelper
    {
        public static TenantHelper Instance { get; internal set; } = new TenantHelper();

        /// <summary>The products the agent's organisation is entitled to.</summary>
        public HashSet<string> AuthorizedProducts { get; } = new HashSet<string>();

        /// <summary>Whether this host instance runs as Smartpoint Pro.</summary>
        public bool IsSmartpointPro { get; set; }

        public bool IsAuthorized(string product, string tenant) => AuthorizedProducts.Contains(product);

        public bool IsCurrentInstanceSmartpointPro() => IsSmartpointPro;
    }
}
