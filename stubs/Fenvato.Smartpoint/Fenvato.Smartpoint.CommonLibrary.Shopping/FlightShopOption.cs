// Stand-in for the host's flight shopping option: the itinerary options (each a list of segment groups), its
// fare quote and the search it came from.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.CommonLibrary.Shopping
{
    public class FlightShopOption
    {
        /// <summary>An option for a priced itinerary: its segments are the option's one itinerary.</summary>
        public FlightShopOption(LowCostFareSearch originalSearchParameters, AirfareQuote fareQuote, object fareDetails, Collection<AirSegment> segments, string optionKey, bool isFareQuote)
        {
            OriginalSearchParameters = originalSearchParameters;
            FareQuote = fareQuote;
            GetItineraryOptions.Add(new List<List<AirSegment>> { segments.ToList() });
        }

        public List<List<List<AirSegment>>> GetItineraryOptions { get; set; } = new List<List<List<AirSegment>>>();

        public AirfareQuote FareQuote { get; set; }

        public LowCostFareSearch OriginalSearchParameters { get; set; }
    }
}
