// Stand-in for the host's policy indicators of a result line: the client, agency and traveller rankings.
using System.Linq;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.PolicyGateway.Models.Highlighting;

namespace Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels
{
    public class PolicyIndicatorViewModel : SimpleViewModelBase
    {
        public bool IsPolicyIndicatorVisible { get; set; } = true;

        public string LineIndent { get; set; } = string.Empty;

        public HighlightingRankingRuleModel ClientPolicy { get; private set; }

        public HighlightingRankingRuleModel AgencyPolicy { get; private set; }

        public HighlightingRankingRuleModel TravellerPolicy { get; private set; }

        /// <summary>What the line shows: each target's rank, "-" where none is ranked; nothing when hidden or not loaded.</summary>
        public string Indicators => IsPolicyIndicatorVisible && ClientPolicy != null
            ? LineIndent + string.Join(" ", new[] { ClientPolicy, AgencyPolicy, TravellerPolicy }.Select(p => p.Status == RankingStatus.Ranked ? p.Rank.ToString() : "-"))
            : string.Empty;

        public void LoadPolicyIndicators(HighlightingRankingRuleModel client, HighlightingRankingRuleModel agency, HighlightingRankingRuleModel traveller)
        {
            ClientPolicy = client;
            AgencyPolicy = agency;
            TravellerPolicy = traveller;
            OnPropertyChanged(nameof(Indicators));
        }
    }
}
