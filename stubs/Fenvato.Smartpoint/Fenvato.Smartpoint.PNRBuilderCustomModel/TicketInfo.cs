// Stand-in for the host's ticket model of the current PNR.
using System.Collections.Generic;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.PNRBuilderCustomModel
{
    public class TicketInfo
    {
        public string TicketNumer { get; set; }
        public string InvoiceNumber { get; set; }
        public string PlatingCarrier { get; set; }
        public string VendorLocator { get; set; }
        public string TotalAmount { get; set; }
        public string TicketingPCC { get; set; }
        public string Endorsement1 { get; set; }
        public string FOPType { get; set; }
        public string Vendor { get; set; }
        public string CardNumber { get; set; }
        public string CardHolderName { get; set; }
        public string Expiry { get; set; }
        public string IssueDate { get; set; }
        public string TourCode { get; set; }
        public List<Segment> AirSegments { get; set; }
    }
}
