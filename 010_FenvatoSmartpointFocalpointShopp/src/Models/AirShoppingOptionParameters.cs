/*
 * Carries the inputs for building a shopping option. The base class holds the context shared by
 * every option: which factory, the shop option, the itinerary index, the line number and display
 * flags. The air subclass adds the per-segment policy and risk results, and a switch for whether
 * policy is enabled.
 */
using System.Collections.Generic;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.CommonLibrary.Shopping;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    public class AirShoppingOptionParameters : BaseShoppingOptionParameters
    {
        /// <summary>
        /// Two-level lookup with string keys at both levels; the outer key groups the ranking rules
        /// applied to each segment.
        /// </summary>
        public Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>> PoliciesAppliedPerSegment { get; set; }
        /// <summary>
        /// For each string key, the warning rules that were raised, so one segment can carry
        /// several risks.
        /// </summary>
        public Dictionary<string, List<HighlightingWarningRuleModel>> RisksRelatedPerSegment { get; set; }
        public bool IsPolicyEnabled { get; set; }
    }

    public class BaseShoppingOptionParameters
    {
        public string Factory { get; set; }
        public FlightShopOption ShopOption { get; set; }
        public bool IsUnbookedRequest { get; set; }
        public bool IsMoreDisplay { get; set; }
        public bool IsBestBuyDisplay { get; set; }
        public int ItineraryIndex { get; set; }
        public int LineNumber { get; set; }
        public bool IsSameDayFlights { get; set; }
        public bool TwoFSInTEControl { get; set; }
    }
}
