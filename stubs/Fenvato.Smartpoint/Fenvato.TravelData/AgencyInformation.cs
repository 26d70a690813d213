// Stand-in for the host's agency (branch) information of the signed-on agent.
namespace Fenvato.TravelData
{
    public class AgencyInformation
    {
        public string Identifier { get; set; }
        public string AgencyAccountNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string IsoCountryCode { get; set; }
        public AAAandAATInformation AAAandAATInformation { get; set; } = new AAAandAATInformation();
    }

    public class AAAandAATInformation
    {
        public string GraphicalAdsInd { get; set; } = string.Empty;
        public bool GraphicalAdsIndicator { get; set; }
        public string HotelBookerOptimizationIndicator { get; set; }
        public string NALAccCode { get; set; }
        public string MulNATAccCode { get; set; }
    }
}
