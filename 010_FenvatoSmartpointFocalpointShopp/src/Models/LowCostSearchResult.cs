/*
 * Pairs a low-cost fare search response with the policy evaluation returned for it, so both can be
 * passed on as one result.
 */
using Fenvato.PolicyGateway.Models;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    public class LowCostSearchResult
    {
        public LowCostFareResponse SearchResponse { get; set; }
        public PolicyResponseModel PolicyResponse { get; set; }
    }
}
