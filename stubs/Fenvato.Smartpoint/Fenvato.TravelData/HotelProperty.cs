// Stand-in for the host's hotel models: a property, a room and its rules.
namespace Fenvato.TravelData
{
    public class HotelProperty
    {
        public HotelChain Vendor { get; set; }
        public IataLocation Location { get; set; }
        public string Name { get; set; }

        public override string ToString() => Name;
    }

    public class HotelRoom
    {
        public string RateCode { get; set; }
    }

    public class HotelRules
    {
        public HotelProperty Property { get; set; }
        public HotelRoom Room { get; set; }
    }
}
