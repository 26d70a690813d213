// Stand-in for the host's cryptic entry converter (an engine of the host): it reads no entry here, so a
// fare shop entry gives no search.
using System.Collections.ObjectModel;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.CrypticConverter
{
    public abstract class ConversionFactory
    {
        public virtual LowCostFareSearch GetLowFareSearch(string command, BookingFile bookingFile, out Collection<AirSegment> airSegments)
        {
            airSegments = new Collection<AirSegment>();
            return null;
        }
    }

    public class GalileoFactory : ConversionFactory
    {
    }
}
