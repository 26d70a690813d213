/*
 * Builds the row view model for one car index line, a vendor location within a car search, and
 * adds policy and risk indicators to it. The constructor creates both indicator view models, then
 * either hides them or loads them. A non-empty risk list shows only the risk indicator. Otherwise
 * client, agency and traveller rankings are taken from the policy dictionary, and any that are
 * missing become NotFound placeholders logged against the line's vendor code. The policy flag is
 * kept so that the vendor command, when it runs, can narrow the stored search to this location,
 * fetch availability, write it into the terminal and, if enabled, re-add the policy headers.
 */
using CarAvailability.Module.Std.ViewModels;
using Fenvato.MvvmHelper;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.Views;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.ViewModels
{
    [ViewAttribute(ViewType = typeof(CarIndexPolicyLineView))]
    public class CarIndexPolicyLineViewModel : CarIndexLineViewModel
    {
        /// <summary>
        /// Kept beyond construction because VendorCommandExecute reads it each time the command
        /// runs.
        /// </summary>
        private bool isPolicyIntegrationEnabled;
        private PolicyIndicatorViewModel policyIndicatorsViewModel;
        private RiskIndicatorViewModel riskIndicatorsViewModel;

        /// <summary>
        /// location, lineNumber, carSearch and insertAfter go to the base line. The search object
        /// is later changed in place by the vendor command.
        /// </summary>
        public CarIndexPolicyLineViewModel(CarVendorLocation location, int lineNumber, CarAvailabilitySearch carSearch,
                                           int? insertAfter, Dictionary<string, HighlightingRankingRuleModel> policiesApplied,
                                           List<HighlightingWarningRuleModel> risksRelated, bool isPolicyEnabled) :
                                           
                                           base(location, lineNumber, carSearch, insertAfter)
        {
            this.isPolicyIntegrationEnabled = isPolicyEnabled;
            // Both indicators are created before the branch, because the helpers dereference them
            // through the properties.
            this.policyIndicatorsViewModel = new PolicyIndicatorViewModel();
            this.riskIndicatorsViewModel = new RiskIndicatorViewModel();

            if(this.isPolicyIntegrationEnabled)
            {
                EnablePolicyIntegration(policiesApplied, risksRelated);
            }
            else
            {
                DisablePolicyIntegration();
            }

            // The command is assigned after the indicator setup, whichever branch ran.
            VendorCommand = new RelayCommand(x => VendorCommandExecute());
        }

        public PolicyIndicatorViewModel PolicyIndicatorViewModel
        {
            get
            {
                return this.policyIndicatorsViewModel;
            }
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
            // Replacing an indicator raises a change notification, so a bound view switches to the
            // new instance.
            set
            {
                this.riskIndicatorsViewModel = value;
                OnPropertyChanged("RiskIndicatorViewModel");
            }
        }

        private void DisablePolicyIntegration()
        {
            RiskIndicatorViewModel.IsRiskIndicatorVisible = false;
            PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
        }

        /// <summary>
        /// Risk and policy display are exclusive. Any warning rule hides the policy indicator, and
        /// rankings are read only when risksRelated is null or empty.
        /// </summary>
        private void EnablePolicyIntegration(Dictionary<string, HighlightingRankingRuleModel> policiesApplied,
                                             List<HighlightingWarningRuleModel> risksRelated)
        {
            if(risksRelated != null && risksRelated.Any())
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
        /// Always hands three non-null models to LoadPolicyIndicators. Each one is either the
        /// dictionary's own instance for a found key or a new placeholder marked NotFound. A null
        /// dictionary makes all three placeholders and logs a single combined entry; the risk
        /// indicator is then left as constructed.
        /// </summary>
        private void SetPolicyPreference(Dictionary<string, HighlightingRankingRuleModel> policiesApplied)
        {
            HighlightingRankingRuleModel policyClient = new HighlightingRankingRuleModel();
            HighlightingRankingRuleModel policyAgency = new HighlightingRankingRuleModel();
            HighlightingRankingRuleModel policyTraveller = new HighlightingRankingRuleModel();

            if (policiesApplied != null)
            {
                // This path is reached only without risks, so the risk indicator is hidden.
                RiskIndicatorViewModel.IsRiskIndicatorVisible = false;

                // The unqualified NonLocalizableResources is the Enterprise highlighting resource
                // class from the using directive, which holds the target keys. The
                // Properties-qualified class supplies only TRACING_HEADER.
                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_CLIENT_TARGET))
                    policyClient = policiesApplied[NonLocalizableResources.POLICY_CLIENT_TARGET];
                else
                {
                    // The client placeholder gets NotFound and a Rank of 0; the agency placeholder
                    // below is set the same way.
                    policyClient.Status = RankingStatus.NotFound;    
                    policyClient.Rank = 0;
                    // The not-found message is filled with the target key and the line's
                    // VendorCode, then wrapped in the trace header with the agency name from
                    // settings.
                    Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER,
                                                    Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                    string.Format(Enterprise.Highlighting.Properties.NonLocalizableResources.INFO_NO_TARGET_FOUND,
                                                                                        (NonLocalizableResources.POLICY_CLIENT_TARGET),
                                                                                        VendorCode)));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_AGENCY_TARGET))
                    policyAgency = policiesApplied[NonLocalizableResources.POLICY_AGENCY_TARGET];
                else
                {
                    policyAgency.Status = RankingStatus.NotFound;
                    policyAgency.Rank = 0;
                    Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER,
                                                    Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                    string.Format(Enterprise.Highlighting.Properties.NonLocalizableResources.INFO_NO_TARGET_FOUND,
                                                                                       (NonLocalizableResources.POLICY_AGENCY_TARGET),
                                                                                        VendorCode)));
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
                                                                                        VendorCode)));
                }
            }
            else
            {
                // A single log entry covers all three targets, because none of them can be looked
                // up.
                policyClient.Status = RankingStatus.NotFound;
                policyAgency.Status = RankingStatus.NotFound;
                policyTraveller.Status = RankingStatus.NotFound;
                Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER,
                                                     Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                     string.Format(Enterprise.Highlighting.Properties.NonLocalizableResources.INFO_NO_TARGET_FOUND,
                                                                                        ("Client, Agent and Traveller"),
                                                                                        VendorCode)));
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

        /// <summary>
        /// The order of steps matters. The search is narrowed to this line's location before
        /// availability is retrieved, and the policy headers are added only after the results have
        /// been written to the terminal.
        /// </summary>
        private void VendorCommandExecute()
        {
            // The flow document wraps the rich text box of whichever terminal control is current
            // when the command runs.
            PositionedFlowDocument flowDoc =
                new PositionedFlowDocument((System.Windows.Controls.RichTextBox)UIHelper.Instance.CurrentTEControl.TerminalRTB);

            // Previous specific locations are dropped, so the search keeps only this line's
            // location.
            this.CarSearch.SpecificLocations.Clear();

            // Vendors are cleared only when a location is set. With a null location, the existing
            // vendor list stays in the search.
            if (this.Location != null)
                this.CarSearch.CarRentalVendors.Clear();

            this.CarSearch.SpecificLocations.Add(this.Location);

            Collection<CarAvailabilityResponse> carAvailabilityResponses = RetrieveCarAvailability();

            // The responses, the narrowed search, the InsertAfter value given at construction and
            // the flow document are passed on together.
            SetTerminalContentCarIndex(carAvailabilityResponses, this.CarSearch, this.InsertAfter, flowDoc);

            // Uses the flag stored by the constructor and adds the headers to the current terminal
            // control.
            if (isPolicyIntegrationEnabled)
                ContentRetriever.AddPolicyHeaders(UIHelper.Instance.CurrentTEControl); 
        }
    }
}
