// Stand-in for the host's fare shopping search: the routing of the search.
using System.Collections.ObjectModel;

namespace Fenvato.TravelData.Search
{
    public class LowCostFareSearch
    {
        public Collection<AirAvailabilitySearch> Routing { get; set; } = new Collection<AirAvailabilitySearch>();
    }
}
