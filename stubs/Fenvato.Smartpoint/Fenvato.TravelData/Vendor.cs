// Stand-in for the host's travel vendor models (a vendor and an airline).
namespace Fenvato.TravelData
{
    public class Vendor
    {
        public Vendor()
        {
        }

        public Vendor(string code)
        {
            Code = code;
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }

        public override string ToString() => Code;
    }

    public class AirVendor : Vendor
    {
        public AirVendor(string code)
        {
            Code = code;
        }
    }
}
