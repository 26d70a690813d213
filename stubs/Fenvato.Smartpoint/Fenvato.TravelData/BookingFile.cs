// Stand-in for the host's booking file model and its segments.
using System.Collections.Generic;

namespace Fenvato.TravelData
{
    public class BookingFile
    {
        public List<Segment> Segments { get; } = new List<Segment>();
    }

    public class Segment
    {
        public int SegmentNumber { get; set; }
    }
}
