// Stand-in for the host's air segment model.
using System;

namespace Fenvato.TravelData
{
    public class AirSegment : Segment
    {
        public AirSegment()
        {
        }

        public AirSegment(AirVendor carrier, int flightNumber, IataLocation origin, IataLocation destination, string bookingClass,
            DateTime start, DateTime end, AirSegmentRequestStatus status, BookingFile bookingFile)
        {
            Carrier = carrier;
            FlightNumber = flightNumber;
            Origin = origin;
            Destination = destination;
            BookingClass = bookingClass;
            StartDateTime = start;
            EndDateTime = end;
            RequestStatus = status;
        }

        public AirVendor Carrier { get; set; }
        public int FlightNumber { get; set; }
        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public string BookingClass { get; set; }
        public AirSegmentRequestStatus RequestStatus { get; set; }
        public string SegmentStatusCode { get; set; }
        public int NumberOfSeats { get; set; }
        public bool FlightHaveBeenFlown { get; set; }

        public override string ToString() => $"{Carrier}{FlightNumber} {Origin}{Destination} {StartDateTime:ddMMM}";
    }
}
