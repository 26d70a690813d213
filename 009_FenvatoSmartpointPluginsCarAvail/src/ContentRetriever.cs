/*
 * Builds car availability and car index lines that carry travel policy highlighting, and adds
 * policy column headers to the terminal screen. Search runs the base search and the policy fetch
 * in parallel, then sends the policy messages to the agent or clears old ones. The fetch replaces
 * the shared policyResponse field, and every later line request and terminal event reads that
 * field. Each line builder picks the ranking rules for the line's vendor and the active warning
 * rules for its vendor or places, then hands both to a policy line view model. When the terminal
 * raises its response event, the handler adds header rows if the last policy response applies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using CarAvailability.Module.Std;
using CarAvailability.Module.Std.ViewModels;
using Fenvato.PolicyGateway;
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.CommonLibrary.Interfaces;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Enterprise.Highlighting.Controls;
using Fenvato.Smartpoint.Enterprise.Highlighting.Helpers;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.Properties;
using Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.ViewModels;
using Fenvato.Smartpoint.Plugins.CarAvailability.Models;
using Fenvato.Smartpoint.Plugins.CarAvailability.ViewModels;
using Fenvato.Smartpoint.Plugins.CarAvailability.Views;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using SettingsHighlighting = Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings;
using NonLocalizableResourcesHighlighting = Fenvato.Smartpoint.Enterprise.Highlighting.Properties.NonLocalizableResources;
using NonLocalizablePolicyGatewayResources = Fenvato.PolicyGateway.Properties.NonLocalizableResources;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting
{
    /// <summary>
    /// The Content Retriever class for Car Availability Module with Policy Filtering.
    /// </summary>
    public class ContentRetriever : ContentRetrieve
    {
        /// <summary>
        /// The Stopwatch to calculate the time performing specific actions.
        /// </summary>
        private readonly Stopwatch watcher;

        /// <summary>
        /// The collection of policies to apply.
        /// </summary>
        private PolicyResponseModel policyResponse;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentRetriever"/> class.
        /// </summary>
        public ContentRetriever()
        {
            this.watcher = new Stopwatch();
            this.policyResponse = new PolicyResponseModel();
            // The handler is attached to the shared CoreHelper instance, so each terminal response
            // runs this instance's handler, which reads this instance's policyResponse.
            CoreHelper.Instance.OnReceiveResponseInTE += new EventHandler<CoreHelperEventArgs>(this.OnReceiveResponseInTeControl);
        }

        /// <summary>
        /// Performs the needed actions for search options.
        /// </summary>
        public override void Search()
        {
            Tracing.LogInformation(string.Format(NonLocalizableResourcesHighlighting.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, string.Format(NonLocalizablePolicyGatewayResources.INFO_SEARCH, NonLocalizableResources.MODULE)));

            // Parallel.Invoke returns only when both actions finish, so the checks below see the
            // response that GetPolicyRules stored. GetPolicyRules catches its own exceptions, so a
            // failed policy fetch does not stop the base search.
            Parallel.Invoke(
                () => { base.Search(); },
                () => { this.GetPolicyRules(); });

            // OfType keeps only PolicyMessageModel entries, so other message types in the
            // collection are not sent.
            if (this.policyResponse.MessagesCollection.Any())
            {
                Tracing.LogInformation(string.Format(
                    NonLocalizableResourcesHighlighting.TRACING_HEADER,
                    SettingsHighlighting.Default.AgencyName,
                    NonLocalizablePolicyGatewayResources.INFO_MESSAGES_FOUND));
                MessagesHelper.SendPolicyMessages(this.policyResponse.MessagesCollection.OfType<PolicyMessageModel>().ToList(), true);
            }
            else
            {
                // If the new response has no messages, any alerts already shown for this agency
                // are removed, so alerts from an earlier search do not stay on screen.
                if (AgentAlertsHelper.Instance.HasMessages())
                {
                    MessagesHelper.RemoveMessages(SettingsHighlighting.Default.AgencyName);
                }

                Tracing.LogInformation(string.Format(NonLocalizableResourcesHighlighting.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, NonLocalizablePolicyGatewayResources.INFO_NO_MESSAGES));
            }

            // The warning box needs both an Error status and a non-empty message. An Error with an
            // empty message is not shown to the agent.
            if (this.policyResponse.HighlightingStatus == ProviderStatus.Error && !string.IsNullOrEmpty(this.policyResponse.ErrorMessage))
            {
                MessagesHelper.ShowMessageBoxWrapper(this.policyResponse.ErrorMessage, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Gets the car line model with Policy Filter.
        /// </summary>
        /// <param name="model">The model with data for car.</param>
        /// <returns>The ISpan as car line model.</returns>
        public override SpanCarSegmentViewModel GetSpanAvailLine(CarAvailabilityLineModel model)
        {
            Dictionary<string, HighlightingRankingRuleModel> appliedPolicies = new Dictionary<string, HighlightingRankingRuleModel>();
            List<HighlightingWarningRuleModel> risks = new List<HighlightingWarningRuleModel>();
            bool isHighlightingEnabled = false;
            this.watcher.Restart();
            // With a NotApplicable status the view model gets an empty dictionary, an empty list
            // and a false flag. Any other status, Error included, runs the filters over whatever
            // rules the response holds.
            if (!this.policyResponse.HighlightingStatus.Equals(ProviderStatus.NotApplicable))
            {
                appliedPolicies = this.GetPoliciesApplied(model.Segment.Vendor.Code);
                // The segment overload matches warnings against the segment's own pickup and drop
                // locations.
                risks = this.GetRisksRelated(model.Segment);
                isHighlightingEnabled = true;
            }

            CarAvailabilityPolicyLineViewModel segmentViewModel = new CarAvailabilityPolicyLineViewModel(model, appliedPolicies, risks, isHighlightingEnabled)
            {
                Factory = this.Factory
            };

            this.watcher.Stop();
            return segmentViewModel;
        }

        /// <summary>
        /// Gets the car index line model with Policy Filter.
        /// </summary>
        /// <param name="location">The car location to search.</param>
        /// <param name="lineNumber">The line number in the index.</param>
        /// <param name="carSearch">The Car Search data.</param>
        /// <param name="insertAfter">The position to insert the line.</param>
        /// <returns>The ISpan as car index line model.</returns>
        public override SpanCarIndexViewModel GetSpanIndexLine(CarVendorLocation location, int lineNumber, CarAvailabilitySearch carSearch, int? insertAfter)
        {
            Dictionary<string, HighlightingRankingRuleModel> appliedPolicies = new Dictionary<string, HighlightingRankingRuleModel>();
            List<HighlightingWarningRuleModel> risks = new List<HighlightingWarningRuleModel>();
            bool isHighlightingEnabled = false;
            this.watcher.Restart();
            if (!this.policyResponse.HighlightingStatus.Equals(ProviderStatus.NotApplicable))
            {
                appliedPolicies = this.GetPoliciesApplied(location.Vendor.Code);
                // An index line has no segment, so warnings are matched against the search's
                // pickup and drop-off locations and the location's vendor code.
                risks = this.GetRisksRelated(location.Vendor.Code, carSearch.Location, carSearch.DropOffLocation);
                isHighlightingEnabled = true;
            }

            CarIndexPolicyLineViewModel indexViewModel = new CarIndexPolicyLineViewModel(location, lineNumber, carSearch, insertAfter, appliedPolicies, risks, isHighlightingEnabled)
            {
                Factory = this.Factory
            };

            this.watcher.Stop();
            return indexViewModel;
        }

        /// <summary>
        /// Gets the similar name line model.
        /// </summary>
        /// <param name="lineNumber">The line number in the index.</param>
        /// <param name="place">The place to search car availability.</param>
        /// <param name="carSearch">The Car Search data.</param>
        /// <param name="insertAfter">The position to insert the line.</param>
        /// <returns>The ISpan as similar names line model.</returns>
        public override SpanSimilarNameViewModel GetSpanIndexLine(int lineNumber, Place place, CarAvailabilitySearch carSearch, int? insertAfter)
        {
            // Similar-name lines get no policy or risk data. Only the Factory is passed on.
            return new SimilarNamesLineViewModel(lineNumber, place, carSearch, insertAfter)
            {
                Factory = this.Factory
            };
        }

        /// <summary>
        /// Add policy header column.
        /// </summary>
        /// <param name="terminal">The terminal Control.</param>
        internal static void AddPolicyHeaders(TEControl terminal)
        {
            // The sender is cast with as, so a sender that is not a TEControl arrives here as null
            // and nothing is changed.
            if (terminal == null)
            {
                return;
            }

            FlowDocument document = terminal.TerminalRTB.Document;
            // The screen is expected at block index 1, so at least two blocks are needed. With one
            // block or none, no header is added.
            if (document.Blocks.Count <= 1)
            {
                return;
            }

            // The availability screen is tried first. If the block is neither an
            // AvailabilityScreenView nor a CarIndexScreen, the method returns without changes.
            AvailabilityScreenView availabilityScreenView = document.Blocks.ElementAt(1) as AvailabilityScreenView;
            if (availabilityScreenView != null)
            {
                SetPolicyHeaders(availabilityScreenView);
                return;
            }

            CarIndexScreen carIndexScreen = document.Blocks.ElementAt(1) as CarIndexScreen;
            if (carIndexScreen == null)
            {
                return;
            }

            SetPolicyHeaders(carIndexScreen);
        }

        /// <summary>
        /// Set the headers into the Availability Screen.
        /// </summary>
        /// <param name="availabilityScreenView">The reference for availability header to add.</param>
        private static void SetPolicyHeaders(AvailabilityScreenView availabilityScreenView)
        {
            // Both named runs must be found before the column titles are rewritten. If only one
            // exists, neither is changed.
            SmartRun runLeft = ((Paragraph)availabilityScreenView).Inlines.OfType<SmartRun>().FirstOrDefault(s => s.Name == "HeaderColumnsLeft");
            SmartRun runRight = ((Paragraph)availabilityScreenView).Inlines.OfType<SmartRun>().FirstOrDefault(s => s.Name == "HeaderColumnsRight");

            if (runLeft != null && runRight != null)
            {
                // These fixed-width strings take the place of the column titles so the titles line
                // up with the policy columns.
                runLeft.Text = "            LOC A R TYPE   RATE      ";
                runRight.Text = "  CHG   APPROX TOTAL";
            }

            // The first InlineIterator marks where the result lines begin, and the header rows go
            // just before it. The column runs above are rewritten even if no iterator is found.
            InlineIterator start = ((Paragraph)availabilityScreenView).Inlines.OfType<InlineIterator>().FirstOrDefault();
            if (start != null)
            {
                // The 58-space indent moves the policy headers past the fixed-width columns.
                PolicyHeaders carHeaders = new PolicyHeaders
                {
                    LineIndent =
                    {
                        Text = new string(' ', 58)
                    }
                };

                // The inserts below leave the order LineBreak, PolicyHeaders, iterator. On a
                // second response event the iterator's previous inline is already PolicyHeaders,
                // so the method returns and no duplicate header is added.
                if (start.PreviousInline is PolicyHeaders)
                {
                    return;
                }

                ((Paragraph)availabilityScreenView).Inlines.InsertBefore(start, new LineBreak());
                ((Paragraph)availabilityScreenView).Inlines.InsertBefore(start, carHeaders);
                return;
            }

            // No iterator means there is nowhere to place the header row, so the case is only
            // traced.
            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, NonLocalizableResourcesHighlighting.ERROR_NO_HEADER_PLACEMENT));
        }

        /// <summary>
        /// Set the headers into the Car Index Screen.
        /// </summary>
        /// <param name="carIndexScreen">The reference for car index header to add.</param>
        private static void SetPolicyHeaders(CarIndexScreen carIndexScreen)
        {
            // The index screen has no named column runs to rewrite. Only the header row is
            // inserted, with the same check against duplicates.
            InlineIterator start = carIndexScreen.Inlines.OfType<InlineIterator>().FirstOrDefault();
            if (start != null)
            {
                PolicyHeaders carHeaders = new PolicyHeaders
                {
                    LineIndent =
                    {
                        Text = new string(' ', 58)
                    }
                };

                if (start.PreviousInline is PolicyHeaders)
                {
                    return;
                }

                carIndexScreen.Inlines.InsertBefore(start, new LineBreak());
                carIndexScreen.Inlines.InsertBefore(start, carHeaders);
                return;
            }

            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, NonLocalizableResourcesHighlighting.ERROR_NO_HEADER_PLACEMENT));
        }

        /// <summary>
        /// Get the applicable policies.
        /// </summary>
        private void GetPolicyRules()
        {
            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, string.Format(NonLocalizablePolicyGatewayResources.INFO_GET_POLICIES, NonLocalizableResources.MODULE)));
            // The model is replaced only when the previous response has rules or messages. An
            // empty previous response is kept as it is, including its status, until the gateway
            // call assigns a new one.
            if (this.policyResponse.HighlightingRulesCollection.Any() || this.policyResponse.MessagesCollection.Any())
            {
                this.policyResponse = new PolicyResponseModel();
            }

            try
            {
                // If the drop-off location is null or has an empty code, the destination falls
                // back to the pickup code. For example, a pickup of X with no drop-off gives
                // origin X and destination X.
                RoutingModel routingData = new RoutingModel
                {
                    OriginCode = base.Request.Location.Code,
                    DestinationCode = base.Request.DropOffLocation != null && !string.IsNullOrEmpty(base.Request.DropOffLocation.Code) ? base.Request.DropOffLocation.Code : base.Request.Location.Code,
                    DepartureDate = base.Request.PickupDateTime
                };

                // The request holds a single-leg itinerary, today's booking date and the GDS of
                // the current terminal connection.
                PolicyRequestModel request = new PolicyRequestModel
                {
                    GdsCode = UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds,
                    Itinerary = new List<RoutingModel>
                    {
                        routingData
                    },
                    BookingDate = DateTime.Now
                };

                // This assignment replaces the shared field that Search, the line builders and the
                // terminal handler all read. If the call throws, the field keeps what it held
                // before the try block.
                this.policyResponse = PolicyGateway.PolicyGateway.Instance.GetCarPolicies(request, SettingsHighlighting.Default.ProviderCode);
                if (this.policyResponse.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>().Any())
                {
                    // The tracing header is formatted first. Its result is then formatted again so
                    // that origin and destination fill the placeholders in the found-policies
                    // text.
                    Tracing.LogInformation(string.Format(string.Format(NonLocalizableResources.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, NonLocalizablePolicyGatewayResources.INFO_POLICIES_FOUND), request.Itinerary.First().OriginCode, request.Itinerary.First().DestinationCode));
                }
                else
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, NonLocalizablePolicyGatewayResources.INFO_NO_POLICIES));
                }

                if (this.policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>().Any())
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, string.Format(NonLocalizablePolicyGatewayResources.INFO_RISKS_FOUND, request.Itinerary.First().OriginCode, request.Itinerary.First().DestinationCode)));
                }
                else
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, NonLocalizablePolicyGatewayResources.INFO_NO_RISKS));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so Search goes on with whatever
                // response the field holds.
                Tracing.LogError(ex, string.Format(NonLocalizableResources.TRACING_HEADER, SettingsHighlighting.Default.AgencyName, NonLocalizablePolicyGatewayResources.ERROR_GET_POLICIES_FAIL));
            }
        }

        /// <summary>
        /// Gets the Policies Applied for specific vendor.
        /// </summary>
        /// <param name="vendorCode">The vendor code of current.</param>
        /// <returns>The collection of HighlightingRankingRuleModel.</returns>
        private Dictionary<string, HighlightingRankingRuleModel> GetPoliciesApplied(string vendorCode)
        {
            // Rules are kept per Level, taking the first rule for each level in collection order.
            // For example, two level-A rules and one level-B rule for the vendor give two entries,
            // and A maps to the first A rule.
            var appliedPolicies = this.policyResponse.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>()
                .Where(p => p.VendorCode.Equals(vendorCode))
                .Select(p => new { p.Level, p })
                .GroupBy(p => p.Level).ToDictionary(k => k.Key, v => v.First().p);

            Tracing.LogInformation(Properties.NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizablePolicyGatewayResources.INFO_POLICIES_FOR_VENDOR, appliedPolicies.Count, vendorCode));

            return appliedPolicies;
        }

        /// <summary>
        /// Gets the Risks for current slice.
        /// </summary>
        /// <param name="currentSegment">The Car Rental Segment of current.</param>
        /// <returns>The collection of HighlightingWarningRuleModel.</returns>
        private List<HighlightingWarningRuleModel> GetRisksRelated(CarRentalSegment currentSegment)
        {
            // A warning is kept if it is not Inactive and it matches the vendor, the pickup city,
            // the pickup country, the pickup airport, or, when a drop location exists and is an
            // airport, the drop airport. A single match is enough.
            var risks = this.policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>()
                .Where(r => r.Status != WarningStatus.Inactive &&
                    (r.VendorCode.Equals(currentSegment.Vendor.Code) ||
                     r.CityCode.Equals(currentSegment.Location.CityCode) ||
                     r.CountryCode.Equals(currentSegment.Location.CountryCode) ||
                     (currentSegment.Location.IsAirport && r.AssociatedAirports.Contains(currentSegment.Location.Code)) ||
                     (currentSegment.DropLocation != null && currentSegment.DropLocation.IsAirport && r.AssociatedAirports.Contains(currentSegment.DropLocation.Code)))).ToList();
            // The segment is formatted into the trace with its string form, next to the number of
            // risks found.
            Tracing.LogInformation(Properties.NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizablePolicyGatewayResources.INFO_RISKS_FOR_PROPERTY, risks.Count, currentSegment));

            return risks;
        }

        /// <summary>
        /// Gets the Risks for current slice.
        /// </summary>
        /// <param name="vendorCode">The vendor code of current.</param>
        /// <param name="location">The pick up location.</param>
        /// <param name="dropLocation">The drop off location.</param>
        /// <returns>The collection of HighlightingWarningRuleModel.</returns>
        private List<HighlightingWarningRuleModel> GetRisksRelated(string vendorCode, IataLocation location, IataLocation dropLocation)
        {
            // The criteria are the same as in the segment overload, but they come from separate
            // arguments. The drop-off location is checked only if it is not null and is an
            // airport.
            var risks = this.policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>()
                .Where(r => r.Status != WarningStatus.Inactive &&
                    (r.VendorCode.Equals(vendorCode) ||
                     r.CityCode.Equals(location.CityCode) ||
                     r.CountryCode.Equals(location.CountryCode) ||
                     (location.IsAirport && r.AssociatedAirports.Contains(location.Code)) ||
                     (dropLocation != null && dropLocation.IsAirport && r.AssociatedAirports.Contains(dropLocation.Code)))).ToList();
            Tracing.LogInformation(Properties.NonLocalizableResources.TRACING_HEADER + string.Format(NonLocalizablePolicyGatewayResources.INFO_RISKS_FOR_PROPERTY, risks.Count, vendorCode));

            return risks;
        }

        /// <summary>
        /// Event Handler for received response in TE Control.
        /// </summary>
        /// <param name="sender">The TE Control information source.</param>
        /// <param name="e">The information of event.</param>
        private void OnReceiveResponseInTeControl(object sender, CoreHelperEventArgs e)
        {
            TEControl teControl = sender as TEControl;
            // The status comes from the last GetPolicyRules call. Before any search, the status is
            // the one set on the new PolicyResponseModel in the constructor.
            if (!this.policyResponse.HighlightingStatus.Equals(ProviderStatus.NotApplicable))
            {
                ContentRetriever.AddPolicyHeaders(teControl);
            }
        }
    }
}
