// Stand-in for the host's risk indicator of a result line: the risk warnings that apply to it.
using System.Collections.Generic;
using System.Linq;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.PolicyGateway.Models.Highlighting;

namespace Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels
{
    public class RiskIndicatorViewModel : SimpleViewModelBase
    {
        public bool IsRiskIndicatorVisible { get; set; } = true;

        public string LineIndent { get; set; } = string.Empty;

        public List<HighlightingWarningRuleModel> Risks { get; private set; } = new List<HighlightingWarningRuleModel>();

        /// <summary>What the line shows: the risks' messages; nothing when hidden or without risks.</summary>
        public string Indicator => IsRiskIndicatorVisible && Risks.Any() ? LineIndent + "RISK " + string.Join("; ", Risks.Select(r => r.Message)) : string.Empty;

        public void LoadRiskIndicator(List<HighlightingWarningRuleModel> risks)
        {
            Risks = risks;
            OnPropertyChanged(nameof(Indicator));
        }
    }
}
