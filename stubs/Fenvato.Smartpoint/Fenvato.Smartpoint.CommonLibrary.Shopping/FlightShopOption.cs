// Stand-in for the host's flight shopping option: the itinerary options (each a list of segment groups) and its fare quote.
using System.Collections.Generic;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.CommonLibrary.Shopping
{
    public class FlightShopOption
    {
        public List<List<List<AirSegment>>> GetItineraryOptions { get; set; } = new List<List<List<AirSegment>>>();

        public AirfareQuote FareQuote { get; set; }
    }
}
