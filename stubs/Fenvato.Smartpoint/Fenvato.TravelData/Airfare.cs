// Stand-in for the host's fare models: a fare of one passenger type, its fare components, the priced journey and filed fares.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class Airfare
    {
        /// <summary>The content provider's own data of the fare (a content broker ExtraDataContainer).</summary>
        public object ExtraDataContainer { get; set; }
        public string SpecificPassengerTypeCode { get; set; }
        public PassengerType PassengerType { get; set; }
        public PassengerType RequestedPassengerType { get; set; }
        public Collection<Person> Passengers { get; set; } = new Collection<Person>();
        public int NumberOfPassengers { get; set; }
        public bool PrivateFareQuoted { get; set; }
        public bool Category35FareQuoted { get; set; }
        public Collection<AirfareComponent> FareComponents { get; set; } = new Collection<AirfareComponent>();
        public double TotalAmount { get; set; }
        public string TotalAmountCurrency { get; set; }
        public int TotalAmountDecimalPlaces { get; set; }
        public double TaxAmount { get; set; }
        public double BaseAmount { get; set; }
        public double EquivalentAmount { get; set; }
        public string EquivalentAmountCurrency { get; set; }
        public List<string> Information { get; set; } = new List<string>();
        public GrandFeeTotalInfo GrandFeeTotalInfo { get; set; }
        public string FareConstruction { get; set; }
    }

    public class GrandFeeTotalInfo
    {
        public double Total { get; set; }
    }

    public class AirfareComponent
    {
        public IataLocation StartLocation { get; set; }
        public IataLocation EndLocation { get; set; }
        public string FareBasis { get; set; }
        public bool PrivateFareQuoted { get; set; }
        public bool NetFareQuoted { get; set; }
        public string AccountCode { get; set; }
        public FareInfo FareInfo { get; set; } = new FareInfo();
        public List<string> FareRules { get; set; }
    }

    public class FareInfo
    {
        public string FareCategory { get; set; }
        public string FareFamily { get; set; }
        public string FareRuleKey { get; set; }
    }

    /// <summary>One priced journey (origin to destination) and the solutions that travel it.</summary>
    public class AirOriginDestination
    {
        public ReadOnlyCollection<AirSolution> Solutions { get; set; } = new ReadOnlyCollection<AirSolution>(new AirSolution[0]);
    }

    public class AirSolution
    {
        public ReadOnlyCollection<AirSegment> Segments { get; set; } = new ReadOnlyCollection<AirSegment>(new AirSegment[0]);
    }

    public class Amount
    {
        public double Value { get; set; }
        public string Currency { get; set; }
    }

}
