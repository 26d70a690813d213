// Stand-in for the content broker's client, a remote rail content service: it answers a shop with the fares
// that the example or a test gave it and a price (second step of a two-step search) with the given price
// response, and records what it was asked.
using System.Collections.Generic;
using Fenvato.TravelData.Search;

namespace Fenvato.TravelData.Factory
{
    public class ContentBrokerFactory
    {
        public ContentBrokerFactory(string activationToken)
        {
            ActivationToken = activationToken;
        }

        public string ActivationToken { get; }

        /// <summary>What the service answers to a shop.</summary>
        public static LowCostFareResponse ShopResponse { get; set; }

        /// <summary>What the service answers to a price of a shop option it cached.</summary>
        public static LowCostFareResponse PriceResponse { get; set; }

        /// <summary>The requests the service received: shop or price, the request and, for a price, the cache key and option.</summary>
        public static List<string> Requests { get; } = new List<string>();

        public LowCostFareResponse GetLowCostFares(LowCostFareSearch request, string keyCardsAdditionalInfo)
        {
            Requests.Add($"SHOP {keyCardsAdditionalInfo}");
            return ShopResponse;
        }

        public LowCostFareResponse Price(LowCostFareSearch request, string cacheKey, string selectedShoppingOption, AirVendor vendor, string originalCrypticCommand)
        {
            Requests.Add($"PRICE {cacheKey} {selectedShoppingOption} {vendor?.Code} {originalCrypticCommand}");
            return PriceResponse;
        }
    }
}
