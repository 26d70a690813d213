/*
 * Extension methods that pick out a booking file's air segments not yet flown.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.Helpers.Extensions;
using Fenvato.TravelData;

namespace SmartButtons.Classes
{
    internal static class AirSegmentExtensions
    {
        public static bool AnyNonFlownAirSegments(this BookingFile bookingFile)
        {
            // A null booking file or segment list gives a null result, which the == true
            // comparison turns into false.
            return bookingFile?.AirSegments?.Any(s => !s.FlightHaveBeenFlown) == true;
        }

        internal static ReadOnlyCollection<AirSegment> NonFlownAirSegments(this BookingFile bookingFile)
        {
            // Gives null, not an empty collection, when the booking file or its segments are null.
            return bookingFile?.AirSegments?.Where(s => !s.FlightHaveBeenFlown).ToReadOnlyCollection();
        }
    }
}
