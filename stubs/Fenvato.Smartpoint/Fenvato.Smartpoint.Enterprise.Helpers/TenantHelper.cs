// Stand-in for the host's tenant (organisation) helper. Entitlements: no product is authorized unless a
// test's own call adds it to AuthorizedProducts.
using System.Collections.Generic;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Enterprise.Helpers
{
    public class TenantHelper
    {
        public static TenantHelper Instance { get; internal set; } = new TenantHelper();

        /// <summary>The products the agent's organisation is entitled to.</summary>
        public HashSet<string> AuthorizedProducts { get; } = new HashSet<string>();

        public bool IsAuthorized(string product, string tenant) => AuthorizedProducts.Contains(product);

        /// <summary>Rail content from outside the host (product NONHOSTCONTENTRAIL).</summary>
        public bool IsNonHostContentRailAuthorized() => AuthorizedProducts.Contains("NONHOSTCONTENTRAIL");

        /// <summary>The rail activation token that the host keeps for the current PCC (under PCC + NONHOSTCONTENTRAIL_TOKEN).</summary>
        public string RetrieveNonHostContentRailActivationToken() =>
            CoreHelper.Instance.GetObjectFromGeneralStorage((UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc ?? string.Empty).PadLeft(4, '0') + "NONHOSTCONTENTRAIL_TOKEN") as string;

        /// <summary>Whether this host instance runs as Smartpoint Pro.</summary>
        public bool IsSmartpointPro { get; set; }

        public bool IsCurrentInstanceSmartpointPro() => IsSmartpointPro;

        /// <summary>The PNR builder (product PNRBUILDER).</summary>
        public bool IsPnrBuilderAuthorized() => AuthorizedProducts.Contains("PNRBUILDER");
    }
}
