// Stand-in for the host's fare shopping response: one priced itinerary option.
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class LowCostFareResponse
    {
        public Collection<AirSegment> AllAirSegments { get; set; }
    }
}
