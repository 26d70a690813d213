// Stand-in for the host's flight shopping option: the itinerary options (each a group of flight options, each a
// list of segments), its fare quote and the search it came from.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.CommonLibrary.Shopping
{
    public class FlightShopOption
    {
        public FlightShopOption()
        {
        }

        /// <summary>An option for a priced itinerary: its segments are the option's one itinerary.</summary>
        public FlightShopOption(LowCostFareSearch originalSearchParameters, AirfareQuote fareQuote, object fareDetails, Collection<AirSegment> segments, string optionKey, bool isFareQuote)
        {
            OriginalSearchParameters = originalSearchParameters;
            FareQuote = fareQuote;
            OptionKey = optionKey;
            GetItineraryOptions.Add(new FlightGroupCollection { new FlightOption(segments) });
        }

        public Collection<FlightGroupCollection> GetItineraryOptions { get; set; } = new Collection<FlightGroupCollection>();

        /// <summary>The journeys (outbound, return) of the option, each with its flight options.</summary>
        public Collection<FlightGroupCollection> GetLegs => GetItineraryOptions;

        public AirfareQuote FareQuote { get; set; }

        public LowCostFareSearch OriginalSearchParameters { get; set; }

        /// <summary>The provider's key of the option.</summary>
        public string OptionKey { get; set; }

        public string FactoryName { get; set; }

        public bool IsBestBuyOption { get; set; }

        public string Message { get; set; }

        public Carrier PlatingCarrier { get; set; }

        /// <summary>The segments of the booking that the option would replace.</summary>
        public Collection<AirSegment> ExistingItinerary { get; set; } = new Collection<AirSegment>();
    }

    /// <summary>The flight options of one journey.</summary>
    public class FlightGroupCollection : Collection<FlightOption>
    {
    }

    /// <summary>The segments of one flight option.</summary>
    public class FlightOption : Collection<AirSegment>
    {
        public FlightOption()
        {
        }

        public FlightOption(IEnumerable<AirSegment> segments) : base(segments.ToList())
        {
        }
    }
}
