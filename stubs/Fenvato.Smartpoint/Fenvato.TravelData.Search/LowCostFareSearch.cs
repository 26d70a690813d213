// Stand-in for the host's fare search request: the segments and passengers to price and where to price them,
// and the routing of a fare shop search.
using System.Collections.ObjectModel;

namespace Fenvato.TravelData.Search
{
    public class LowCostFareSearch
    {
        public Collection<AirAvailabilitySearch> Routing { get; set; } = new Collection<AirAvailabilitySearch>();

        public Collection<AirSegment> AirSegments { get; set; } = new Collection<AirSegment>();

        public Collection<Person> Passengers { get; set; } = new Collection<Person>();

        public string PrivateFarePcc { get; set; }

        public ClassOfService PreferredClassOfService { get; set; }
    }
}
