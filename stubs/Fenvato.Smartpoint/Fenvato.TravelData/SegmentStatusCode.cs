// Stand-in for the host's segment status codes: a code that reads as its text.
namespace Fenvato.TravelData
{
    public class SegmentStatusCode
    {
        public static readonly SegmentStatusCode Confirmed = new SegmentStatusCode("HK");
        public static readonly SegmentStatusCode ConfirmedtoChange = new SegmentStatusCode("TK");
        public static readonly SegmentStatusCode UnableToSell = new SegmentStatusCode("UN");
        public static readonly SegmentStatusCode OpenForSale = new SegmentStatusCode("OS");

        public SegmentStatusCode(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public override string ToString() => Code;
    }
}
