// Stand-in for the host's ad service request data (the criteria of one ad request) and its enums.
using System;

namespace Fenvato.TravelData.Advertisement
{
    public enum UserType
    {
        Agency,
        Traveler
    }

    public enum MonthType
    {
        Item01, Item02, Item03, Item04, Item05, Item06, Item07, Item08, Item09, Item10, Item11, Item12
    }

    public enum DayOfWeekType
    {
        MON, TUE, WED, THU, FRI, SAT, SUN,
        Mon = MON
    }

    /// <summary>Ad request types; the tracking callers name the click, banner and booking requests in two ways.</summary>
    public enum RequestTypeValue
    {
        Search,
        Impression,
        Click,
        Book,
        BannerClick,
        Exit,
        ClicKURL = Click,
        BannerUrl = BannerClick,
        Booking = Book
    }

    public class AdDataInfoType
    {
        public string Billable { get; set; }
        public string ClassOfService { get; set; }
        public string DesCity { get; set; }
        public string MultiAds { get; set; }
        public string NoInParty { get; set; }
        public string OrgCity { get; set; }
        public string OrgSystem { get; set; }
        public string ParamStyle { get; set; }
        public string Platform { get; set; }
        public string PoSAreaCd { get; set; }
        public string PosCity { get; set; }
        public string PosCountry { get; set; }
        public string PosIATA { get; set; }
        public string PosLnIATA { get; set; }
        public string PosPCC { get; set; }
        public string PosStateProv { get; set; }
        public string PosZip { get; set; }
        public string SysName { get; set; }
        public string SysTime { get; set; }
        public string Time { get; set; }
        public string UniqueAds { get; set; }
        public string Vendor { get; set; }
        public string VendorType { get; set; }
        public string ClickUrl { get; set; }
        public string BookUrl { get; set; }
        public string CancelUrl { get; set; }
        public string BannerClickUrl { get; set; }
        public UserType UserType { get; set; }
        public string Airline { get; set; }
        public string ChainCode { get; set; }
        public string FlightNumber { get; set; }
        public string Country { get; set; }
        public string NatAcct { get; set; }
        public string MnaAcct { get; set; }
        public string PropertyCode { get; set; }
        public string VehicleCode { get; set; }
        public string RAC { get; set; }
        public string RateCategory { get; set; }
        public DateTime ReturnDate { get; set; }
        public bool ReturnDateSpecified { get; set; }
        public DateTime DepartureDate { get; set; }
        public bool DepartureDateSpecified { get; set; }
        public DateTime Date { get; set; }
        public bool DateSpecified { get; set; }
        public DateTime SysDate { get; set; }
        public bool SysDateSpecified { get; set; }
        public string TransType { get; set; }
        public DateTime PromoDate { get; set; }
        public bool PromoDateSpecified { get; set; }
        public MonthType PromoMonth { get; set; }
        public bool PromoMonthSpecified { get; set; }
        public DayOfWeekType PromoDay { get; set; }
        public bool PromoDaySpecified { get; set; }
        public string Tile { get; set; }
        public string Client { get; set; }
        public string Version { get; set; }
    }
}
