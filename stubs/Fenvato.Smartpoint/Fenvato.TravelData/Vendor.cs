// Stand-in for the host's travel vendor models (a vendor and an air or rail vendor).
namespace Fenvato.TravelData
{
    public class Vendor
    {
        public string Code { get; set; }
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
