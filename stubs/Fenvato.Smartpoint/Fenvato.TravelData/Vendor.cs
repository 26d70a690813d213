// Stand-in for the host's travel vendor models (a vendor and an airline).
namespace Fenvato.TravelData
{
    public class Vendor
    {
        public string Code { get; set; }
    }

    public class AirVendor : Vendor
    {
        public AirVendor(string code)
        {
            Code = code;
        }
    }
}
