/*
 * Builds the highlighting version of one air availability line on top of the standard line view
 * model. The constructor stores the policy flag and the risks, then shows either risk indicators
 * or policy indicators (or neither). Next it works out the booking class limit for the line. A
 * line whose flight status is UseAvailability gets four booking class groups; any other line gets
 * smart-run padding and a tooltip. Last, it wires the equipment command. GetLineGroup follows the
 * connection links to return the whole chain of connected lines.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Plugins.AirAvailability.Enums;
using Fenvato.Smartpoint.Plugins.AirAvailability.Models;
using Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Helpers;
using Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Properties;
using Fenvato.Smartpoint.Plugins.AirAvailability.ViewModels;
using Fenvato.Smartpoint.AirAvailability.Module.Std.Models;
using Fenvato.Smartpoint.AirAvailability.Module.Std.ViewModels;
using Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels;
using Fenvato.Smartpoint.AirAvailability.Module.Std.Helpers;
using Fenvato.TravelData;
using static Fenvato.Smartpoint.AirAvailability.Module.Std.Helpers.DisplayFormat;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Views;
using Fenvato.MvvmHelper;
using NonLocalizableResourcesModule = Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Properties.NonLocalizableResources;
using NonLocalizableResources = Fenvato.Smartpoint.Enterprise.Highlighting.Properties.NonLocalizableResources;
using AvailabilityLineViewModelStd = Fenvato.Smartpoint.AirAvailability.Module.Std.ViewModels.AvailabilityLineViewModel;
using BookingClassGroup = Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Helpers.BookingClassGroup;

namespace Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.ViewModels
{
    [View(ViewType = typeof(AvailabilityLine))]
    public class AvailabilityLineViewModel : AvailabilityLineViewModelStd
    {
        /// <summary>
        /// Created up front so the indicator methods can set properties on it before any view model
        /// is assigned.
        /// </summary>
        private PolicyIndicatorViewModel policyIndicatorsViewModel = new PolicyIndicatorViewModel();
        private RiskIndicatorViewModel riskIndicatorsViewModel = new RiskIndicatorViewModel();
        /// <summary>
        /// Class limit used when policy integration is on; the two policy columns take the room of
        /// the other classes.
        /// </summary>
        private const int LimitOfClasses = 7;
        /// <summary>
        /// Class limit used when policy integration is off, before the date and sort adjustments.
        /// </summary>
        private const int OriginalLimitOfClasses = 10;

        /// <summary>
        /// Constructs an object of type Availability Line View Model.
        /// </summary>
        /// <param name="model"> AvailabilityScreen Model.</param>
        /// <param name="viewModel">AvailabilityScreen View Model.</param>
        /// <param name="factoryName"> Plugin Name</param>
        /// <param name="policiesApplied">List of Policies Applied</param>
        /// <param name="risksRelated">List of risks related to flight</param>

        public AvailabilityLineViewModel(AvailabilityScreenModel model, AvailabilityScreenViewModel viewModel,
            string factoryName, Dictionary<string, HighlightingRankingRuleModel> policiesApplied, List<HighlightingWarningRuleModel> risksRelated, bool isPolicyEnabled) :
            base(model, viewModel)
        {
            // These are stored before the indicator setup so that setup and later bindings can
            // read them.
            FactoryName = factoryName;
            IsPolicyIntegrationEnabled = isPolicyEnabled;
            CurrentRisksRelated = risksRelated;
            // Only the enabled path loads indicators; the disabled path just hides both of them.
            if (isPolicyEnabled)
            {
                EnablePolicyIntegration(policiesApplied, risksRelated);
            }
            else
            {
                DisablePolicyIntegration();
            }
            //If all the results are not on the requested date (in that case is -1, otherwise is 0)
            int airSegmentOnDate = Model.DeparturesNotOnRequestedDateExist ? -1 : 0;
            // Offset applied only to the non-policy limit, and only when results are sorted
            // ascending.
            int fromListModify = 0;
            var isFromList = viewModel.SearchParameters.SortOrder == ResultSortOrder.Asc;
            if (isFromList)
            {
                fromListModify = -2;
            }
            //Variable policyEnabledIndex is initialized with 7 booking Class to verify if after adding policies in the screen there are less than 7 booking classes (This is important to calculate the number of pad chars to use)
            int policyEnabledIndex = isPolicyEnabled ? LimitOfClasses - (Model.DeparturesNotOnRequestedDateExist ? 1 : 0) : OriginalLimitOfClasses + airSegmentOnDate + fromListModify;


            // Examples of the limit: policy on with off-date departures gives 7 - 1 = 6. Policy
            // off, off-date and ascending gives 10 - 1 - 2 = 7. The ascending flag is also
            // forwarded as isJourneyTimeRequested, which takes 6 more columns off each group's
            // indent.
            if (Model.Segment.FlightStatus == FlightStatus.UseAvailability)
            {
                SetBookingClassGroups(policyEnabledIndex, isFromList, model.Segment.IsSponsoredFlight, isPolicyEnabled);
            }
            else
            {
                // Example: requested-date departures with policy off gives 21 + 9 = 30, because
                // the 9 columns the policy indicators would use go to padding instead.
                FlightStatusSmartRunPadRight = Model.DeparturesNotOnRequestedDateExist ? 18 : 21;
                if (!IsPolicyIntegrationEnabled)
                {
                    FlightStatusSmartRunPadRight += 9;
                }
                // The tooltip repeats the smart-run text in full, since the padded display may
                // leave little room for it.
                FlightStatusSmartRunToolTip = FlightStatusSmartRun;
            }
            // Runs last, after Model.Segment has been read for the groups.
            InitializeEquipmentCommand();
        }

        /// <summary>
        /// Gets or sets the Indicators Policy 
        /// </summary>
        public PolicyIndicatorViewModel PolicyIndicatorViewModel
        {
            get { return policyIndicatorsViewModel; }
            set
            {
                // The whole indicator view model can be replaced, so the change is raised for
                // bindings to pick up the new instance.
                policyIndicatorsViewModel = value;
                OnPropertyChanged("PolicyIndicatorViewModel");
            }
        }

        /// <summary>
        /// Gets or sets the Indicators Risk 
        /// </summary>
        public RiskIndicatorViewModel RiskIndicatorViewModel
        {
            get { return riskIndicatorsViewModel; }
            set
            {
                // Same replace-and-notify pattern as PolicyIndicatorViewModel.
                riskIndicatorsViewModel = value;
                OnPropertyChanged("RiskIndicatorViewModel");
            }
        }

        /// <summary>
        /// Gets or sets the Flight Status Smart run tool tip.
        /// </summary>
        public string FlightStatusSmartRunToolTip { get; set; }


        /// <summary>
        /// Gets or sets the Flight Status Smart run Pad Right property.
        /// </summary>

        public int FlightStatusSmartRunPadRight { get; set; }


        /// <summary>
        /// Gets or sets whether policy integration is enabled.
        /// </summary>
        public bool IsPolicyIntegrationEnabled { get; set; }

        /// <summary>
        /// List of current Risks Related
        /// </summary>
        public List<HighlightingWarningRuleModel> CurrentRisksRelated { get; set; }

        /// <summary>
        /// Command to show the equipment details.
        /// </summary>
        public ICommand EquipmentCommand { get; set; }

        /// <summary>
        /// All four groups share the same availability list and processing callback; the number 1
        /// to 4 tells each group which part of the list it takes.
        /// </summary>
        private void SetBookingClassGroups(int groupMax, bool isJourneyTimeRequested, bool isSponsoredFlight, bool isPolicyEnabled)
        {
            BookingClassGroup1 = new BookingClassGroup(groupMax, isJourneyTimeRequested, 1,
                 ProcessBookingClassGroup, Model.Segment.BookingClassAvailability, isPolicyEnabled);
            // Only group 2 uses the brand-aware constructor, so only it reserves the brand
            // columns; it takes brandability from IsRichContentAndBrandingAvailableVisible and
            // also gets the sponsored flag.
            BookingClassGroup2 = new BookingClassGroup(
                 groupMax, isJourneyTimeRequested, 2, ProcessBookingClassGroup,
                 Model.Segment.BookingClassAvailability, IsRichContentAndBrandingAvailableVisible, isSponsoredFlight, isPolicyEnabled);
            BookingClassGroup3 = new BookingClassGroup(
                 groupMax, isJourneyTimeRequested, 3, ProcessBookingClassGroup,
                 Model.Segment.BookingClassAvailability, isPolicyEnabled);
            BookingClassGroup4 = new BookingClassGroup(
                 groupMax, isJourneyTimeRequested, 4, ProcessBookingClassGroup,
                 Model.Segment.BookingClassAvailability, isPolicyEnabled);

            // Set only on this path, so non-availability lines keep the base value.
            VisibleLinkAndTicketIndicatorsSpan = true;
        }

        /// <summary>
        /// Collects the client, agency and traveller rankings and passes all three to the policy
        /// indicator at once.
        /// </summary>
        private void SetPolicyPreference(Dictionary<string, HighlightingRankingRuleModel> policiesApplied)
        {
            // Fresh models act as fallbacks and are replaced when the dictionary holds the
            // matching target.
            var clientPolicy = new HighlightingRankingRuleModel();
            var agencyPolicy = new HighlightingRankingRuleModel();
            var travellerPolicy = new HighlightingRankingRuleModel();
            if (policiesApplied != null)
            {
                // The risk indicator is hidden here only when a dictionary was passed; a null
                // dictionary leaves its visibility untouched.
                RiskIndicatorViewModel.IsRiskIndicatorVisible = false;
                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_CLIENT_TARGET))
                {
                    clientPolicy = policiesApplied[NonLocalizableResources.POLICY_CLIENT_TARGET];
                }
                else
                {
                    // A missing target falls back to Default status and logs an information trace
                    // naming the target and the carrier code. The agency and traveller branches
                    // below follow the same pattern.
                    clientPolicy.Status = RankingStatus.Default;
                    Tracing.LogInformation(string.Format(NonLocalizableResourcesModule.TRACING_HEADER, Settings.Default.AgencyName, string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND, NonLocalizableResources.POLICY_CLIENT_TARGET, Segment.Carrier.Code)));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_AGENCY_TARGET))
                {

                    agencyPolicy = policiesApplied[NonLocalizableResources.POLICY_AGENCY_TARGET];

                }
                else
                {
                    agencyPolicy.Status = RankingStatus.Default;
                    Tracing.LogInformation(string.Format(NonLocalizableResourcesModule.TRACING_HEADER, Settings.Default.AgencyName, string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND, NonLocalizableResources.POLICY_AGENCY_TARGET, Segment.Carrier.Code)));
                }

                if (policiesApplied.ContainsKey(NonLocalizableResources.POLICY_TRAVELLER_TARGET))
                {

                    travellerPolicy = policiesApplied[NonLocalizableResources.POLICY_TRAVELLER_TARGET];
                }
                else
                {
                    travellerPolicy.Status = RankingStatus.Default;
                    Tracing.LogInformation(string.Format(NonLocalizableResourcesModule.TRACING_HEADER, Settings.Default.AgencyName, string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND, NonLocalizableResources.POLICY_TRAVELLER_TARGET, Segment.Carrier.Code)));
                }
            }
            else
            {
                // With no dictionary, all three targets default and a single combined trace is
                // written instead of three.
                clientPolicy.Status = RankingStatus.Default;
                agencyPolicy.Status = RankingStatus.Default;
                travellerPolicy.Status = RankingStatus.Default;

                Tracing.LogInformation(string.Format(NonLocalizableResourcesModule.TRACING_HEADER, Settings.Default.AgencyName, string.Format(NonLocalizableResources.INFO_NO_TARGET_FOUND, "Client, Agent and Traveller", Segment.Carrier.Code)));
            }

            // Always called, so the indicator gets three non-null models whether the targets were
            // found or defaulted.
            PolicyIndicatorViewModel.LoadPolicyIndicators(clientPolicy, agencyPolicy, travellerPolicy);
        }


        private void SetPolicyPosition()
        {
            // 4 spaces for lines without booking class groups, 1 space for UseAvailability lines.
            int lenght = Segment.FlightStatus != FlightStatus.UseAvailability ? 4 : 1;
            PolicyIndicatorViewModel.LineIndent = string.Empty.PadLeft(lenght, ' ');
        }

        private void SetRiskInformation(List<HighlightingWarningRuleModel> risksRelated)
        {
            // Risks take priority, so the policy indicator is hidden whenever risks are shown.
            PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
            RiskIndicatorViewModel.LoadRiskIndicator(risksRelated);
        }

        private void SetRiskPosition()
        {
            // Same 4-or-1 rule as SetPolicyPosition, applied to the risk indicator.
            int lenght = Segment.FlightStatus != FlightStatus.UseAvailability ? 4 : 1;
            RiskIndicatorViewModel.LineIndent = new string(' ', lenght);
        }

        private void DisablePolicyIntegration()
        {
            RiskIndicatorViewModel.IsRiskIndicatorVisible = false;
            PolicyIndicatorViewModel.IsPolicyIndicatorVisible = false;
        }


        /// <summary>
        /// Chooses one indicator: a non-empty risk list shows risks, while a null or empty list
        /// shows policies.
        /// </summary>
        private void EnablePolicyIntegration(Dictionary<string, HighlightingRankingRuleModel> policiesApplied,
            List<HighlightingWarningRuleModel> risksRelated)
        {
            // The policy path sets the position before loading preferences; neither call depends
            // on the other's result.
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

        private void InitializeEquipmentCommand()
        {
            // Copied to a local because a property cannot be passed by ref. The lambda captures
            // this local, so any reassignment made through ref updates the captured variable for
            // later runs, not Model.Segment.
            var airSegment = Model.Segment;
            // The command parameter is ignored; each run uses the decode section and the
            // line-adding callback.
            EquipmentCommand = new RelayCommand(x => CommandsExecuteAvailabilityLineViewModel.EquipmentCommandExecute(DecodeSectionModel, ref airSegment, AddDataToLinesDecodeSectionLine));
        }

        /// <summary>
        /// Gets the flights linked together in one group.
        /// </summary>
        /// <returns>The collection of <see cref="SpanAirSegmentViewModel"/> from first segment (without LinkRefLine) to the last (without ConnectingToRefLine).</returns>
        public override Collection<SpanAirSegmentViewModel> GetLineGroup()
        {
            var collection = new Collection<SpanAirSegmentViewModel>();
            // If this line has no ConnectingFromLine, the loop does not run and this line is the
            // head.
            var firstSegment = this as SpanAirSegmentViewModel;
            // Walks back to the head of the chain. For example, calling this on C in A to B to C
            // reaches A.
            for (var i = ConnectingFromLine; i != null; i = i.ConnectingFromLine)
            {
                firstSegment = i;
            }

            collection.Add(firstSegment);

            // Walks forward from the head, so the result is in order, for example A, B, C,
            // whichever member of the chain was called.
            for (var i = firstSegment.ConnectingToLine; i != null; i = i.ConnectingToLine)
            {
                collection.Add(i);
            }

            return collection;
        }
    }
}
