// Stand-in for the host's fare search request: the routing of a fare shop search, the segments and passengers
// to price, the fare sources and where to price them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenvato.TravelData.Search
{
    public class AirfareSearchCriteria
    {
        public Collection<Person> Passengers { get; set; } = new Collection<Person>();

        /// <summary>A copy of the request with its own passenger list and routing.</summary>
        public virtual object Clone()
        {
            var copy = (AirfareSearchCriteria)MemberwiseClone();
            copy.Passengers = new Collection<Person>(Passengers.ToList());
            return copy;
        }
    }

    public class LowCostFareSearch : AirfareSearchCriteria
    {
        public Collection<AirAvailabilitySearch> Routing { get; set; } = new Collection<AirAvailabilitySearch>();
        public bool IncludeAgencyPrivateFares { get; set; }
        public bool IncludeAirlinePrivateFares { get; set; }
        public string PrivateFarePcc { get; set; }
        public ClassOfService PreferredClassOfService { get; set; }
        public Dictionary<int, ClassOfService> PreferredClassOfServicePerSector { get; set; } = new Dictionary<int, ClassOfService>();
        public Collection<AirSegment> AirSegments { get; set; } = new Collection<AirSegment>();

        public override object Clone()
        {
            var copy = (LowCostFareSearch)base.Clone();
            copy.Routing = new Collection<AirAvailabilitySearch>(Routing.ToList());
            return copy;
        }
    }
}
