// Stand-in for the content broker's rail station: a location with the rail supplier's own code and its hub.
using Fenvato.TravelData;

namespace Fenvato.TravelData.ContentBroker.Models.Rail
{
    public class IATALocationWithSupplierInfo : IataLocation
    {
        public string SupplierCode { get; set; }
        public string HubCode { get; set; }
    }
}
