/*
 * Builds the row view model for one car availability line and attaches policy and risk indicators
 * to it. The constructor creates a fresh indicator view model of each kind, then either hides both
 * or runs the policy path. On that path a non-empty risk list takes priority and shows only the
 * risk indicator. Otherwise the client, agency and traveller rankings are looked up in the policy
 * dictionary and handed to the policy indicator. Missing rankings are replaced with NotFound
 * placeholders and logged with the vendor code of the line's segment. All of this runs once, in
 * the constructor; later changes arrive only through the property setters.
 */
using CarAvailability.Module.Std.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels;
using Fenvato.Smartpoint.Plugins.CarAvailability.Models;
using Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.Views;
using Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Fenvato.Smartpoint.Helpers;
using Fenvato.PolicyGateway.Models.Highlighting;

namespace Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.ViewModels
{
    [ViewAttribute(ViewType = typeof(CarAvailabilityPolicyLineView))]
    public class CarAvailabilityPolicyLineViewModel : AvailabilityLineViewModel
    {
        /// <summary>
        /// Both backing fields are assigned directly in the constructor, so no change notification
        /// fires while the line is being built.
        /// </summary>
        private PolicyIndicatorViewModel policyIndicatorsViewModel;
        private RiskIndicatorViewModel riskIndicatorsViewModel;

        /// <summary>
        /// isPolicyEnabled picks the branch. When it is false, policiesApplied and risksRelated are
        /// ignored entirely, and either of them may be null.
        /// </summary>
        public CarAvailabilityPolicyLineViewModel(CarAvailabilityLineModel model,
                 Dictionary<string, HighlightingRankingRuleModel> policiesApplied,
                 List<HighlightingWarningRuleModel> risksRelated,
                 bool isPolicyEnabled) : base(model)
        {
            // Both indicators must exist before the branch below, because every helper reaches
            // them through the properties and would throw on a null instance.
            this.policyIndicatorsViewModel = new PolicyIndicatorViewModel();
            this.riskIndicatorsViewModel = new RiskIndicatorViewModel();

            if (isPolicyEnabled)
                EnablePolicyIntegration(policiesApplied, risksRelated);
            else
                DisablePolicyIntegration();
        }

        public PolicyIndicatorViewModel PolicyIndicatorViewModel
        {
            get
            {
                return this.policyIndicatorsViewModel;
            }
            // Replacing the whole indicator raises a change notification, so a bound view switches
            // to the new instance.
            set
            {
                this.policyIndicatorsViewModel = value;
                OnPropertyChanged("PolicyIndicatorViewModel");
            }
        }

        public RiskIndicatorViewModel RiskIndicatorViewModel
        {
            get
            {
                return this.riskIndicatorsViewModel;
            }
            set
            {
                this.riskIndicatorsViewModel = value;
                OnPropertyChanged("RiskIndicatorViewModel");
            }
        }

        /// <summary>
        /// Only hides the two indicators; nothing is loaded into either of them.
        /// </summary>
        private void DisablePolicyIntegration()
        {
            RiskIndicatorViewModel.IsRiskIndicatorVisible = false;
            PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
        }

        /// <summary>
        /// Risks and policies are exclusive here. Any risk hides the policy indicator, and rankings
        /// are looked up only when the risk list is null or empty. For example, one warning rule
        /// plus a full policy dictionary gives a visible risk indicator and a hidden, unloaded
        /// policy indicator.
        /// </summary>
        private void EnablePolicyIntegration(Dictionary<string, HighlightingRankingRuleModel> policiesApplied,
                                             List<HighlightingWarningRuleModel> risksRelated)
        {
            if (risksRelated != null && risksRelated.Any())
            {
                SetRiskInformation(risksRelated);
                SetRiskPosition();
            }
            else
            {
                SetPolicyPosition();
                SetPolicyPreference(policiesApplied);
            }
        }

        /// <summary>
        /// Always passes three non-null models to LoadPolicyIndicators: the dictionary's own
        /// instance for each key that is found, or a new placeholder with Status NotFound. With a
        /// null dictionary all three are placeholders and a single log entry names every target. In
        /// that case the risk indicator is left as constructed rather than explicitly hidden.
        /// </summary>
        private void SetPolicyPreference(Dictionary<string, HighlightingRankingRuleModel> policiesApplied)
        {
            var policyClient = new HighlightingRankingRuleModel();
            var policyAgency = new HighlightingRankingRuleModel();
            var policyTraveller = new HighlightingRankingRuleModel();

            if (policiesApplied != null)
            {
                // This path runs only when there are no risks, so the risk indicator is hidden
                // here.
                RiskIndicatorViewModel.IsRiskIndicatorVisible = false;

                // The unqualified NonLocalizableResources resolves through the using directive to
                // the Enterprise highlighting resources, which hold the target keys. The
                // Properties-qualified class is this module's own and supplies only the trace
                // header.
                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_CLIENT_TARGET))
                    policyClient = policiesApplied[NonLocalizableResources.POLICY_CLIENT_TARGET];
                else
                {
                    policyClient.Status = RankingStatus.NotFound;
                    // The inner format puts the target key and the vendor code into the not-found
                    // message. The outer format wraps that message with the agency name from
                    // settings.
                    Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER,
                                                    Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                    string.Format(Enterprise.Highlighting.Properties.NonLocalizableResources.INFO_NO_TARGET_FOUND,
                                                                                        (NonLocalizableResources.POLICY_CLIENT_TARGET),
                                                                                        Segment.Vendor.Code)));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_AGENCY_TARGET))
                    policyAgency = policiesApplied[NonLocalizableResources.POLICY_AGENCY_TARGET];
                else
                {
                    policyAgency.Status = RankingStatus.NotFound;
                    Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER,
                                                    Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                    string.Format(Enterprise.Highlighting.Properties.NonLocalizableResources.INFO_NO_TARGET_FOUND,
                                                                                       (NonLocalizableResources.POLICY_AGENCY_TARGET),
                                                                                        Segment.Vendor.Code)));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_TRAVELLER_TARGET))
                    policyTraveller = policiesApplied[NonLocalizableResources.POLICY_TRAVELLER_TARGET];
                else
                {
                    policyTraveller.Status = RankingStatus.NotFound;
                    Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER,
                                                    Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                    string.Format(Enterprise.Highlighting.Properties.NonLocalizableResources.INFO_NO_TARGET_FOUND,
                                                                                       (NonLocalizableResources.POLICY_TRAVELLER_TARGET),
                                                                                        Segment.Vendor.Code)));
                }
            }
            else
            {
                policyClient.Status = RankingStatus.NotFound;
                policyAgency.Status = RankingStatus.NotFound;
                policyTraveller.Status = RankingStatus.NotFound;
                Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER,
                                                     Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                     string.Format(Enterprise.Highlighting.Properties.NonLocalizableResources.INFO_NO_TARGET_FOUND,
                                                                                        ("Client, Agent and Traveller"),
                                                                                        Segment.Vendor.Code)));
            }

            PolicyIndicatorViewModel.LoadPolicyIndicators(policyClient, policyAgency, policyTraveller);
        }

        /// <summary>
        /// Writes a single space to LineIndent for the policy layout; SetRiskPosition does the same
        /// for the risk indicator.
        /// </summary>
        private void SetPolicyPosition()
        {
            PolicyIndicatorViewModel.LineIndent = " ";
        }

        private void SetRiskInformation(List<HighlightingWarningRuleModel> risksRelated)
        {
            PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
            RiskIndicatorViewModel.LoadRiskIndicator(risksRelated);
        }

        private void SetRiskPosition()
        {
            RiskIndicatorViewModel.LineIndent = " ";
        }
    }
}
