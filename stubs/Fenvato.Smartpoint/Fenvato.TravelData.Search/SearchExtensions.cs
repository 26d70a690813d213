// Stand-in for the host's search extensions: the destination of a fare search.
using System.Linq;

namespace Fenvato.TravelData.Search
{
    public static class SearchExtensions
    {
        /// <summary>The destination of the first leg of the search.</summary>
        public static string GetDestination(this LowCostFareSearch search) => search.Routing.First().Destination.Code;
    }
}
