using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Enterprise.Highlighting.Controls;
using Fenvato.Smartpoint.Enterprise.Highlighting.Helpers;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Properties;
using Fenvato.Smartpoint.Plugins.FocalpointShopping;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Views;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Views.Maps;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Fenvato.PolicyGateway;
using Fenvato.PolicyGateway.Comparers;
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.TravelData;
using Fenvato.TravelData.Domain.Common;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Search;
using HighlightingProperties = Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Image = System.Windows.Controls.Image;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common
{
    /// <summary>
    /// Base class to search for flights and build the shop options values. 
    /// </summary>
    public abstract class BaseContentRetriever : BaseShoppingAvail
    {
        #region private fields

        private const string FileResourcePath = "Fenvato.Smartpoint.Plugins.FocalpointShopping.Module.SPPro.Common.Styles.MapStyles.xaml";
        private const string invalidCharactersDeleteDIs = "..@";
        /// <summary>
        /// Used to do couting time and write the out put at the bottom of the footer.
        /// </summary>
        protected Stopwatch watcher = new Stopwatch();

        /// <summary>
        /// Policies and messages for current enviroment.
        /// </summary>
        private PolicyResponseModel policyResponse = new PolicyResponseModel();

        /// <summary>
        /// Object for locks.
        /// </summary>
        private object locker = new object();

        #endregion private fields

        /// <summary>
        /// Initializes a new instance and subscribes to the terminal response and panel opened events.
        /// </summary>
        public BaseContentRetriever()
        {
            // These are subscriptions to shared singletons and nothing here removes them. Every
            // instance stays subscribed, so each new instance adds another handler for terminal
            // responses and panel openings.
            CoreHelper.Instance.OnReceiveResponseInTE += OnReceiveResponseInTeControl;
            UIHelper.Instance.OnPanelOpened += OnPanelOpened;
        }

        #region abstract methods

        /// <summary>
        /// Main Search method. This method is used to perform the air availability request and then to display the
        /// results in the correct manner.
        /// </summary>
        public abstract void DoSearch();

        /// <summary>
        /// This method get all the shop option for a specific shop option.
        /// </summary>
        /// <param name="shopOption">The current shop option.</param>
        /// <param name="isUnbookedRequest">Indicate if the shop option was found through an unbooked request.</param>
        /// <param name="isMoreDisplay">Indicate if the current option is from a more or less display.</param>
        /// <param name="isBestBuyDisplay">Indicate if the current option is for best buy display.</param>
        /// <param name="itineraryIndex">Itiniary index.</param>
        /// <param name="lineNumber">Line number where the shop option code has to be render.</param>
        /// <param name="isSameDayFlights">Indicate if is short haul.</param>
        /// <param name="twoFSInTEControl">Indicate if user has indicated the display of 2F* in the TEControl.</param>
        /// <param name="policiesAppliedPerSegment">List of policies per segment to highlight the options correctly.</param>
        /// <param name="risksRelatedPerSegment">List of risks per segment to highlight the options correctly.</param>
        /// <param name="isPolicyEnabled">True if the policies are enabled for display, false otherwise.</param>
        /// <returns>The ShoppingOptionViewModelBase containing all the shop option details.</returns>
        public abstract ShoppingOptionViewModelBase DoGetSpanLine(FlightShopOption shopOption, bool isUnbookedRequest, bool isMoreDisplay, bool isBestBuyDisplay, int itineraryIndex, int lineNumber, bool isSameDayFlights, bool twoFSInTEControl, Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>> policiesAppliedPerSegment, Dictionary<string, List<HighlightingWarningRuleModel>> risksRelatedPerSegment, bool isPolicyEnabled);
        #endregion abstract methods
        #region BaseShoppingAvail implementation

        /// <inheritdoc/>
        public override void Search()
        {
            Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_SEARCH, Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Properties.NonLocalizableResources.MODULE)));

            // Runs the flight search and the policy lookup at the same time and returns only when
            // both have finished. Message handling below reads policyResponse, so it has to come
            // after this call.
            Parallel.Invoke(() => DoSearch(), () => GetPolicyRules());
            if (policyResponse.MessagesCollection.Any())
            {
                Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_MESSAGES_FOUND2));
                MessagesHelper.SendPolicyMessages(policyResponse.MessagesCollection.OfType<PolicyMessageModel>().ToList(), true);
            }
            else
            {
                // When there are no policy messages, agency alerts left over from an earlier
                // search are removed, so they don't carry over to the new results.
                if (AgentAlertsHelper.Instance.HasMessages())
                    MessagesHelper.RemoveMessages(HighlightingProperties.Settings.Default.AgencyName);

                Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_NO_MESSAGES2));
            }

            // The error text is shown only for an Error status that carries a message. A Fail
            // status, or an Error with an empty message, produces no dialog.
            if (policyResponse.HighlightingStatus == ProviderStatus.Error && !string.IsNullOrEmpty(policyResponse.ErrorMessage))
            {
                MessagesHelper.ShowMessageBoxWrapper(policyResponse.ErrorMessage, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <inheritdoc/>
        public override ShoppingOptionViewModelBase GetSpanLine(FlightShopOption shopOption, bool isUnbookedRequest, bool isMoreDisplay, bool isBestBuyDisplay, int itineraryIndex, int lineNumber, bool isSameDayFlights, bool twoFSInTEControl)
        {

            var policiesAppliedPerSegment = new Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>>();
            var risksRelatedPerSegment = new Dictionary<string, List<HighlightingWarningRuleModel>>();
            var isPolicyEnabled = false;

            // The footer shows this stopwatch, so the processing time covers only the last
            // GetSpanLine call, from policy extraction through building the view model.
            watcher.Restart();
            // Policy data is skipped only when the status is Fail. An Error status still gets
            // per-segment extraction, so it works from whatever rules the response holds, which
            // can be none.
            if (!policyResponse.HighlightingStatus.Equals(ProviderStatus.Fail))
            {
                // Get the policies per segment
                policiesAppliedPerSegment = this.GetPoliciesAppliedPerSegment(shopOption.GetItineraryOptions);

                // Get the risks per segment
                risksRelatedPerSegment = this.GetRisksRelatedPerSegment(shopOption.GetItineraryOptions);
                isPolicyEnabled = true;
            }

            var viewModel = DoGetSpanLine(shopOption, isUnbookedRequest, isMoreDisplay, isBestBuyDisplay, itineraryIndex, lineNumber, isSameDayFlights, twoFSInTEControl, policiesAppliedPerSegment, risksRelatedPerSegment, isPolicyEnabled);

            watcher.Stop();

            return viewModel;
        }

        /// <inheritdoc/>
        public override void RenderHeader(ref Span header)
        {
            // Do nothing
        }

        /// <inheritdoc/>
        public override void RenderFooter(ref Span footer)
        {
            footer.Inlines.Clear();

            footer.Inlines.Add(new SeparatorLine() { UseCurrentTEControlWidth = true });

            footer.Inlines.Add(new Bold(new Run("Processing time: ")));
            // The time is formatted as hours, minutes and seconds, so anything under one second
            // shows as 00:00:00. For example, 1500 ms shows as 00:00:01.
            var elapsed = string.Format("{0:hh\\:mm\\:ss}", TimeSpan.FromMilliseconds(watcher.ElapsedMilliseconds));
            footer.Inlines.Add(new Run(elapsed));
        }

        /// <inheritdoc/>
        public override ResourceDictionary GetStyle()
        {
            var assembly = Assembly.GetExecutingAssembly();
            ResourceDictionary baseStyles = null;
            // The stream is null when no resource with this name is embedded in the assembly. In
            // that case the method returns an empty dictionary instead of null.
            using (var stream = assembly.GetManifestResourceStream(FileResourcePath))
            {
                if (stream != null)
                    baseStyles = XamlReader.Load(stream) as ResourceDictionary;
            }

            return baseStyles ?? new ResourceDictionary();
        }

        /// <inheritdoc/>
        public override void AddActions(ShoppingOptionViewModelBase viewModelBase)
        {
            // Do nothing
        }

        /// <inheritdoc/>
        public override void AddAdditionalContent(ShoppingOptionViewModelBase viewModelBase)
        {
            // Do nothing
        }

        #endregion BaseShoppingAvail implementation

        #region Bookings

        /// <inheritdoc/>
        public override void DoIBook(Collection<AirSegment> collection, AirfareQuote airfareQuoteData, AirfareSearchCriteria airfareSearchCriteria, Collection<AirSegment> existingItineraryData, string factoryNameData, Amount fareAmountData)
        {
            // Do nothing
        }

        /// <inheritdoc/>
        public override void DoIRebook(Collection<AirSegment> collection, AirfareQuote airfareQuoteData, AirfareSearchCriteria airfareSearchCriteria, Collection<AirSegment> existingItineraryData, bool isBestBuyOptionData, Collection<FlightGroupCollection> itineraryOptionsData, string factoryNameData, int itiniraryIndexData, Amount fareAmountData, bool isForceFareData)
        {
            // Do nothing
        }

        /// <summary>
        /// Delete all DIs remark that indicate the air segment was upsell using the TRIAL.
        /// </summary>
        /// <param name="factory">The factory to call the call the sent the command to delete the DIs.</param>
        /// <param name="bf">Current bookinf file.</param>
        /// <returns>Indicate if the remarks was deleted.</returns>
        public static bool DeleteDIs(GalileoFactory factory, BookingFile bf)
        {
            var retrunValue = false;
            var currentControl = UIHelper.Instance.CurrentTEControl;
            // Needed for est gds specifics settings.
            var gdsInUse = currentControl.Connection.ConnectionType.Gds;

            var qtListToDelete = new List<int>();

            // This is the expression: SP12345/P98765/01.02
            // Need to match the refund type
            var diRegEx = @"\#S(\d*[\@\.\-]?)*/P(\d*[\@\.\-]?)*/\d*[\@\.]?\d*\/\#";

            var diListToDelete = LoadDiRemarks(bf, gdsInUse, diRegEx);
            foreach (var remark in bf.Remarks)
            {
                // Matching QT remarks are only collected, never deleted. They only affect the
                // return value below.
                if (Regex.IsMatch(remark.Text, diRegEx) ||
                    Regex.IsMatch(remark.Text.Replace(".", "@"), diRegEx))
                {
                    qtListToDelete.Add(remark.Number);
                }
            }

            // Now delete all DIs based on operating carriers
            if (diListToDelete.Any())
            {
                retrunValue = DeleteDiRemarks(factory, gdsInUse, diListToDelete);
            }

            // Return true is there was DIs or QTs to be deleted or in the event here were no DIs or QTs.
            // Returning False will prevent LFs to be added if there in TEControl.
            return retrunValue || !diListToDelete.Any() && !qtListToDelete.Any();
        }

        /// <summary>
        /// Searches over Booking file remarks to find all the DIs to be deleted.
        /// </summary>
        /// <param name="bf">Currently loaded booking file object.</param>
        /// <param name="host">Current GDS type in use.</param>
        /// <param name="regExpression">Regular expression to use for finding the correct fare quote remarks to be deleted.</param>
        /// <returns></returns>
        private static List<int> LoadDiRemarks(BookingFile bf, Gds host, string regExpression)
        {
            var remarkListinBookingFile = new List<int>();
            // Remarks are collected only for Galileo and Apollo. Any other GDS gets an empty list,
            // and then DeleteDIs sends no command.
            if (host == Gds.Galileo)
            {
                foreach (var remark in bf.InvoiceRemarks)
                {
                    if (Regex.IsMatch(remark.Text, regExpression))
                    {
                        remarkListinBookingFile.Add(remark.Number);
                    }
                }
            }
            else if (host == Gds.Apollo)
            {
                foreach (var remark in bf.Remarks)
                {
                    if (Regex.IsMatch(remark.Text, regExpression) ||
                        Regex.IsMatch(remark.Text.Replace("@", "."), regExpression))
                    {
                        remarkListinBookingFile.Add(remark.Number);
                    }
                }
            }
            return remarkListinBookingFile;
        }

        private static bool DeleteDiRemarks(GalileoFactory factory, Gds host, List<int> diRemarkList)
        {
            var command = "";
            var isRemarkDeleted = false;
            if (host == Gds.Galileo)
            {
                // For example, the numbers 2 and 5 might produce "DI.2.5@". If the number list
                // formats as empty, the command becomes "DI.@". A trailing ".@" is treated as
                // invalid and no command is sent.
                command = "DI." + Enterprise.Extensions.Extensions.GetGalileoFormatFromListOfNumbers(diRemarkList) + "@";
                if (!command.EndsWith(invalidCharactersDeleteDIs))
                {
                    factory.SendTerminalCommand(command);
                    isRemarkDeleted = true;
                }
            }
            else if (host == Gds.Apollo)
            {
                // Apollo uses '+' between remark numbers and its own command prefix and suffix.
                // For this command to end in ".@", the formatted number list itself would have to
                // end that way.
                command = "C:" + Enterprise.Extensions.Extensions.GetGalileoFormatFromListOfNumbers(diRemarkList).Replace(".", "+") + "¤:5";
                if (!command.EndsWith(invalidCharactersDeleteDIs))
                {
                    factory.SendTerminalCommand(command);
                    isRemarkDeleted = true;
                }
            }
            return isRemarkDeleted;
        }

        /// <summary>
        /// Removes the quoted/filed fare prior to sell new segments. At this moment only removes filed Fares
        /// </summary>
        public static void RemoveQuotedSegmentsBeforeSellingNewSegments()
        {
            // The segment cancel uses the segment numbers of the first filed fare only.
            // FirstOrDefault returns null for an empty list, so the list must not be empty here.
            if (QuotedFiledFares != null)
            {
                var factory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory as GalileoFactory;
                if (factory != null)
                {
                    string command = string.Empty;
                    // Segments are cancelled before the DIs are deleted. The booking file passed
                    // to DeleteDIs is retrieved after this cancel.
                    command = "X" + Enterprise.Extensions.Extensions.GetGalileoFormatFromListOfNumbers(new List<int>(QuotedFiledFares.FirstOrDefault().SegmentNumbers));
                    factory.SendTerminalCommand(command);

                    DeleteDIs(factory, factory.RetrieveCurrentBookingFile()); /*delete also old DIs if any*/
                    // For more than one filed fare, all fare numbers are joined in the Galileo
                    // list format. For exactly one, its number is used directly.
                    if (QuotedFiledFares.Count > 1)
                    {
                        command = "FX" + Enterprise.Extensions.Extensions.GetGalileoFormatFromListOfNumbers(new List<int>(QuotedFiledFares.Select(ff => ff.Number)));
                    }
                    else
                    {
                        command = "FX" + QuotedFiledFares.FirstOrDefault().Number;
                    }

                    factory.SendTerminalCommand(command);
                }
            }
        }

        #endregion Bookings

        /// <summary>
        /// This property is static, so the quoted filed fares are shared by every instance.
        /// RemoveQuotedSegmentsBeforeSellingNewSegments does nothing while it is null.
        /// </summary>
        internal static List<AirFiledFareQuote> QuotedFiledFares { get; set; }

        #region Private Policies Methods

        /// <summary>
        /// Search for policy rules depending on the Air search request.
        /// </summary>
        private void GetPolicyRules()
        {
            Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_GET_POLICIES, Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Properties.NonLocalizableResources.MODULE)));

            // Gives each search a fresh response, so rules and messages from the last search don't
            // mix with new ones. If the lookup throws, the object kept here holds no rules or
            // messages.
            if (policyResponse.HighlightingRulesCollection.Any() || policyResponse.MessagesCollection.Any())
            {
                policyResponse = new PolicyResponseModel();
            }

            try
            {
                var air = new RoutingModel()
                {
                    // Obtain the origin and destination from the first air availability search
                    OriginCode = this.Request.Routing.First().Origin.Code,
                    DestinationCode = this.Request.GetDestination(),
                    DepartureDate = this.Request.Routing.First().DepartureDate
                };

                // Get the client file from the current booking file
                var clientFile = BookingFileHelper.Instance.GetClientFileFromBookingFile();

                var policyRequest = new PolicyRequestModel()
                {
                    GdsCode = UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds,           //Mandatory field
                    Itinerary = new List<RoutingModel>() { air },           //Mandatory field
                    BookingDate = DateTime.Now,
                    BARIdentifier = clientFile != null ? clientFile.BusinessTitle : string.Empty,
                    PARIdentifier = clientFile != null ? clientFile.PersonalTitle : string.Empty
                };

                // This reassignment runs on a worker thread alongside DoSearch. It locks on locker,
                // the same lock the readers in GetPoliciesApplied and GetRisksRelated use.
                lock (locker)
                {
                    policyResponse = PolicyGateway.PolicyGateway.Instance.GetAirPolicies(policyRequest, HighlightingProperties.Settings.Default.ProviderCode);
                }

                if (policyResponse.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>().Any())
                {
                    Tracing.LogInformation(string.Format(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_POLICIES_FOUND), policyRequest.Itinerary.First().OriginCode, policyRequest.Itinerary.First().DestinationCode));
                }
                else
                {
                    Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_NO_POLICIES));
                }

                if (policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>().Any())
                {
                    Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_RISKS_FOUND, policyRequest.Itinerary.First().OriginCode, policyRequest.Itinerary.First().DestinationCode)));
                }
                else
                {
                    Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_NO_RISKS));
                }
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, Fenvato.PolicyGateway.Properties.NonLocalizableResources.ERROR_GET_POLICIES_FAIL));
            }
        }

        /// <summary>
        /// Method used to add policy headers when user clicks on any of the shopping 2/4 shorthand commands.
        /// </summary>
        /// <param name="terminal"></param>
        private void AddPolicyHeaders(TEControl terminal)
        {
            if (!this.policyResponse.HighlightingStatus.Equals(ProviderStatus.Fail) && terminal != null)
            {
                var document = terminal.TerminalRTB.Document;
                // The shopping view is expected at block index 1 of the terminal document. With
                // fewer blocks, or a different block type there, no headers are added.
                if (document.Blocks.Count > 1)
                {
                    if (document.Blocks.ElementAt(1) is ShoppingScreenView shoppingScreenView)
                    {
                        UpdateShoppingScreenView(shoppingScreenView);
                    }
                }
            }
        }

        /// <summary>
        /// Updating shopping view by adding policy headers for policy related shorthands to be shown accordingly.
        /// </summary>
        /// <param name="shoppingScreenView">
        /// Document shoppingView.
        /// </param>
        private void UpdateShoppingScreenView(ShoppingScreenView shoppingScreenView)
        {
            var inlineIterator = shoppingScreenView.Inlines.OfType<InlineIterator>().FirstOrDefault();
            if (inlineIterator != null)
            {
                PolicyHeaders policyHeaders = new PolicyHeaders();
                // Indents the policy headers by 58 spaces so they line up with the columns of the
                // shopping display.
                policyHeaders.LineIndent.Text = new string(' ', 58);
                // Skips the insert when headers are already in front of the iterator. This handler
                // runs on every terminal response, and without the check headers would pile up.
                if (!(inlineIterator.PreviousInline is PolicyHeaders))
                {
                    shoppingScreenView.Inlines.InsertBefore(inlineIterator, new LineBreak());
                    shoppingScreenView.Inlines.InsertBefore(inlineIterator, policyHeaders);
                }
            }
            else
            {
                Tracing.LogInformation(string.Format(Fenvato.Smartpoint.Enterprise.Highlighting.Properties.NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.NonLocalizableResources.ERROR_NO_HEADER_PLACEMENT));
            }
        }

        /// <summary>
        /// Method to extract policies applied for a specific segment.
        /// </summary>
        /// <param name="flightGroupCollection">Flight Groups to extract the policies from.</param>
        /// <returns>Returns a dictionary of segment number and the list of policies applied.</returns>
        private Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>> GetPoliciesAppliedPerSegment(Collection<FlightGroupCollection> flightGroupCollection)
        {
            // Keyed by the segment's ToString text. When the same segment appears in several
            // options, only the first occurrence is kept, so ToDictionary doesn't throw on
            // duplicate keys.
            return flightGroupCollection.SelectMany(flightGroup => flightGroup, (flightGroup, flightOption) => new { flightGroup, flightOption })
                                        .SelectMany(a => a.flightOption, (a, airSegment) => new { key = airSegment.ToString(), value = GetPoliciesApplied(airSegment.Carrier.Code) })
                                        .GroupBy(g => g.key)
                                        .Select(g => g.First())
                                        .ToDictionary(k => k.key, v => v.value);
        }

        /// <summary>
        /// Method to extract policies for a given carrier.
        /// </summary>
        /// <param name="vendorCode">Carrier code the policy is applied to.</param>
        /// <returns>Returns a list of policies for the carrier.</returns>
        private Dictionary<string, HighlightingRankingRuleModel> GetPoliciesApplied(string vendorCode)
        {
            lock (locker)
            {
                // Rules are deduplicated first, then filtered to this carrier. When several rules
                // share a Level, only the first one is kept.
                var retVal = this.policyResponse.HighlightingRulesCollection
                                                .OfType<HighlightingRankingRuleModel>()
                                                .Distinct(new HighlightingRankingRuleComparer())
                                                .Where(p => p.VendorCode.Equals(vendorCode))
                                                .Select(p => new KeyValuePair<string, HighlightingRankingRuleModel>(p.Level, p))
                                                .GroupBy(p => p.Key)
                                                .ToDictionary(k => k.Key, v => v.First().Value);
                Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_POLICIES_FOR_CARRIER, retVal.Count, vendorCode)));
                return retVal;
            }
        }

        /// <summary>
        /// Method to extract policies applied for a specific segment.
        /// </summary>
        /// <param name="flightGroupCollection">Flight Groups to extract the policies from.</param>
        /// <returns>Returns a dictionary of segment number and the list of policies applied.</returns>
        private Dictionary<string, List<HighlightingWarningRuleModel>> GetRisksRelatedPerSegment(Collection<FlightGroupCollection> flightGroupCollection)
        {
            // Uses the same ToString key and keep-first deduplication as the policy dictionary, so
            // both dictionaries index segments the same way.
            return flightGroupCollection.SelectMany(flightGroup => flightGroup, (flightGroup, flightOption) => new { flightGroup, flightOption })
                                        .SelectMany(a => a.flightOption, (a, airSegment) => new { key = airSegment.ToString(), value = GetRisksRelated(airSegment) })
                                        .GroupBy(g => g.key)
                                        .Select(g => g.First())
                                        .ToDictionary(k => k.key, v => v.value);
        }

        /// <summary>
        /// Method to extract risks for a given AirSegment.
        /// </summary>
        /// <param name="currentSegment">AirSegment to identify the Segment the risks applies to.</param>
        /// <returns>Returns a list of risks for an AirSegment.</returns>
        private List<HighlightingWarningRuleModel> GetRisksRelated(AirSegment currentSegment)
        {
            lock (locker)
            {
                var retVal = this.policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>().Where(r =>
                {
                    //Get Warnings for a given configuration level
                    if (r.Status != WarningStatus.None)
                    {
                        return r.VendorCode.Equals(currentSegment.Carrier.Code)
                            || r.CityCode.Equals(currentSegment.Origin.CityCode)
                           || r.CityCode.Equals(currentSegment.Destination.CityCode)
                           || r.CountryCode.Equals(currentSegment.Origin.CountryCode)
                           || r.CountryCode.Equals(currentSegment.Destination.CountryCode)
                           || ((currentSegment.Origin.IsAirport && r.AssociatedAirports.Contains(currentSegment.Origin.Code)))
                           || ((currentSegment.Destination.IsAirport && r.AssociatedAirports.Contains(currentSegment.Destination.Code)));
                    }

                    return false;
                }).ToList();

                Tracing.LogInformation(string.Format(HighlightingProperties.NonLocalizableResources.TRACING_HEADER, HighlightingProperties.Settings.Default.AgencyName, string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_RISKS_FOR_SEGMENT, retVal.Count, currentSegment.Origin.Code, currentSegment.Destination.Code)));
                return retVal;
            }
        }

        private void OnReceiveResponseInTeControl(object sender, CoreHelperEventArgs e)
        {
            TEControl tec = sender as TEControl;
            this.AddPolicyHeaders(tec);
        }

        private void OnPanelOpened(object sender, UIHelperArgs e)
        {
            // Policy headers are added to the map view only when the left panel opens with a
            // MapScreenView in it. The list names and parent ScrollViewers come from that view's
            // layout.
            if (e.Panel == Fenvato.Smartpoint.Common.Panels.LeftPanel)
            {
                var left = UIHelper.Instance.CurrentSmartpointUserControl.LeftPanel;
                if (left != null && left.Content != null && left.Content is MapScreenView)
                {
                    var mapScreen = (MapScreenView)left.Content;
                    if (mapScreen.FindName("ListViewData") is ListView shopOptionsList &&
                        mapScreen.FindName("ListViewMapSegments") is ListView mapSegmentsList)
                    {
                        var shopOptionsParentScrollViewer = shopOptionsList.Parent as ScrollViewer;
                        var mapSegmentsParentScrollViewer = mapSegmentsList.Parent as ScrollViewer;
                        SetGridOptions(shopOptionsParentScrollViewer, mapSegmentsParentScrollViewer);
                    }
                }
            }
        }

        private void SetGridOptions(ScrollViewer shopOptionsParentScrollViewer, ScrollViewer mapSegmentsParentScrollViewer)
        {
            if (shopOptionsParentScrollViewer != null && mapSegmentsParentScrollViewer != null)
            {
                if (shopOptionsParentScrollViewer.Parent is Grid innerGrid)
                {
                    var policyHeader =
                        innerGrid.FindVisualChildren<TextBlock>().Any(c => c.Name == "PolicyHeaders");
                    // The check for an existing PolicyHeaders TextBlock keeps repeated panel
                    // openings from inserting extra rows and headers.
                    if (!policyHeader)
                    {
                        // Has Policies enabled
                        innerGrid.RowDefinitions.Insert(3, new RowDefinition { Height = GridLength.Auto });
                        var res = GetStyle();
                        // GetStyle never returns null, so this check always passes. If the
                        // resource is missing, brush is null and no background is set.
                        if (res != null)
                        {
                            var brush = res["ShopOptionsContainerBrush"] as SolidColorBrush;
                            var vbox = new StackPanel { Background = brush, };
                            shopOptionsParentScrollViewer.Background = brush;
                            var policiesInline = new PolicyHeaders();
                            var textBlock = new TextBlock(policiesInline)
                            {
                                Name = "PolicyHeaders",
                                Background = brush,
                                Height = 25,
                                Width = 547,
                                Padding = new Thickness(5),
                                TextAlignment = TextAlignment.Right,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Center,
                            };

                            vbox.Children.Add(textBlock);
                            innerGrid.Children.Add(vbox);
                            Grid.SetRow(vbox, 3);
                            Grid.SetColumn(vbox, 0);
                            Grid.SetRow(shopOptionsParentScrollViewer, 4);
                            Grid.SetColumn(shopOptionsParentScrollViewer, 0);
                            Grid.SetRowSpan(mapSegmentsParentScrollViewer, 4);
                        }
                    }
                }
            }
        }

        #endregion Private Policies Methods
    }
}
