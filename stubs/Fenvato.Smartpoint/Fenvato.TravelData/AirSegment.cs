// Stand-in for the host's air segment model.
using System;

namespace Fenvato.TravelData
{
    public class AirSegment : ICloneable
    {
        public string SegmentStatusCode { get; set; }

        public object Clone() => MemberwiseClone();

        public IataLocation Origin { get; set; }
        public IataLocation Destination { get; set; }
        public DateTime EndDateTime { get; set; }
        public ClassOfService ClassOfService { get; set; }
        public Carrier Carrier { get; set; }
    }
}
