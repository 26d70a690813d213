using HotelAvailability.Module.Std.ViewModels;
using Fenvato.Smartpoint.Enterprise.Highlighting;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.Views;
using System.Collections.Generic;
using System.Linq;
using Enterprise = Fenvato.Smartpoint.Enterprise.Highlighting;
using Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Fenvato.Smartpoint.Helpers;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using Fenvato.PolicyGateway.Models.Highlighting;
namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.ViewModels
{
  /// <summary>
  ///   Hotel line view model
  /// </summary>
  [Common.View(ViewType = typeof(HotelAvailabilityLineView))]
  public class HotelAvailabilityLineViewModel : AvailabilityLineViewModel
    {

        #region Attributes
        private PolicyIndicatorViewModel policyIndicatorsViewModel;
        private RiskIndicatorViewModel riskIndicatorsViewModel;

        #endregion

        #region Constructors
        /// <summary>
        /// Hotel line view model constructor
        /// </summary>
        /// <param name="hotelProperty">Hotel property</param>
        /// <param name="lineNumber">Terminal line number</param>
        /// <param name="errorMessage">Shop Error message from the past hotel search</param>
        /// <param name="searchParameters">Hotel search parameters</param>
        /// <param name="insertAfter">Previous line to stack flow document</param>
        /// <param name="parentViewModel">Parent view model</param>
        /// <param name="policiesApplied">Dictiionari contains the policies applied</param>
        /// /// <param name="risksRelated">List contains the risks related</param>
        /// /// <param name="isPolicyEnabled">Bool contains if the Policies are enabled</param>
        public HotelAvailabilityLineViewModel(
           HotelProperty hotelProperty,
           int lineNumber,
           string errorMessage,
           HotelSearch searchParameters,
           int? insertAfter,
           SimpleViewModelBase parentViewModel,
           Dictionary<string, HighlightingRankingRuleModel> policiesApplied,
           List<HighlightingWarningRuleModel> risksRelated,
           bool isPolicyEnabled) :
          base(hotelProperty, lineNumber, errorMessage, searchParameters, insertAfter, parentViewModel)
        {
            // Both indicator models are created before any branch runs, so the enable and disable
            // paths can always set their visibility without a null check.
            policyIndicatorsViewModel = new PolicyIndicatorViewModel();
            riskIndicatorsViewModel = new RiskIndicatorViewModel();
            // Stored as given so later readers see the flag and the raw risk list, even when the
            // risk list is null or empty.
            this.IsPolicyIntegrationEnabled = isPolicyEnabled;
            this.CurrentRisksRelated = risksRelated;

            // Risk warnings take priority over policy indicators: with integration on, a non-empty
            // risk list hides the policy indicator and policies are never loaded for this line.
            if (isPolicyEnabled)
                this.EnablePolicyIntegration(policiesApplied, risksRelated);
            else
                this.DisablePolicyIntegration();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Policy indicator view model
        /// </summary>
        public PolicyIndicatorViewModel PolicyIndicatorViewModel
        {
            get
            {
                return policyIndicatorsViewModel;
            }
            set
            {
                policyIndicatorsViewModel = value;
                OnPropertyChanged(nameof(PolicyIndicatorViewModel));
            }
        }

        /// <summary>
        /// Risk indicator view model
        /// </summary>
        public RiskIndicatorViewModel RiskIndicatorViewModel
        {
            get
            {
                return riskIndicatorsViewModel;
            }
            set
            {
                riskIndicatorsViewModel = value;
                OnPropertyChanged(nameof(RiskIndicatorViewModel));
            }
        }

        /// <summary>
        /// Check if the policies are enabled
        /// </summary>
        public bool IsPolicyIntegrationEnabled { get; set; }

        /// <summary>
        /// List contains the risks related
        /// </summary>
        public List<HighlightingWarningRuleModel> CurrentRisksRelated { get; set; }


        #endregion

        #region Methods
        /// <summary>
        /// Method to set the information from the policy rules applied
        /// </summary>
        /// <param name="policiesApplied">Dictionary with the policies applied information</param>
        private void SetPolicyPreference(Dictionary<string, HighlightingRankingRuleModel> policiesApplied)
        {
            // Each target starts as an empty model so LoadPolicyIndicators always receives three
            // non-null arguments, even when a target is missing.
            var policyClient = new HighlightingRankingRuleModel();
            var policyAgency = new HighlightingRankingRuleModel();
            var policyTraveller = new HighlightingRankingRuleModel();

            if (policiesApplied != null)
            {
                // Only hidden when a policy dictionary exists; with a null dictionary the risk
                // indicator keeps whatever visibility it was created with.
                this.RiskIndicatorViewModel.IsRiskIndicatorVisible = false;

                // A missing key is not an error: that target is marked NO_DATA and the vendor code
                // is traced so the gap can be followed in the log.
                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_CLIENT_TARGET))
                {
                    policyClient = policiesApplied[NonLocalizableResources.POLICY_CLIENT_TARGET];
                }
                else
                {
                    policyClient.Status = RankingStatus.NO_DATA;
                    Tracing.LogInformation(Properties.NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND,
                        NonLocalizableResources.POLICY_CLIENT_TARGET, HotelProperty.Vendor.Code));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_AGENCY_TARGET))
                {
                    policyAgency = policiesApplied[NonLocalizableResources.POLICY_AGENCY_TARGET];
                }
                else
                {
                    policyAgency.Status = RankingStatus.NO_DATA;
                    Tracing.LogInformation(Properties.NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND,
                        NonLocalizableResources.POLICY_AGENCY_TARGET, HotelProperty.Vendor.Code));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_TRAVELLER_TARGET))
                {
                    policyTraveller = policiesApplied[NonLocalizableResources.POLICY_TRAVELLER_TARGET];
                }
                else
                {
                    policyTraveller.Status = RankingStatus.NO_DATA;
                    Tracing.LogInformation(Properties.NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND,
                        NonLocalizableResources.POLICY_TRAVELLER_TARGET, HotelProperty.Vendor.Code));
                }
            }
            else
            {
                // A null dictionary marks all three targets NO_DATA and writes a single trace line
                // instead of three.
                policyClient.Status = RankingStatus.NO_DATA;
                policyAgency.Status = RankingStatus.NO_DATA;
                policyTraveller.Status = RankingStatus.NO_DATA;
                Tracing.LogInformation(Properties.NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND,
                       "Client, Agency and Traveller", HotelProperty.Vendor.Code));
            }
            this.PolicyIndicatorViewModel.LoadPolicyIndicators(policyClient, policyAgency, policyTraveller);
        }

        /// <summary>
        /// Method to set the information from the risk rules found
        /// </summary>
        /// <param name="risksRelated">List with the related risk rules</param>
        private void SetRiskInformation(List<HighlightingWarningRuleModel> risksRelated)
        {
            // The policy indicator is hidden before the risks load so a line never shows both
            // indicator kinds at once.
            this.PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
            this.RiskIndicatorViewModel.LoadRiskIndicator(risksRelated);
        }

        /// <summary>
        /// Method to turn off the policy integration
        /// </summary>
        private void DisablePolicyIntegration()
        {
            // With integration off, both indicators are hidden and neither policies nor risks are
            // loaded.
            this.RiskIndicatorViewModel.IsRiskIndicatorVisible = false;
            this.PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
        }

        /// <summary>
        /// Method to turn on the policy integration
        /// </summary>
        /// <param name="policiesApplied">List contains the policies applied information</param>
        /// <param name="risksRelated">List contains the risk rules related</param>
        private void EnablePolicyIntegration(Dictionary<string, HighlightingRankingRuleModel> policiesApplied, List<HighlightingWarningRuleModel> risksRelated)
        {
            // A null list and an empty list are treated the same and fall through to the policy
            // indicators.
            if (risksRelated != null && risksRelated.Any())
            {
                this.SetRiskInformation(risksRelated);
            }
            else
            {
                this.SetPolicyPreference(policiesApplied);
            }
        }
        #endregion

    }
}
