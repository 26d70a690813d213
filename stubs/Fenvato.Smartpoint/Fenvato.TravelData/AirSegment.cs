// Stand-in for the host's booking segment models: a segment of a booking file, an air segment and an open air segment.
using System;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class AirSegment : Segment, ICloneable
    {
        public string SegmentStatusCode { get; set; }

        public object Clone() => MemberwiseClone();

        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public ClassOfService ClassOfService { get; set; }
        public Carrier Carrier { get; set; }

        public bool FlightHaveBeenFlown { get; set; }

        /// <summary>The airline-direct (NDC) content indicator of the segment.</summary>
        public string AirNDCInd { get; set; }

        public SegmentStatusCode GetAirNDCInd() => new SegmentStatusCode(AirNDCInd);
        public FlightStatus FlightStatus { get; set; }
        public bool IsSponsoredFlight { get; set; }
        public ReadOnlyCollection<AirBookingClass> BookingClassAvailability { get; set; }
        public Carrier OperatedBy { get; set; }
        public int FlightNumber { get; set; }
        public string BookingClass { get; set; }
        public string OriginTerminal { get; set; }
        public string DestinationTerminal { get; set; }
        public TimeSpan Duration { get; set; }
        public Equipment EquipmentType { get; set; }
        public int NumberOfSeats { get; set; }
        public string FareBasis { get; set; }
        public string FactoryProviderCode { get; set; }
        public string Id { get; set; }
        public string ProviderCode { get; set; }
        public string OperatingFlightName { get; set; }
        public AirSegment ConnectingFromSegment { get; private set; }
        public AirSegment ConnectingToSegment { get; private set; }

        public void SetSegmentNumber(int segmentNumber) => SegmentNumber = segmentNumber;

        /// <summary>The segment as a sell line shows it: carrier, flight, class, date, route (e.g. "BA 117 Y 12JAN LHRJFK").</summary>
        public override string ToString() =>
            $"{Carrier?.Code} {FlightNumber} {BookingClass} {StartDateTime.ToString("ddMMMHHmm", System.Globalization.CultureInfo.InvariantCulture).ToUpperInvariant()} {Origin?.Code}{Destination?.Code}";
    }

    public class OpenAirSegment : Segment
    {
        public Carrier Carrier { get; set; }
    }

    public class Equipment
    {
        public string Code { get; set; }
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
        Cancelled,
        None
    }
}
