// Stand-in for the content broker's own data of a fare: tokens of the provider, flexibility, markup, fare remarks.
using System.Collections.Generic;
using Fenvato.TravelData;

namespace Fenvato.TravelData.ContentBroker.Models
{
    public class ExtraDataContainer
    {
        public TokenAry TokenAry { get; set; }
        public string Flexibility { get; set; }
        public string OriginalFlexibility { get; set; }
        public string FareId { get; set; }
        public bool IsRail { get; set; }
        public Markup Markup { get; set; }
        public List<FareRemark> FareRemarkAry { get; set; } = new List<FareRemark>();
        public List<AirfareQuote> AirFareQuotes { get; set; }
        public object PassengerAndCardsList { get; set; }
    }

    /// <summary>The provider's tokens that identify a fare.</summary>
    public class TokenAry
    {
        public string LowCostProvider { get; set; }
        public List<string> OnewayTokens { get; set; }
        public List<string> ReturnTokens { get; set; }
        public List<LowCostProviderToken> LowCostTokens { get; set; }
    }

    public class LowCostProviderToken
    {
        public string LccTokenName { get; set; }
        public string LccTokenValue { get; set; }
    }

    public class FareRemark
    {
        public string BookingClass { get; set; }
        public string Flexibility { get; set; }
        public List<string> TextAry { get; set; }
    }

    /// <summary>The agency's smart-fee markup of a fare.</summary>
    public class Markup
    {
        public string RuleId { get; set; }
        public double MarkupFare { get; set; }
        public double TotalMarkup { get; set; }
        public List<MarkupTaxData> MarkupTaxDataAry { get; set; }
    }

    public class MarkupTaxData
    {
        public double Amt { get; set; }
    }

    public class MixedFamilyCombination
    {
        public string Name { get; set; }
    }

    /// <summary>A prepaid flight pass of the traveller.</summary>
    public class PrePayModel
    {
        public string Name { get; set; }
    }

    public enum OperationType
    {
        SHOP,
        Availability,
        Modify,
        Start
    }

    /// <summary>The rail search panel's last operation.</summary>
    public class OperationModel
    {
        public OperationType Type { get; set; }
    }

    /// <summary>A change of a booked rail journey: what happens to each of its legs.</summary>
    public class ModifyOperationModel : OperationModel
    {
        public List<ModifyOperationDetailModel> OperationDetails { get; set; } = new List<ModifyOperationDetailModel>();
    }

    public class ModifyOperationDetailModel
    {
        public ModifyAction Action { get; set; }
        public System.DateTime NewDepartureDateTime { get; set; }
        public string NewOrigin { get; set; }
        public string NewDestination { get; set; }
    }

    public enum ModifyAction
    {
        Keep,
        Cancel,
        Exchange
    }
}
