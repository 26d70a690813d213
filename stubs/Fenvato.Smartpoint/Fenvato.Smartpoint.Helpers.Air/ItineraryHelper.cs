// Stand-in for the host's itinerary helper: the order of the booking file's segments and whether a rebook
// changes the booked itinerary.
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Helpers.Air
{
    public class ItineraryHelper
    {
        public static ItineraryHelper Instance { get; } = new ItineraryHelper();

        /// <summary>Puts the booking file's air segments in date order with the host's reorder entry.</summary>
        public void ReorderItinerary(BookingFile bookingFile, GalileoFactory factory)
        {
            var order = bookingFile.AirSegments.OrderBy(s => s.StartDateTime).Select(s => s.SegmentNumber).ToList();
            if (!order.SequenceEqual(bookingFile.AirSegments.Select(s => s.SegmentNumber)))
            {
                factory.SendTerminalCommand("/0S" + string.Join(".", order));
            }
        }

        public bool RebookItineraryEqualsExistingItinerary(Collection<AirSegment> existing, Collection<AirSegment> rebook) =>
            existing.Select(s => s.ToString()).SequenceEqual(rebook.Select(s => s.ToString()));
    }
}
