// Stand-in for the host's advertisement model: one ad as the ad service returns it.
using System;

namespace Fenvato.TravelData.Advertisement
{
    public class AdInfo
    {
        public string Name { get; set; }
        public string Content { get; set; }
        public string ExtUrl { get; set; }
        public string Status { get; set; }
        public string Rate { get; set; }
        public string CurrencyCode { get; set; }
        public string AdRcbCarrier { get; set; }
        public string AdRcbButtonText { get; set; }
        public string ClickUrl { get; set; }
        public string BookUrl { get; set; }
        public string CancelUrl { get; set; }
        public string BannerClickUrl { get; set; }
        public string VendorType { get; set; }
        public string BookVendorTypeFlag { get; set; }
        public string PropertyCode { get; set; }
        public DateTime PromoDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string OrgCity { get; set; }
        public string DesCity { get; set; }
        public string Airline { get; set; }
        public string FlightNumber { get; set; }
        public string ClassOfService { get; set; }
        public string ChainCode { get; set; }
        public string RateCode { get; set; }
        public string VehicleCode { get; set; }
        public string NoInParty { get; set; }
        public string CarPickupTime { get; set; }
        public string CarDropTime { get; set; }
    }
}
