// Stand-in for the Policy Gateway's request: the itinerary, reservation system, booking date and client files.
using System;
using System.Collections.Generic;
using Fenvato.TravelData;

namespace Fenvato.PolicyGateway.Models
{
    public class PolicyRequestModel
    {
        public Gds GdsCode { get; set; }
        public List<RoutingModel> Itinerary { get; set; }
        public DateTime BookingDate { get; set; }
        public string BARIdentifier { get; set; }
        public string PARIdentifier { get; set; }
    }

    public class RoutingModel
    {
        public string OriginCode { get; set; }
        public string DestinationCode { get; set; }
        public DateTime DepartureDate { get; set; }
    }
}
