/*
 * Contract for a shopping option presented in the UI, holding display flags, selection state, the
 * host GDS, and per-segment policy data as maps keyed by string: risk warnings as lists and
 * applied ranking rules as nested maps. It also exposes read-only commands for selecting the
 * option and showing more flights with policies.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Interfaces
{
    public interface IShoppingOption
	{
		bool ShowFamilies { get; set; }

		bool ShowHighlighting { get; set; }

		bool IsShoppingOptionSelected { get; set; }

        bool IsPolicyIntegrationEnabled { get; set; }

		string ImagesFolderPath { get; set; }

		string OptionHeadingToolTip { get; set; }

		Gds Host { get; set; }

        Dictionary<string, List<HighlightingWarningRuleModel>> CurrentRisksRelatedPerSegment { get; set; }

        Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>> CurrentPoliciesAppliedPerSegment { get; set; }

		ICommand SetShopOptionAsSelectedCommand { get; }

		ICommand ShowMoreFlightsWithPoliciesCommand { get; }
	}
}
