// Stand-in for the host's Apollo shopping helper: the fare filings of a booking file that cover segments of an itinerary.
using System.Collections.Generic;
using System.Linq;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.Air
{
    public class ApolloShoppingHelper
    {
        public static ApolloShoppingHelper Instance { get; } = new ApolloShoppingHelper();

        public List<int> GetFiledFaresInConflict(BookingFile bookingFile, List<AirSegment> itinerary)
        {
            var numbers = itinerary.Select(s => s.SegmentNumber).ToList();
            return (bookingFile?.FiledFares ?? new List<AirFiledFareQuote>()).Where(f => f.SegmentNumbers.Any(numbers.Contains)).Select(f => f.Number).ToList();
        }
    }
}
