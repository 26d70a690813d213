// Stand-in for the Policy Gateway's comparer of ranking rules: equal when vendor, level, status and rank are.
using System.Collections.Generic;
using Fenvato.PolicyGateway.Models.Highlighting;

namespace Fenvato.PolicyGateway.Comparers
{
    public class HighlightingRankingRuleComparer : IEqualityComparer<HighlightingRankingRuleModel>
    {
        public bool Equals(HighlightingRankingRuleModel x, HighlightingRankingRuleModel y) =>
            x.VendorCode == y.VendorCode && x.Level == y.Level && x.Status == y.Status && x.Rank == y.Rank;

        public int GetHashCode(HighlightingRankingRuleModel rule) => (rule.VendorCode + "|" + rule.Level).GetHashCode();
    }
}
