// Stand-in for the host's documentation helper: a fare search narrowed to the given segments and passengers.
using System.Collections.ObjectModel;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.DocumentationLibrary
{
    public static class DocumentationHelper
    {
        public static LowCostFareSearch ConvertToLowCostFareSearch(this LowCostFareSearch search, Collection<AirSegment> segments, Collection<Person> passengers) =>
            new LowCostFareSearch
            {
                AirSegments = segments,
                Passengers = passengers,
                PrivateFarePcc = search.PrivateFarePcc,
                PreferredClassOfService = search.PreferredClassOfService
            };
    }
}
