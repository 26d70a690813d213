// Stand-in for the host's air segment model.
using System;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class AirSegment
    {
        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public DateTime EndDateTime { get; set; }
        public ClassOfService ClassOfService { get; set; }
        public Carrier Carrier { get; set; }
        public string Equipment { get; set; }
        public FlightStatus FlightStatus { get; set; }
        public bool IsSponsoredFlight { get; set; }
        public ReadOnlyCollection<AirBookingClass> BookingClassAvailability { get; set; }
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
