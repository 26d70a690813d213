// Stand-in for the host's booking segment model (base of air, hotel and car segments).
namespace Fenvato.TravelData
{
    public class Segment
    {
        public int SegmentNumber { get; set; }
    }
}
