// Stand-in for the host's air segment model.
using System;

namespace Fenvato.TravelData
{
    public class AirSegment : Segment
    {
        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public ClassOfService ClassOfService { get; set; }
        public Carrier Carrier { get; set; }

        /// <summary>The segment's status code as the reservation system shows it.</summary>
        public string SegmentStatusCode { get; set; }

        public bool FlightHaveBeenFlown { get; set; }

        /// <summary>The airline-direct (NDC) content indicator of the segment.</summary>
        public string AirNDCInd { get; set; }

        public SegmentStatusCode GetAirNDCInd() => new SegmentStatusCode(AirNDCInd);
    }
}
