// Stand-in for the host's booking segment models: a segment of a booking file, an air segment and an open air segment.
using System;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class AirSegment : Segment
    {
        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public DateTime EndDateTime { get; set; }
        public ClassOfService ClassOfService { get; set; }
        public Carrier Carrier { get; set; }
        public FlightStatus FlightStatus { get; set; }
        public bool IsSponsoredFlight { get; set; }
        public ReadOnlyCollection<AirBookingClass> BookingClassAvailability { get; set; }
        public Carrier OperatedBy { get; set; }
        public int FlightNumber { get; set; }
        public string BookingClass { get; set; }
        public DateTime StartDateTime { get; set; }
        public string OriginTerminal { get; set; }
        public string DestinationTerminal { get; set; }
        public TimeSpan Duration { get; set; }
        public Equipment EquipmentType { get; set; }
        public int NumberOfSeats { get; set; }
    }

    public class OpenAirSegment : Segment
    {
        public Carrier Carrier { get; set; }
    }

    public class Equipment
    {
        public string Name { get; set; }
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
