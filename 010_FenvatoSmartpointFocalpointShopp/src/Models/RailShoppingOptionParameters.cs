/*
 * Extends the air option parameters for rail shopping. It adds the search operation, the cache
 * keys for the service response and the local request, the session info, and the original cryptic
 * command.
 */
using Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    public class RailShoppingOptionParameters : AirShoppingOptionParameters
    {
        public OperationModel SearchDetails { get; set; }
        public string ShopResponseServiceCacheKey { get; set; }
        public string ShopRequestLocalCacheKey { get; set; }
        public string ShopResponseSessionInfos { get; set; }
        public string OriginalCrypticCommand { get; set; }
    }
}
