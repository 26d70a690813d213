// Stand-in for the host's air segment model.
using System;

namespace Fenvato.TravelData
{
    public class AirSegment : Segment
    {
        public AirVendor Carrier { get; set; }

        public string Origin { get; set; }

        public string Destination { get; set; }

        public DateTime StartDateTime { get; set; }

        /// <summary>The segment's status code as the reservation system shows it.</summary>
        public string SegmentStatusCode { get; set; }

        public bool FlightHaveBeenFlown { get; set; }

        /// <summary>The airline-direct (NDC) content indicator of the segment.</summary>
        public string AirNDCInd { get; set; }

        public SegmentStatusCode GetAirNDCInd() => new SegmentStatusCode(AirNDCInd);
    }
}
