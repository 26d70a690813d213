/*
 * ContentRetriever adds company policy highlighting to the hotel search screens. Each search runs
 * the base search and a policy-gateway lookup side by side, and the lookup's result is kept in the
 * single `policyResponse` field. That response drives several things: agent messages are sent or
 * cleared after the search, availability and index lines get their ranking and warning rules
 * filtered per property, and a header row is added to the terminal whenever it receives a
 * response. Unless the response status is Error, the line builders and the header code read
 * whatever response the field holds when they run.
 */
namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using global::HotelAvailability.Module.Std;
    using Fenvato.MvvmHelper.ViewModels;
    using Fenvato.PolicyGateway.Models;
    using Fenvato.PolicyGateway.Models.Highlighting;
    using Fenvato.Smartpoint.CommonLibrary.Interfaces;
    using Fenvato.Smartpoint.Controls;
    using Fenvato.Smartpoint.Enterprise.Highlighting.Controls;
    using Fenvato.Smartpoint.Enterprise.Highlighting.Helpers;
    using Fenvato.Smartpoint.Helpers;
    using Fenvato.Smartpoint.Helpers.AgentAlerts;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.Properties;
    using Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.ViewModels;
    using Fenvato.Smartpoint.Plugins.HotelAvailability.ViewModels;
    using Fenvato.Smartpoint.Plugins.HotelAvailability.Views;
    using Fenvato.TravelData;
    using Message = Fenvato.PolicyGateway.Models.PolicyMessageModel;

    #endregion

    public class ContentRetriever : ContentRetrieve
    {
        private Stopwatch watcher;

        /// <summary>
        /// The policy data shared by every method here. It starts as an empty model, so the `Any()`
        /// and status checks have something to read before the first lookup. `GetPolicyRules`
        /// replaces it as a whole rather than changing it in place.
        /// </summary>
        private PolicyResponseModel policyResponse;

        public ContentRetriever()
        {
            this.watcher = new Stopwatch();
            this.policyResponse = new PolicyResponseModel();
            // Every response shown in a terminal control raises this event, and the handler passes
            // the sending terminal on to `AddPolicyHeaders`.
            CoreHelper.Instance.OnReceiveResponseInTE += this.OnReceiveResponseInTeControl;
        }

        public override void Search()
        {
            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, string.Format(PolicyGateway.Properties.NonLocalizableResources.INFO_SEARCH, NonLocalizableResources.MODULE)));
            // `Parallel.Invoke` returns only after both actions finish, so the checks below see
            // the response this lookup stored. If the gateway call threw, they see the reset or
            // earlier model that `GetPolicyRules` left in place.
            Parallel.Invoke(() => base.Search(), () => this.GetPolicyRules());
            // Policy messages are forwarded as agent messages. If there are none, any existing
            // agency messages are removed so alerts from an earlier search do not stay on screen.
            if (this.policyResponse.MessagesCollection.Any())
            {
                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, PolicyGateway.Properties.NonLocalizableResources.INFO_MESSAGES_FOUND));
                this.policyResponse.MessagesCollection.OfType<Message>().ToList().SendPolicyMessages();
            }
            else
            {
                if (AgentAlertsHelper.Instance.HasMessages())
                {
                    MessagesHelper.RemoveMessages(Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName);
                }

                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, PolicyGateway.Properties.NonLocalizableResources.INFO_NO_MESSAGES));
            }

            // The box appears only when the status is Error and the response carries error text;
            // an Error status without text shows nothing here.
            if (this.policyResponse.HighlightingStatus == ProviderStatus.Error && !string.IsNullOrEmpty(this.policyResponse.ErrorMessage))
            {
                MessagesHelper.ShowMessageBoxWrapper(this.policyResponse.ErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Follows the same steps as `Search` for the hotel list, except that no error box is shown
        /// when the provider reports an error.
        /// </summary>
        public override void SearchHotelList()
        {
            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, string.Format(PolicyGateway.Properties.NonLocalizableResources.INFO_SEARCH, NonLocalizableResources.MODULE)));
            Parallel.Invoke(() => base.SearchHotelList(), () => this.GetPolicyRules());
            if (this.policyResponse.MessagesCollection.Any())
            {
                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, PolicyGateway.Properties.NonLocalizableResources.INFO_MESSAGES_FOUND));
                this.policyResponse.MessagesCollection.OfType<Message>().ToList().SendPolicyMessages();
            }
            else
            {
                if (AgentAlertsHelper.Instance.HasMessages())
                {
                    MessagesHelper.RemoveMessages(Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName);
                }

                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, PolicyGateway.Properties.NonLocalizableResources.INFO_NO_MESSAGES));
            }
        }

        /// <summary>
        /// Builds one availability line. When the provider status is Error, the line gets an empty
        /// rule dictionary, an empty risk list and `drawRisks` set to false, so it renders without
        /// highlighting; otherwise the rules are filtered for this property's vendor and location.
        /// </summary>
        public override HotelAvailabilityLineBaseViewModel GetHotelLineSpan(
            HotelProperty hotelProperty,
            int lineNumber,
            string errorMessage,
            Fenvato.TravelData.Search.HotelSearch hotelSearch,
            int? insertAfter,
            SimpleViewModelBase parentViewModel)
        {
            var policiesApplied = new Dictionary<string, HighlightingRankingRuleModel>();
            var risksRelated = new List<HighlightingWarningRuleModel>();
            var drawRisks = false;
            this.watcher.Restart();
            if (!this.policyResponse.HighlightingStatus.Equals(ProviderStatus.Error))
            {
                policiesApplied = this.GetPoliciesApplied(hotelProperty.Vendor.Code);
                risksRelated = this.GetRisksRelated(hotelProperty);
                drawRisks = true;
            }

            return new HotelAvailabilityLineViewModel(hotelProperty, lineNumber, errorMessage, hotelSearch, insertAfter, parentViewModel, policiesApplied, risksRelated, drawRisks);
        }

        /// <summary>
        /// This is the index-screen version of `GetHotelLineSpan`, with the same Error fallback of
        /// empty rules and no risk drawing.
        /// </summary>
        public override HotelIndexBaseViewModel GetIndexLineSpan(HotelProperty hotelProperty, int lineNumber, Fenvato.TravelData.Search.HotelSearch searchParameters, SimpleViewModelBase parentViewModel)
        {
            var policiesApplied = new Dictionary<string, HighlightingRankingRuleModel>();
            var risksRelated = new List<HighlightingWarningRuleModel>();
            var drawRisks = false;
            this.watcher.Restart();
            if (!this.policyResponse.HighlightingStatus.Equals(ProviderStatus.Error))
            {
                policiesApplied = this.GetPoliciesApplied(hotelProperty.Vendor.Code);
                risksRelated = this.GetRisksRelated(hotelProperty);
                drawRisks = true;
            }

            return new HotelIndexItemViewModel(hotelProperty, lineNumber, searchParameters, parentViewModel, policiesApplied, risksRelated, drawRisks);
        }

        /// <summary>
        /// Room rate lines take no policy data, so they are built directly.
        /// </summary>
        public override HotelRoomRatesLineBaseViewModel GetHotelRoomRateLineSpan(HotelRoom room, int lineNumber, Fenvato.TravelData.Search.HotelSearch hotelSearch, HotelProperty hotelProperty, int? insertAfter)
        {
            return new HotelRoomRatesLineViewModel(lineNumber, room, hotelSearch, hotelProperty, insertAfter);
        }

        /// <summary>
        /// Asks the gateway for hotel policies and stores the result in `policyResponse`. Any
        /// exception is logged and swallowed, so the parallel search still completes, and the field
        /// keeps whatever it held after the reset check below.
        /// </summary>
        private void GetPolicyRules()
        {
            Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, string.Format(PolicyGateway.Properties.NonLocalizableResources.INFO_GET_POLICIES, NonLocalizableResources.MODULE)));
            // The previous response is replaced with an empty one only if it held rules or
            // messages. A previous response with neither is kept as it is, status included, if the
            // gateway call below throws.
            if (this.policyResponse.HighlightingRulesCollection.Any() || this.policyResponse.MessagesCollection.Any())
            {
                this.policyResponse = new PolicyResponseModel();
            }

            try
            {
                // The stay is sent as a single-leg itinerary: the search location is both origin
                // and destination, and check-in is the departure date.
                var routingModel = new RoutingModel
                                       {
                                           OriginCode = this.Request.Location.Code,
                                           DestinationCode = this.Request.Location.Code,
                                           DepartureDate = this.Request.CheckInDate
                                       };
                // The GDS code comes from the connection of the terminal control currently active
                // in the UI, and the booking date is the local time of the request.
                var policyRequest = new PolicyRequestModel
                                        {
                                            GdsCode = UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds,
                                            Itinerary = new List<RoutingModel> { routingModel },
                                            BookingDate = DateTime.Now
                                        };
                this.policyResponse = Fenvato.PolicyGateway.PolicyGateway.Instance.GetHotelPolicies(policyRequest, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.ProviderCode);
                if (this.policyResponse.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>().Any())
                {
                    // The inner format builds the traced header text, and the outer format then
                    // fills that text with the origin and destination codes.
                    Tracing.LogInformation(string.Format(
                    string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, PolicyGateway.Properties.NonLocalizableResources.INFO_POLICIES_FOUND), 
                    policyRequest.Itinerary.First().OriginCode, 
                    policyRequest.Itinerary.First().DestinationCode));
                }
                else
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, PolicyGateway.Properties.NonLocalizableResources.INFO_NO_POLICIES));
                }

                if (this.policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>().Any())
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, string.Format(PolicyGateway.Properties.NonLocalizableResources.INFO_RISKS_FOUND, policyRequest.Itinerary.First().OriginCode, policyRequest.Itinerary.First().DestinationCode)));
                }
                else
                {
                    Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, PolicyGateway.Properties.NonLocalizableResources.INFO_NO_RISKS));
                }
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, PolicyGateway.Properties.NonLocalizableResources.ERROR_GET_POLICIES_FAIL));
            }
        }

        /// <summary>
        /// Headers are added only when the status is not Error, the sender is a terminal, and its
        /// document has at least two blocks. The second block (index 1) is tried first as an
        /// availability screen and then as a hotel index screen; any other block type is left
        /// alone.
        /// </summary>
        private void AddPolicyHeaders(TEControl terminal)
        {
            if (this.policyResponse.HighlightingStatus.Equals(ProviderStatus.Error))
            {
                return;
            }

            if (terminal == null)
            {
                return;
            }

            var document = terminal.TerminalRTB.Document;
            // `ElementAt(1)` below needs a second block, so one block or none returns early.
            if (document.Blocks.Count <= 1)
            {
                return;
            }

            var hotelAvailabilityScreenView = document.Blocks.ElementAt(1) as AvailabilityScreenView;
            if (hotelAvailabilityScreenView != null)
            {
                this.SetPolicyHeaders(hotelAvailabilityScreenView);
                return;
            }

            var hotelIndexScreenView = document.Blocks.ElementAt(1) as HotelIndexScreenView;
            if (hotelIndexScreenView == null)
            {
                return;
            }

            this.SetPolicyHeaders(hotelIndexScreenView);
        }

        /// <summary>
        /// Makes room for the policy columns on the availability screen by shortening the first run
        /// of exactly seven spaces to three. A line break and a `PolicyHeaders` row with a 58-space
        /// indent then go in just before the first `InlineIterator`.
        /// </summary>
        private void SetPolicyHeaders(AvailabilityScreenView hotelAvailabilityScreenView)
        {
            var run = hotelAvailabilityScreenView.Inlines.OfType<Run>().FirstOrDefault(r => r.Text.Equals("       "));
            if (run != null)
            {
                run.Text = new string(' ', 3);
            }

            var inlineIterator = hotelAvailabilityScreenView.Inlines.OfType<InlineIterator>().FirstOrDefault();
            if (inlineIterator != null)
            {
                var policies = new PolicyHeaders { LineIndent = { Text = new string(' ', 58) } };
                // The headers sit directly before the iterator, so if they are already there this
                // is a repeat response and nothing more is inserted.
                if (inlineIterator.PreviousInline is PolicyHeaders)
                {
                    return;
                }

                hotelAvailabilityScreenView.Inlines.InsertBefore(inlineIterator, new LineBreak());
                hotelAvailabilityScreenView.Inlines.InsertBefore(inlineIterator, policies);
            }
            else
            {
                // Without an iterator there is no place to put the headers, so the case is only
                // traced.
                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.NonLocalizableResources.ERROR_NO_HEADER_PLACEMENT));
            }
        }

        /// <summary>
        /// The index screen works the same way with different widths: a run of exactly eight spaces
        /// becomes seven, and the headers are indented by 57 spaces.
        /// </summary>
        private void SetPolicyHeaders(HotelIndexScreenView hotelIndexScreenView)
        {
            var run = hotelIndexScreenView.Inlines.OfType<Run>().FirstOrDefault(r => r.Text.Equals("        "));
            if (run != null)
            {
                run.Text = new string(' ', 7);
            }

            var inlineIterator = hotelIndexScreenView.Inlines.OfType<InlineIterator>().FirstOrDefault();
            if (inlineIterator != null)
            {
                var policies = new PolicyHeaders { LineIndent = { Text = new string(' ', 57) } };
                // As on the availability screen, this checks the inline before the iterator,
                // where headers are inserted.
                if (inlineIterator.PreviousInline is PolicyHeaders)
                {
                    return;
                }

                hotelIndexScreenView.Inlines.InsertBefore(inlineIterator, new LineBreak());
                hotelIndexScreenView.Inlines.InsertBefore(inlineIterator, policies);
            }
            else
            {
                Tracing.LogInformation(string.Format(NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.NonLocalizableResources.ERROR_NO_HEADER_PLACEMENT));
            }
        }

        /// <summary>
        /// Keeps ranking rules whose vendor code equals `vendorCode`, groups them by `Level`, and
        /// keeps the first rule of each level, keyed by that level. For example, three matching
        /// rules at levels "1", "1" and "2" give two entries, and "1" maps to the earlier of its
        /// two rules. Grouping first means each key is unique when the dictionary is built.
        /// </summary>
        private Dictionary<string, HighlightingRankingRuleModel> GetPoliciesApplied(string vendorCode)
        {
            var policiesApplied = this.policyResponse.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>().Where(p => p.VendorCode.Equals(vendorCode)).Select(p => new { p.Level, p }).GroupBy(p => p.Level).ToDictionary(k => k.Key, v => v.First().p);
            Tracing.LogInformation(NonLocalizableResources.TRACING_HEADER + string.Format(PolicyGateway.Properties.NonLocalizableResources.INFO_POLICIES_FOR_VENDOR, policiesApplied.Count, vendorCode));
            return policiesApplied;
        }

        /// <summary>
        /// Collects the warning rules that apply to a property. A rule counts if its status is not
        /// None and any one of these holds: its vendor code matches, its city code matches the
        /// location code, its country code matches, or the location is an airport listed in the
        /// rule's `AssociatedAirports`. For instance, a rule for another vendor still applies if
        /// its city code equals the property's location code.
        /// </summary>
        private List<HighlightingWarningRuleModel> GetRisksRelated(HotelProperty currentProperty)
        {
            var risksRelated = this.policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>()
                .Where(r => r.Status != WarningStatus.None && (r.VendorCode.Equals(currentProperty.Vendor.Code) || r.CityCode.Equals(currentProperty.Location.Code) || r.CountryCode.Equals(currentProperty.Location.CountryCode) || (currentProperty.Location.IsAirport && r.AssociatedAirports.Contains(currentProperty.Location.Code))))
                .ToList();
            Tracing.LogInformation(NonLocalizableResources.TRACING_HEADER + string.Format(PolicyGateway.Properties.NonLocalizableResources.INFO_RISKS_FOR_PROPERTY, risksRelated.Count, currentProperty));
            return risksRelated;
        }

        private void OnReceiveResponseInTeControl(object sender, CoreHelperEventArgs e)
        {
            // A sender that is not a `TEControl` becomes null, which `AddPolicyHeaders` ignores.
            var terminal = sender as TEControl;
            this.AddPolicyHeaders(terminal);
        }
    }
}
