// Stand-in for the host's booking segment model.
namespace Fenvato.TravelData
{
    public enum SegmentType
    {
        Air,
        Hotel,
        Car,
        Tur,
        Sur,
        HoldPassengerName,
        TicketingTimeLimit
    }

    public class Segment
    {
        public SegmentType SegmentType { get; set; }
        public int SegmentNumber { get; set; }
        public string Vendor { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }

        public string GetSegmentDescription() => $"{SegmentNumber} {Vendor} {Description}".Trim();
    }
}
