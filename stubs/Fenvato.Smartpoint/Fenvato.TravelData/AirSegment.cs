// Stand-in for the host's air segment model.
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class AirSegment
    {
        public Carrier Carrier { get; set; }
        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public string Equipment { get; set; }
        public FlightStatus FlightStatus { get; set; }
        public bool IsSponsoredFlight { get; set; }
        public ReadOnlyCollection<AirBookingClass> BookingClassAvailability { get; set; }
    }

    public class Carrier
    {
        public string Code { get; set; }
    }

    public class AirBookingClass
    {
        public string Code { get; set; }
        public int Seats { get; set; }
    }

    public enum FlightStatus
    {
        UseAvailability,
        Cancelled
    }
}
