// Stand-in for the host's car rental models: a vendor's location, a place and a response.
namespace Fenvato.TravelData
{
    public class CarVendorLocation
    {
        public CarRentalVendor Vendor { get; set; }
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
