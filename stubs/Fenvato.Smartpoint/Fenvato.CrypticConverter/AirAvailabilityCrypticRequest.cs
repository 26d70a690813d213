// Stand-in for the host's cryptic converter: an air availability entry converted to its search.
using Fenvato.TravelData.Search;

namespace Fenvato.CrypticConverter
{
    public class AirAvailabilityCrypticRequest
    {
        public AirAvailabilitySearch SearchRequest { get; set; }
    }
}
