// Stand-in for the host's air fare quote model: the fares per passenger type, the priced journeys and the totals.
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class AirfareQuote
    {
        public Collection<Airfare> Fares { get; set; } = new Collection<Airfare>();

        public ReadOnlyCollection<AirOriginDestination> OriginDestinations { get; set; } = new ReadOnlyCollection<AirOriginDestination>(new AirOriginDestination[0]);

        public double TotalFareAmount { get; set; }

        public string TotalFareCurrency { get; set; }

        public int TotalFareDecimalPlaces { get; set; }

        public double ApproximateTotal { get; set; }

        public string FactoryName { get; set; }

        public Collection<string> InformationMessages { get; set; } = new Collection<string>();
        /// <summary>What the pricing could not do (no fare, no tax information…).</summary>
        public Collection<string> ErrorMessages { get; } = new Collection<string>();
    }
}
