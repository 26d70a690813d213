// Stand-in for the content broker's general-storage keys of a two-step rail search.
namespace Fenvato.TravelData.ContentBroker.Properties
{
    public static class NonLocalizableResources
    {
        public static string RAIL_PRICE_CACHE_KEY => "RAIL_PRICE_CACHE_KEY";
        public static string RAIL_PRICE_SELECTED_SHOPPING_OPTION => "RAIL_PRICE_SELECTED_SHOPPING_OPTION";
        public static string RAIL_PRICE_VENDOR => "RAIL_PRICE_VENDOR";
        public static string RAIL_PRICE_SHOP_REQUEST_SHOPCACHE_KEY => "RAIL_PRICE_SHOP_REQUEST_SHOPCACHE_KEY";
    }
}
