// Stand-in for the host's travel vendor models (a vendor and an air or rail vendor).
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

    /// <summary>A vendor of air or rail travel: a carrier, a rail vendor of a search.</summary>
    public class AirVendor : Vendor
    {
        public AirVendor()
        {
        }

        public AirVendor(string code)
        {
            Code = code;
        }

        public string Name { get; set; }

        public string ShortName { get; set; }
    }
}
