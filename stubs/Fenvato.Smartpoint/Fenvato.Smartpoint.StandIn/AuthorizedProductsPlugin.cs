// Stand-in for the host's built-in plug-in that answers GETAUTHORIZEDPRODUCTS with the organisation's
// authorized products (none unless a test's own call authorizes one).
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Helpers;

namespace Fenvato.Smartpoint.StandIn
{
    public class AuthorizedProductsPlugin : HostPlugin
    {
        [PluginInvokedMethod(Command = "GETAUTHORIZEDPRODUCTS")]
        public Dictionary<string, object> GetAuthorizedProducts(IPlugin sender, Dictionary<string, object> parameter) =>
            new Dictionary<string, object> { { "AuthorizedProducts", TenantHelper.Instance.AuthorizedProducts.ToList() } };
    }
}
