// Stand-in for the host's car rental models: an offer's segment, a vendor's location, a place and a response.
namespace Fenvato.TravelData
{
    public class CarRentalSegment
    {
        public Vendor Vendor { get; set; }
        public IataLocation Location { get; set; }
        public IataLocation DropLocation { get; set; }
        public string CarType { get; set; }

        public override string ToString() => $"{Vendor?.Code} {Location?.Code} {CarType}";
    }

    public class CarVendorLocation
    {
        public Vendor Vendor { get; set; }
        public IataLocation Location { get; set; }
    }

    public class Place
    {
        public string Name { get; set; }
    }

    public class CarAvailabilityResponse
    {
        public CarVendorLocation Location { get; set; }
    }
}
