// Stand-in for the Policy Gateway's highlighting rules: policy rankings per vendor and level, and risk warnings.
using System.Collections.Generic;

namespace Fenvato.PolicyGateway.Models.Highlighting
{
    public class HighlightingRuleModel
    {
        public string VendorCode { get; set; }
    }

    public class HighlightingRankingRuleModel : HighlightingRuleModel
    {
        /// <summary>Whose policy it is (client, agency or traveller).</summary>
        public string Level { get; set; }
        public RankingStatus Status { get; set; }
        public int Rank { get; set; }
    }

    public class HighlightingWarningRuleModel : HighlightingRuleModel
    {
        public WarningStatus Status { get; set; }
        public string CityCode { get; set; }
        public string CountryCode { get; set; }
        public List<string> AssociatedAirports { get; set; } = new List<string>();
        public string Message { get; set; }
    }

    /// <summary>A ranking's status: Ranked where the gateway ranked the vendor, the others where no policy applies.</summary>
    public enum RankingStatus
    {
        None,
        Default,
        NO_DATA,
        NotFound,
        Ranked
    }

    public enum WarningStatus
    {
        Active,
        None,
        Inactive,
        Suppressed
    }
}
