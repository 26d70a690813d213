/*
 * Extends ShoppingSegmentHelper for one air segment with a policy indicator and a risk indicator
 * view model. The constructor picks one of three outcomes. When policy is disabled, both
 * indicators are hidden. When policy is enabled and the risk list is non-empty, risks are loaded
 * and the policy indicator is hidden. Otherwise client, agency and traveller preferences are
 * loaded into the policy indicator. Each indicator's indent is three spaces for a segment with a
 * flight status and one space otherwise.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers
{
    public class PolicyShoppingSegmentHelper : ShoppingSegmentHelper, INotifyPropertyChanged
    {
        private bool isBestBuyDisplayed;
        private PolicyIndicatorViewModel policyIndicatorsViewModel;
        private RiskIndicatorViewModel riskIndicatorsViewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public PolicyShoppingSegmentHelper(AirSegment segment,
                                           int itemNumber,
                                           bool isBestBuyDisplay,
                                           Dictionary<string, HighlightingRankingRuleModel> policiesApplied,
                                           List<HighlightingWarningRuleModel> risksRelated,
                                           bool isPolicyEnabled)
            : base(segment, itemNumber)
        {
            // Both view models must exist before the enable or disable step, because those methods
            // use them through the properties.
            isBestBuyDisplayed = isBestBuyDisplay;
            policyIndicatorsViewModel = new PolicyIndicatorViewModel();
            riskIndicatorsViewModel = new RiskIndicatorViewModel();

            // The early return keeps DisablePolicyIntegration from running after the enable path.
            if (isPolicyEnabled)
            {
                EnablePolicyIntegration(policiesApplied, risksRelated);
                return;
            }
            DisablePolicyIntegration();
        }

        public bool IsBestBuyDisplayed
        {
            get { return isBestBuyDisplayed; }
            // Unlike the change-checked setters in CustomFamilyHelper, this setter raises
            // PropertyChanged even when the value is unchanged. The two view-model setters below
            // behave the same way.
            set
            {
                isBestBuyDisplayed = value;
                NotifyPropertyChanged("IsBestBuyDisplayed");
            }
        }

        public PolicyIndicatorViewModel PolicyIndicatorViewModel
        {
            get { return policyIndicatorsViewModel; }
            set
            {
                policyIndicatorsViewModel = value;
                NotifyPropertyChanged("PolicyIndicatorViewModel");
            }
        }

        public RiskIndicatorViewModel RiskIndicatorViewModel
        {
            get { return riskIndicatorsViewModel; }
            set
            {
                riskIndicatorsViewModel = value;
                NotifyPropertyChanged("RiskIndicatorViewModel");
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// For each of the three targets, the matching dictionary entry is used if present. A
        /// missing target gets a fresh model with Status None and a trace naming that target and
        /// the segment's carrier code. A null dictionary gives all three None with a single trace.
        /// Either way, all three are passed to LoadPolicyIndicators.
        /// </summary>
        private void SetPolicyPreference(Dictionary<string, HighlightingRankingRuleModel> policiesApplied)
        {
            var clientPreference = new HighlightingRankingRuleModel();
            var agentPreference = new HighlightingRankingRuleModel();
            var travellerPreference = new HighlightingRankingRuleModel();
            if (policiesApplied != null)
            {
                // The risk indicator is hidden only when the dictionary is non-null. On the null
                // path its visibility is left as it was.
                RiskIndicatorViewModel.IsRiskIndicatorVisible = false;
                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_CLIENT_TARGET))
                {
                    clientPreference =
                        policiesApplied[NonLocalizableResources.POLICY_CLIENT_TARGET];
                }
                else
                {
                    clientPreference.Status = RankingStatus.None;
                    Tracing.LogInformation(NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND, NonLocalizableResources.POLICY_CLIENT_TARGET, Segment.Carrier.Code));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_AGENCY_TARGET))
                {
                    agentPreference =
                        policiesApplied[NonLocalizableResources.POLICY_AGENCY_TARGET];
                }
                else
                {
                    agentPreference.Status = RankingStatus.None;
                    Tracing.LogInformation(NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND, NonLocalizableResources.POLICY_AGENCY_TARGET, Segment.Carrier.Code));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_TRAVELLER_TARGET))
                {
                    travellerPreference =
                        policiesApplied[NonLocalizableResources.POLICY_TRAVELLER_TARGET];
                }
                else
                {
                    travellerPreference.Status = RankingStatus.None;
                    Tracing.LogInformation(NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND, NonLocalizableResources.POLICY_TRAVELLER_TARGET, Segment.Carrier.Code));
                }
            }
            else
            {
                clientPreference.Status = RankingStatus.None;
                agentPreference.Status = RankingStatus.None;
                travellerPreference.Status = RankingStatus.None;
                Tracing.LogInformation(NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND, "Client, Agent and Traveller", Segment.Carrier.Code));
            }
            PolicyIndicatorViewModel.LoadPolicyIndicators(clientPreference, agentPreference, travellerPreference);
        }

        private void SetPolicyPosition()
        {
            // Example: FlightStatus.None gives an indent of " ", while any other status gives "
            // ".
            var spaces = Segment.FlightStatus != FlightStatus.None ? 3 : 1;
            PolicyIndicatorViewModel.LineIndent = string.Empty.PadLeft(spaces, ' ');
        }

        private void SetRiskInformation(List<HighlightingWarningRuleModel> risksRelated)
        {
            // Showing risks hides the policy indicator, so only one indicator is visible.
            PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
            RiskIndicatorViewModel.LoadRiskIndicator(risksRelated);
        }

        private void SetRiskPosition()
        {
            var spaces = Segment.FlightStatus != FlightStatus.None ? 3 : 1;
            // Produces the same indent width as SetPolicyPosition.
            RiskIndicatorViewModel.LineIndent = new string(' ', spaces);
        }

        private void DisablePolicyIntegration()
        {
            RiskIndicatorViewModel.IsRiskIndicatorVisible = false;
            PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
        }

        private void EnablePolicyIntegration(Dictionary<string, HighlightingRankingRuleModel> policiesApplied,
            List<HighlightingWarningRuleModel> risksRelated)
        {
            // Risks win: a non-empty list takes the risk path and the policies are ignored. A null
            // or empty list falls through to the policy path, where the indent is set before the
            // preferences load.
            if (risksRelated != null && risksRelated.Any())
            {
                SetRiskInformation(risksRelated);
                SetRiskPosition();
                return;
            }
            SetPolicyPosition();
            SetPolicyPreference(policiesApplied);
        }
    }
}
