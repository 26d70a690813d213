// Stand-in for the Policy Gateway's response: highlighting rules, messages for the agent and the provider's status.
using System.Collections.Generic;
using Fenvato.PolicyGateway.Models.Highlighting;

namespace Fenvato.PolicyGateway.Models
{
    public class PolicyResponseModel
    {
        public List<HighlightingRuleModel> HighlightingRulesCollection { get; set; } = new List<HighlightingRuleModel>();
        public List<PolicyMessageModel> MessagesCollection { get; set; } = new List<PolicyMessageModel>();
        public ProviderStatus HighlightingStatus { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class PolicyMessageModel
    {
        public string Message { get; set; }
    }

    /// <summary>The highlighting provider's status (the members the callers name).</summary>
    public enum ProviderStatus
    {
        NONE,
        APPLIED,
        Disabled,
        NotApplicable,
        Error,
        Fail,
        FatalError
    }
}
