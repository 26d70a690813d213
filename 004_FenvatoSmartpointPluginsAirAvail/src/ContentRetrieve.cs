/*
 * Extends the base availability content retrieval so that each availability search also fetches
 * travel-policy rules and applies them to the screen. Search runs the base search and
 * GetPolicyRules in parallel, then sends or clears agent messages and reports a fatal gateway
 * error. GetSpanLine builds each availability line, passing the ranking rules for the segment's
 * carrier and the warning rules that touch the segment. A handler subscribed in the constructor
 * runs after terminal responses and inserts a PolicyHeaders inline into the rendered availability
 * screen, placed after the sponsored-flights banner or after the regular header. The
 * policyResponse field is the shared state: GetPolicyRules replaces it, and Search, GetSpanLine
 * and the handler read whatever it holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using Fenvato.PolicyGateway;
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.AirAvailability.Module.Std;
using Fenvato.Smartpoint.CommonLibrary.Interfaces;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Enterprise.Highlighting;
using Fenvato.Smartpoint.Enterprise.Highlighting.Controls;
using Fenvato.Smartpoint.Enterprise.Highlighting.Helpers;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.AirAvailability.Models;
using Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.ViewModels;
using Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Views;
using Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.Properties;
using Fenvato.Smartpoint.Plugins.AirAvailability.ViewModels;
using Fenvato.Smartpoint.Plugins.AirAvailability.Views;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting
{
    /// <summary>
    /// Get the Content of the Availability screen a apply rules (PolicyGateway)
    /// </summary>
    public class ContentRetrieve : Fenvato.Smartpoint.AirAvailability.Module.Std.ContentRetrieve
    {
        #region Private fields

        /// <summary>
        /// Latest policy gateway result. A HighlightingStatus of Disabled turns off both per-line
        /// highlighting in GetSpanLine and header insertion in the response handler.
        /// </summary>
        private PolicyResponseModel policyResponse;
        /// <summary>
        /// Restarted and stopped around each line build in GetSpanLine, so each measurement covers
        /// only the most recent line.
        /// </summary>
        private Stopwatch watcher = new Stopwatch();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentRetrieve" /> class
        /// </summary>
        public ContentRetrieve()
        {
            watcher = new Stopwatch();
            // Starts with an empty response so the first Search, GetSpanLine or response event
            // reads a model rather than null.
            policyResponse = new PolicyResponseModel();

            // The handler runs for every response the terminal raises, not only availability
            // displays, so it filters the sender and document itself before touching the screen.
            CoreHelper.Instance.OnReceiveResponseInTE += OnReceiveResponseInTeControl;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Build a elements (SpanAirSegmentViewModel) for the content.
        /// </summary>
        public override void Search()
        {
            // Decides below whether existing agent messages are cleared when the gateway returns
            // no messages; it reads the terminal's last entry and the current request.
            bool isCurrentInbound = IsInboundAvailability();

            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                   Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                   string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_SEARCH, NonLocalizableResources.MODULE)));

            // Parallel.Invoke blocks until both actions finish, so the checks below see the
            // response GetPolicyRules left behind. GetPolicyRules catches its own exceptions,
            // while an exception from the base search surfaces as an AggregateException.
            Parallel
                .Invoke(
                () => { base.Search(); },
                () => { GetPolicyRules(); });

            // Three outcomes: policy messages are sent; with no messages on an outbound search
            // existing agency messages are removed; with no messages on an inbound search any
            // messages already shown are left in place.
            if (policyResponse.MessagesCollection.Any())
            {
                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                        Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                        Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_MESSAGES_FOUND2));

                // Only entries of type PolicyMessageModel are forwarded; other kinds in
                // MessagesCollection are dropped.
                MessagesHelper.SendPolicyMessages(policyResponse.MessagesCollection.OfType<PolicyMessageModel>().ToList(), true);
            }
            else if (!isCurrentInbound)
            {
                if (AgentAlertsHelper.Instance.HasMessages())
                {
                    MessagesHelper.RemoveMessages(Enterprise.Highlighting.Properties.Settings.Default.AgencyName);
                }

                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                 Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                 Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_NO_MESSAGES2));
            }

            // The error box appears only when the gateway reported FatalError and supplied text;
            // it follows the message handling above rather than replacing it.
            if (policyResponse.HighlightingStatus == ProviderStatus.FatalError && !string.IsNullOrEmpty(policyResponse.ErrorMessage))
            {
                MessagesHelper.ShowMessageBoxWrapper(policyResponse.ErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Method that build a Span line;
        /// </summary>  
        /// <param name="model">Info to build the line</param>
        /// <param name="viewModel">View model screen</param>
        /// <returns>Line Element</returns>
        public override SpanAirSegmentViewModel GetSpanLine(AvailabilityScreenModel model, AvailabilityScreenViewModel viewModel)
        {
            // These empty defaults, with the flag false, are what the line receives when
            // highlighting is Disabled.
            Dictionary<string, HighlightingRankingRuleModel> policiesApplied = new Dictionary<string, HighlightingRankingRuleModel>();
            List<HighlightingWarningRuleModel> risks = new List<HighlightingWarningRuleModel>();
            bool highlightingAndRisksAreActive = false;

            // Restart resets the elapsed time to zero before timing this line.
            watcher.Restart();

            // Any status other than Disabled, including FatalError, goes on to filter rules, which
            // then yields empty results if the response holds none.
            if (!policyResponse.HighlightingStatus.Equals(ProviderStatus.Disabled))
            {
                policiesApplied = GetPoliciesApplied(model.Segment.Carrier.Code);
                risks = GetRisksRelated(model.Segment);
                highlightingAndRisksAreActive = true;
            }

            // Factory comes from the base class; the line view model receives the per-level
            // ranking rules and the related warning rules for this one segment.
            AvailabilityLineViewModel availabilityLine = new AvailabilityLineViewModel(model, viewModel, Factory, policiesApplied, risks, highlightingAndRisksAreActive);

            watcher.Stop();

            return availabilityLine;
        }

        #endregion

        #region Private Methods

        private void GetPolicyRules()
        {
            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                 Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                 string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_GET_POLICIES, NonLocalizableResources.MODULE)));

            // A response that carried rules or messages is discarded first, so if the gateway call
            // below throws, the next lines see an empty model instead of rules from the previous
            // route. For example, a previous search returned three rules and the new call fails:
            // policyResponse is a fresh empty model and no old rules are applied.
            if (policyResponse.HighlightingRulesCollection.Any() || policyResponse.MessagesCollection.Any())
            {
                policyResponse = new PolicyResponseModel();
            }

            try
            {
                // The request always holds a single leg built from the search's origin,
                // destination and departure date.
                RoutingModel routing = new RoutingModel
                {
                    OriginCode = Request.Origin.Code,
                    DestinationCode = Request.Destination.Code,
                    DepartureDate = Request.DepartureDate
                };

                // With no client file association found, both traveller identifiers below are sent
                // as empty strings.
                ClientFileAssociation cfa = BookingFileHelper.Instance.GetClientFileFromBookingFile();

                PolicyRequestModel policyRequest = new PolicyRequestModel
                {
                    GdsCode = UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds,
                    Itinerary = new List<RoutingModel> { routing },
                    BookingDate = DateTime.Now,
                    BARIdentifier = cfa != null ? cfa.BusinessTitle : string.Empty,
                    PARIdentifier = cfa != null ? cfa.PersonalTitle : string.Empty
                };

                // The whole response is replaced, including HighlightingStatus, which GetSpanLine
                // and the response handler check for Disabled.
                policyResponse = Fenvato.PolicyGateway.PolicyGateway.Instance.GetAirPolicies(policyRequest, Enterprise.Highlighting.Properties.Settings.Default.ProviderCode);

                // The two checks below only log; ranking and warning rules are told apart by type
                // within the same collection.
                if (policyResponse.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>().Any())
                {
                    Tracing.LogInformation(string.Format(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                                      Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                                     Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_POLICIES_FOUND),
                                                                     policyRequest.Itinerary.First().OriginCode,
                                                                     policyRequest.Itinerary.First().DestinationCode));
                }
                else
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                        Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                        Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_NO_POLICIES));
                }

                if (policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>().Any())
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                        Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                        string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_RISKS_FOUND,
                                                                      policyRequest.Itinerary.First().OriginCode,
                                                                      policyRequest.Itinerary.First().DestinationCode)));
                }
                else
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                         Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                         Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_NO_RISKS));
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and not rethrown, so the parallel base search and the rest
                // of Search continue with whatever policyResponse holds.
                Tracing.LogError(ex, string.Format(NonLocalizableResources.TRACING_HEADER,
                                                   Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                   Fenvato.PolicyGateway.Properties.NonLocalizableResources.ERROR_GET_POLICIES_FAIL));
            }
        }

        /// <summary>
        /// Returns ranking rules keyed by Level for one carrier code, keeping at most one rule per
        /// level.
        /// </summary>
        private Dictionary<string, HighlightingRankingRuleModel> GetPoliciesApplied(string vendorCode)
        {
            // VendorCode is compared with string Equals, which is case-sensitive. Grouping by
            // Level keeps the first matching rule in collection order. For example, rules for
            // carrier XX at levels 1, 1 and 2 give a dictionary with two entries, where level 1
            // maps to the first of its two rules.
            var higlightPoliciesRules = policyResponse.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>().Where(p => p.VendorCode.Equals(vendorCode))
                .Select(p => new { Key = p.Level, Value = p }).GroupBy(p => p.Key).ToDictionary(p => p.Key, v => v.First().Value);

            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                           Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                           string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_POLICIES_FOR_CARRIER, higlightPoliciesRules.Count, vendorCode)));

            return higlightPoliciesRules;
        }

        /// <summary>
        /// Collects every non-suppressed warning rule related to the segment's carrier, cities,
        /// countries or airports.
        /// </summary>
        private List<HighlightingWarningRuleModel> GetRisksRelated(AirSegment currentSegment)
        {
            // A rule matches when any one condition holds: same carrier, city code equal to the
            // origin or destination, country code equal to either end's country, or an airport
            // endpoint listed in AssociatedAirports. Each rule is tested once, so it appears at
            // most once even when several conditions match. For example, a rule with only the
            // destination's country code set still matches every carrier flying there.
            List<HighlightingWarningRuleModel> risksRelated = policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>()
                .Where(r => r.Status != WarningStatus.Suppressed &&
                            (r.VendorCode.Equals(currentSegment.Carrier.Code) ||
                            r.CityCode.Equals(currentSegment.Origin.Code) ||
                            r.CityCode.Equals(currentSegment.Destination.Code) ||
                            r.CountryCode.Equals(currentSegment.Origin.CountryCode) ||
                            r.CountryCode.Equals(currentSegment.Destination.CountryCode) ||
                            (currentSegment.Origin.IsAirport && r.AssociatedAirports.Contains(currentSegment.Origin.Code)) ||
                            (currentSegment.Destination.IsAirport && r.AssociatedAirports.Contains(currentSegment.Destination.Code)))).ToList();

            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                          Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                          string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_RISKS_FOR_SEGMENT, risksRelated.Count, currentSegment.Origin.Code, currentSegment.Destination.Code)));

            return risksRelated;
        }

        /// <summary>
        /// Returns the number of spaces placed before the policy header text, chosen by the first
        /// condition that holds in the order below.
        /// </summary>
        private int GetPolicyHeaderLineIndent(string origin, string destination, string neutralOrCarrierSpecificText, bool isNeutralOrCarrierSpecific, bool isSponsoredFlight)
        {
            int indent;

            // The sponsored case is checked first, so it gives 40 regardless of the city names or
            // neutral text. Otherwise: visible neutral or carrier text gives 0, both city names
            // give 5, exactly one gives 17, and neither gives 28. For example, origin "Paris" with
            // an empty destination, not sponsored and no neutral text, gives 17.
            if (isSponsoredFlight)
            {
                indent = 40;
            }
            else if (isNeutralOrCarrierSpecific && !string.IsNullOrEmpty(neutralOrCarrierSpecificText))
            {
                indent = 0;
            }
            else if (!string.IsNullOrEmpty(origin) && !string.IsNullOrEmpty(destination))
            {
                indent = 5;
            }
            else if ((!string.IsNullOrEmpty(origin) && string.IsNullOrEmpty(destination)) ||
                      (string.IsNullOrEmpty(origin) && !string.IsNullOrEmpty(destination)))
            {
                indent = 17;
            }
            else
            {
                indent = 28;
            }

            return indent;
        }

        private bool IsInboundAvailability()
        {
            string currentJourney = UIHelper.Instance.CurrentTEControl.LastEntry;
            bool isInbound = false;

            // An entry without "++" is never treated as inbound.
            if (!string.IsNullOrEmpty(currentJourney) && currentJourney.Contains("++"))
            {
                // Empty pieces are dropped, so a leading or trailing "++" does not yield empty
                // first or last elements.
                string[] segments = currentJourney.Split(new string[] { "++" }, StringSplitOptions.RemoveEmptyEntries);

                // Inbound if the last piece contains origin followed by destination, or the first
                // piece contains destination followed by origin. For example, with request origin
                // PAR and destination LON, the entry "aLONPAR++bPARLON" matches on both tests, and
                // one is enough.
                if (segments.Last().Contains(Request.Origin.Code + Request.Destination.Code) ||
                    segments.First().Contains(Request.Destination.Code + Request.Origin.Code))
                {
                    isInbound = true;
                }
            }

            return isInbound;
        }

        private void SetPolicyHeaders(AvailabilityScreenView availabilityScreen, AvailabilityScreenViewModel availabilityScreenViewModel, PolicyHeaders policyHeaders)
        {
            // The header position is located by walking sibling inlines forward from the element
            // named HeaderDestination.
            SmartRun smartRun = availabilityScreen.FindName("HeaderDestination") as SmartRun;

            if (smartRun != null)
            {
                // With fewer than two following inlines the method returns without inserting or
                // logging.
                if (smartRun.NextInline == null)
                {
                    return;
                }

                if (smartRun.NextInline.NextInline == null)
                {
                    return;
                }

                // The third to seventh following inlines must all exist; if any is missing,
                // nothing is inserted and nothing is logged.
                if (smartRun.NextInline.NextInline.NextInline != null
                    && smartRun.NextInline.NextInline.NextInline.NextInline != null
                    && smartRun.NextInline.NextInline.NextInline.NextInline.NextInline != null
                    && smartRun.NextInline.NextInline.NextInline.NextInline.NextInline.NextInline != null
                    && smartRun.NextInline.NextInline.NextInline.NextInline.NextInline.NextInline.NextInline != null)
                {
                    // The eighth inline after HeaderDestination is the one the policy header is
                    // inserted after; it may still be null, which the next check logs.
                    var headerLineFlightInfo = smartRun.NextInline.NextInline.NextInline.NextInline.NextInline.NextInline.NextInline.NextInline;

                    if (headerLineFlightInfo != null)
                    {
                        int policyHeaderIndent = GetPolicyHeaderLineIndent(availabilityScreenViewModel.SearchParameters.Origin.CityName, availabilityScreenViewModel.SearchParameters.Destination.CityName, availabilityScreenViewModel.NeutralOrCarrierSpecifierBoundText, availabilityScreenViewModel.VisibleNeutralOrCarrierSpecifier, false);
                        // The indent is written into the header's LineIndent run before the
                        // duplicate check, so a header that is not inserted still gets it.
                        policyHeaders.LineIndent.Text = new string(' ', policyHeaderIndent);

                        // Skips insertion when a PolicyHeaders already follows, so repeated
                        // responses for the same screen do not stack headers.
                        if (!(headerLineFlightInfo.NextInline is PolicyHeaders))
                        {
                            availabilityScreen.Inlines.InsertAfter(headerLineFlightInfo, policyHeaders);
                        }
                    }
                    else
                    {
                        Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                         Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                         Enterprise.Highlighting.Properties.NonLocalizableResources.ERROR_NO_HEADER_PLACEMENT));
                    }
                }
            }
            else
            {
                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                         Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                         Enterprise.Highlighting.Properties.NonLocalizableResources.ERROR_NO_HEADER_PLACEMENT));
            }
        }

        private void SetPolicyHeaderWithSponsors(AvailabilityScreenView availabilityScreen, AvailabilityScreenViewModel availabilityScreenViewModel, PolicyHeaders policyHeaders)
        {
            // Only the first SmartSpan among the screen's top-level inlines is searched for the
            // banner.
            SmartSpan smartSpan = availabilityScreen.Inlines.OfType<SmartSpan>().FirstOrDefault();
            if (smartSpan != null)
            {
                // The banner run is found by its text containing "SPONSORED FLIGHTS*"; the first
                // such run is used.
                Run sponsorFlightsLine = smartSpan.Inlines.OfType<Run>().FirstOrDefault(r => r.Text.Contains("SPONSORED FLIGHTS*"));

                if (sponsorFlightsLine != null)
                {
                    // Passing true makes GetPolicyHeaderLineIndent return 40 whatever the other
                    // arguments are.
                    int policyHeaderIndent = GetPolicyHeaderLineIndent(availabilityScreenViewModel.SearchParameters.Origin.CityName, availabilityScreenViewModel.SearchParameters.Destination.CityName, availabilityScreenViewModel.NeutralOrCarrierSpecifierBoundText, availabilityScreenViewModel.VisibleNeutralOrCarrierSpecifier, true);
                    policyHeaders.LineIndent.Text = new string(' ', policyHeaderIndent);

                    // Same duplicate guard as in SetPolicyHeaders: no second header is inserted
                    // after the banner.
                    if (!(sponsorFlightsLine.NextInline is PolicyHeaders))
                    {
                        smartSpan.Inlines.InsertAfter(sponsorFlightsLine, policyHeaders);
                    }
                }
                else
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                Enterprise.Highlighting.Properties.NonLocalizableResources.ERROR_NO_HEADER_PLACEMENT));
                }
            }
            else
            {
                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER,
                                                Enterprise.Highlighting.Properties.Settings.Default.AgencyName,
                                                Enterprise.Highlighting.Properties.NonLocalizableResources.ERROR_NO_HEADER_PLACEMENT));
            }
        }

        private void OnReceiveResponseInTeControl(object sender, CoreHelperEventArgs e)
        {
            // With highlighting disabled by the last gateway response, no header is added to any
            // screen.
            if (policyResponse.HighlightingStatus.Equals(ProviderStatus.Disabled))
            {
                return;
            }

            var terminalControl = sender as TEControl;
            if (terminalControl == null)
            {
                return;
            }

            var document = terminalControl.TerminalRTB.Document;
            // The availability screen is expected as the second block of the terminal document, so
            // documents with one block or none are ignored.
            if (document.Blocks.Count <= 1)
            {
                return;
            }

            // A second block of any other type means the response was not an availability display,
            // and the handler stops.
            var availabilityScreen = document.Blocks.ElementAt(1) as AvailabilityScreenView;
            if (availabilityScreen == null)
            {
                return;
            }

            var viewModel = availabilityScreen.DataContext as AvailabilityScreenViewModel;
            if (viewModel == null)
            {
                return;
            }

            // A new header element is created on each qualifying response and is only kept if the
            // placement method inserts it.
            var policyHeaders = new PolicyHeaders();

            // With sponsored lines present the header goes after the sponsored-flights banner;
            // otherwise it goes after the regular screen header.
            if (viewModel.SponsoredAvailLines != null && viewModel.SponsoredAvailLines.Any())
            {
                SetPolicyHeaderWithSponsors(availabilityScreen, viewModel, policyHeaders);
            }
            else
            {
                SetPolicyHeaders(availabilityScreen, viewModel, policyHeaders);
            }
        }

        #endregion
    }
}
