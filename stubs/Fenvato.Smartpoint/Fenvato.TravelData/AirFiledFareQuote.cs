// Stand-in for the host's filed fare models.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class AirFiledFareQuote
    {
        public int Number { get; set; }
        public Carrier PlatingCarrier { get; set; }
        public List<AdditionalPassengerInformation> AdditionalPassengerInformation { get; set; }
        public List<int> SegmentNumbers { get; set; } = new List<int>();
        public List<AirFiledFare> Fares { get; set; } = new List<AirFiledFare>();
        public ReadOnlyCollection<Segment> Segments { get; set; } = new ReadOnlyCollection<Segment>(new Segment[0]);
    }

    public class AdditionalPassengerInformation
    {
        public Person Passenger { get; set; }
    }

    public class AirFiledFare
    {
        public string FareConstruction { get; set; }
        public double TotalAmount { get; set; }
        public string TotalAmountCurrency { get; set; }
        public double BaseAmount { get; set; }
        public double TaxAmount { get; set; }
        public List<AirTax> Taxes { get; set; }
    }

    public class AirTax
    {
        public string Code { get; set; }
        public double Amount { get; set; }
    }
}
