// Stand-in for the host's standard and shared-services shopping modules: the host's own fare search, which
// answers with the response the example or a test gave it.
using Fenvato.Smartpoint.Plugins.FocalpointShopping;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.Std
{
    public class ContentRetrieve : BaseShoppingAvail
    {
        /// <summary>What the host's fare search answers.</summary>
        public static LowCostFareResponse HostResponse { get; set; }

        public override void Search() => Response = HostResponse;
    }
}

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices
{
    public class ContentRetrieve : Std.ContentRetrieve
    {
    }
}
