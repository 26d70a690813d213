/*
 * Runs a rail shopping search through the shared search service and turns its results into
 * shopping lines, header controls and an option order for the shopping screen. Search, when the
 * tenant is authorized and a rail search command ran, stores the search response and the policy
 * response in instance fields. It also tags the response with host tokens that carry a request
 * cache key and the original command. RenderHeader and GetSpanLine then read those fields and
 * tokens. GetSpanLine builds per-segment policy and risk dictionaries into each rail view model,
 * so both methods only have data to show after Search has filled Response. The constructor
 * installs CustomShopOptionOrder as the sorting function, which orders options by price or by
 * journey time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using Fenvato.PolicyGateway.Comparers;
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Enterprise.Highlighting.Controls;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Views;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FocalpointShopping;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;
using Fenvato.TravelData.Domain.Common;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker
{
    /// <summary>
    ///     Isolated module specific for Non-Host Content.
    /// </summary>
    public class ContentRetrieve : BaseShoppingAvail
    {
        #region Constants

        /// <summary>
        /// Number of space characters written into the LineIndent text of the policy headers that
        /// RenderHeader adds.
        /// </summary>
        private const int PolicyHeadersSpacer = 58;

        #endregion

        #region Private Members

        private AirfareQuote bestBuyFareQuote;
        /// <summary>
        /// Filled by Search (or SetLastRailSearchDetails) before the search call. RenderHeader adds
        /// the modify-shopping warning only when its Type is SHOP, and GetSpanLine passes it to
        /// each rail view model as SearchDetails.
        /// </summary>
        private OperationModel lastRailSearchDetails;
        /// <summary>
        /// Static, so every instance of this class shares one lock. GetPoliciesApplied and
        /// GetRisksRelated hold it while they query the policy response's highlighting rules.
        /// </summary>
        private static volatile object locker = new object();
        /// <summary>
        /// Null until Search assigns it from the same search result as Response, and Search may set
        /// it back to null. GetSpanLine and RenderHeader check it before reading
        /// HighlightingStatus.
        /// </summary>
        private PolicyResponseModel policyResponse;

        #endregion

        #region Rail

        /// <summary>
        /// To know if the shop was executed from a quote
        /// </summary>
        internal static bool IsExecutedFromQuote { get; set; }

        /// <summary>
        /// To hold the command used in the quoting of an option. Used to force the host for the booking command, avoiding applying a content fare in host-only-content mode
        /// </summary>
        internal static string CommandExecutedFromQuote { get; set; }

        /// <summary>
        /// Property to locally cache filed fares informations from quote response and populate them in the booking request sent to DCIE
        /// </summary>
        /// <value></value>
        internal static List<AirFiledFareQuote> QuotedFiledFares { get; set; }

        /// <summary>
        /// Property to locally cache quoted filed fares provider and populate them in the booking request sent to DCIE
        /// </summary>
        /// <value></value>
        internal static string QuotedFiledFaresProvider { get; set; }

        /// <summary>
        /// Property to locally cache quoted additional services and populate them in the booking request sent to DCIE
        /// </summary>
        /// <value></value>
        internal static List<string> QuotedAdditionalServicesList { get; set; }


        /// <summary>
        /// To register the amount of all the flightPasses selected on this shop options
        /// </summary>
        internal static List<PrePayModel> FlightPassCollection { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        ///     The constructor of the ContentRetrieve
        /// </summary>
        public ContentRetrieve()
        {
            // Every ordering of shop options done through SortingFunction goes through
            // CustomShopOptionOrder, with its PRICE and JOURNEY TIME branches.
            SortingFunction = CustomShopOptionOrder;
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Adds the actions to the shopping option.
        /// </summary>
        /// <param name="viewModelBase">The FlightShopOptionViewModel object</param>
        public override void AddActions(ShoppingOptionViewModelBase viewModelBase)
        {
            // Returns without touching the view model, so rail lines from this module get no extra
            // actions.
            return;
        }

        /// <summary>
        ///     Add additional content to the shopping options
        /// </summary>
        /// <param name="viewModelBase">The FlightShopOptionViewModel object</param>
        public override void AddAdditionalContent(ShoppingOptionViewModelBase viewModelBase)
        {
            // Returns without adding content to the view model.
            return;
        }

        /// <summary>
        ///     Adds buttons to tickets with best buy and brand fares.
        /// </summary>
        /// <param name="viewModelBase">The FlightShopOptionViewModel object</param>
        public override void AddButtonsInBrandedFares(ShoppingOptionViewModelBase viewModelBase)
        {
            // Returns without adding any best buy or brand fare buttons.
            return;
        }

        /// <summary>
        ///     Executes the Do_i_Book command.
        /// </summary>
        /// <param name="collection">The segment being booked</param>
        /// <param name="airfareQuoteData">The proposed AirfareQuote</param>
        /// <param name="airfareSearchCriteria">The original search criteria</param>
        /// <param name="existingItineraryData">The content being removed - for Rebook only</param>
        /// <param name="factoryNameData">The data factory source</param>
        /// <param name="fareAmountData">The real amount repriced by supplier for the book fare</param>
        public override void DoIBook(Collection<AirSegment> collection, AirfareQuote airfareQuoteData,
            AirfareSearchCriteria airfareSearchCriteria, Collection<AirSegment> existingItineraryData, string factoryNameData,
            Amount fareAmountData)
        {
        }

        /// <summary>
        ///     Determines if it is Ok to Get Line shopping options.
        /// </summary>
        /// <param name="shopOption">The shopping option</param>
        /// <param name="lineNumber">The line number</param>
        /// <param name="factory">The data factory source</param>
        /// <returns>True if it can</returns>
        public override bool DoIGetLine(FlightShopOption shopOption, int lineNumber, string factory)
        {
            // True only when the option has a fare quote whose Fares collection holds at least one
            // fare. The null checks short-circuit, so a missing quote or fares list gives false
            // instead of an exception.
            return shopOption.FareQuote != null && shopOption.FareQuote.Fares != null &&
                   shopOption.FareQuote.Fares.Any();
        }

        /// <summary>
        ///     Executes the "Do I Rebook" command.
        /// </summary>
        /// <param name="collection">The segment being rebooked</param>
        /// <param name="airfareQuoteData">The proposed AirfareQuote</param>
        /// <param name="airfareSearchCriteria">The original search criteria</param>
        /// <param name="existingItineraryData">The content being removed - for Rebook only</param>
        /// <param name="isBestBuyOptionData">If this option is the Best Buy option</param>
        /// <param name="ItineraryOptionsData">The full collection of itinerary options</param>
        /// <param name="factoryNameData">The data factory source</param>
        /// <param name="itiniraryIndexData">The itinerary index in the collection</param>
        /// <param name="fareAmountData">The real amount repricing by supplier for the buck fare</param>
        /// <param name="isForceFareData">If it needs to force</param>
        public override void DoIRebook(Collection<AirSegment> collection, AirfareQuote airfareQuoteData,
            AirfareSearchCriteria airfareSearchCriteria, Collection<AirSegment> existingItineraryData, bool isBestBuyOptionData,
            Collection<FlightGroupCollection> ItineraryOptionsData, string factoryNameData, int itiniraryIndexData, Amount fareAmountData,
            bool isForceFareData)
        {
            // Forwards to the overload below with null host tokens; that overload's body is empty,
            // so a rebook through either entry point performs no work here.
            DoIRebook(collection, airfareQuoteData, airfareSearchCriteria, existingItineraryData, isBestBuyOptionData, ItineraryOptionsData,
                factoryNameData, itiniraryIndexData, fareAmountData, isForceFareData, null);
        }

        /// <summary>
        ///     Executes the "Do I Rebook" command.
        /// </summary>
        /// <param name="collection">The segment being rebooked</param>
        /// <param name="airfareQuoteData">The proposed AirfareQuote</param>
        /// <param name="airfareSearchCriteria">The original search criteria</param>
        /// <param name="existingItineraryData">The content being removed - for Rebook only</param>
        /// <param name="isBestBuyOptionData">If this option is the Best Buy option</param>
        /// <param name="itineraryOptionsData">The full collection of itinerary options</param>
        /// <param name="factoryNameData">The data factory source</param>
        /// <param name="itiniraryIndexData">The itinerary index in the collection</param>
        /// <param name="fareAmountData">The real amount repricing by supplier for the buck fare</param>
        /// <param name="isForceFareData">If it needs to force</param>
        /// <param name="hostTokens">The host Tokens</param>
        public override void DoIRebook(Collection<AirSegment> collection, AirfareQuote airfareQuoteData,
            AirfareSearchCriteria airfareSearchCriteria, Collection<AirSegment> existingItineraryData, bool isBestBuyOptionData,
            Collection<FlightGroupCollection> itineraryOptionsData, string factoryNameData, int itiniraryIndexData, Amount fareAmountData,
            bool isForceFareData, ReadOnlyCollection<HostToken> hostTokens)
        {
        }

        /// <summary>
        ///     Gets the shop option for Span lines
        /// </summary>
        /// <param name="shopOption">The flight shop option</param>
        /// <param name="isUnbookedRequest">If the request is for Unbooked Option</param>
        /// <param name="isMoreDisplay">If there are more fares</param>
        /// <param name="isBestBuyDisplay">If it is best buy</param>
        /// <param name="itineraryIndex">The itinerary index</param>
        /// <param name="lineNumber">The line number</param>
        /// <param name="isSameDayFlights">If it is a same day flights</param>
        /// <param name="twoFSInTEControl">If it is to get this line in a TEControl</param>
        /// <returns>The shopping option view model</returns>
        public override ShoppingOptionViewModelBase GetSpanLine(FlightShopOption shopOption, bool isUnbookedRequest,
            bool isMoreDisplay, bool isBestBuyDisplay, int itineraryIndex, int lineNumber, bool isSameDayFlights,
            bool twoFSInTEControl)
        {
            // Stays null when the authorization check below fails, so callers must handle a null
            // view model.
            ShoppingOptionViewModelBase viewModel = null;
            // The two dictionaries and the flag default to empty and false, so the view model
            // always receives non-null collections even when there is no policy response.
            var policiesAppliedPerSegment = new Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>>();
            var risksRelatedPerSegment = new Dictionary<string, List<HighlightingWarningRuleModel>>();
            var isPolicyEnabled = false;
            if (policyResponse != null)
            {
                // Any status other than NONE builds the dictionaries, while RenderHeader shows
                // policy headers only for APPLIED. This work runs before the rail check below and
                // is discarded when that check returns null.
                if (!policyResponse.HighlightingStatus.Equals(ProviderStatus.NONE))
                {
                    policiesAppliedPerSegment = GetPoliciesAppliedPerSegment(shopOption.GetItineraryOptions);
                    risksRelatedPerSegment = GetRisksRelatedPerSegment(shopOption.GetItineraryOptions);
                    isPolicyEnabled = true;
                }
            }

            // Both the tenant authorization and a rail command having run are required; if either
            // is missing, no line is produced.
            if (!TenantHelper.Instance.IsNonHostContentRailAuthorized() || !SearchService.Instance.IsRailCommandExecuted())
            {
                return viewModel;
            }            

            // The request cache key and the original command come from the host tokens Search put
            // on Response. Every token lookup returns an empty string when the token or Response
            // is absent, so these parameters are never null.
            viewModel = new APIRailShoppingOptionViewModel(new RailShoppingOptionParameters {
                Factory = Factory,
                ShopOption = shopOption,
                IsUnbookedRequest = isUnbookedRequest,
                IsMoreDisplay = isMoreDisplay,
                IsBestBuyDisplay = isBestBuyDisplay,
                ItineraryIndex = itineraryIndex,
                LineNumber = lineNumber,
                IsSameDayFlights = isSameDayFlights,
                TwoFSInTEControl = twoFSInTEControl,
                PoliciesAppliedPerSegment = policiesAppliedPerSegment,
                RisksRelatedPerSegment = risksRelatedPerSegment,
                IsPolicyEnabled = isPolicyEnabled,
                SearchDetails = lastRailSearchDetails,
                ShopRequestLocalCacheKey = GetRequestCacheKeyFromResponse(Response),
                ShopResponseServiceCacheKey = GetSearchResponseCacheKey(Response),
                ShopResponseSessionInfos = GetSearchResponseSessionInfos(Response),
                OriginalCrypticCommand = GetOriginalCrypticCommandFromResponse(Response)
            });

            return viewModel;
        }

        /// <summary>
        ///     Gets the style to be used on the Shopping execuions.
        /// </summary>
        /// <returns>The resource dictionary</returns>
        public override ResourceDictionary GetStyle()
        {
            // The command variable is passed by reference to the helper; only the boolean result
            // is used here.
            var command = string.Empty;
            var isRailSearch = CommandHelper.Instance.IsRailSearchCommandExecuted(ref command);
            ResourceDictionary resourceDictionary = null;

            if (TenantHelper.Instance.IsNonHostContentRailAuthorized() && isRailSearch)
            {
                // The style XAML is an embedded resource of this assembly, not a file on disk.
                Assembly assembly = Assembly.GetExecutingAssembly();

                // Manifest resource names are prefixed with the assembly's default namespace and
                // folder path, so the match is on the name's ending; the first matching name is
                // used.
                string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(r =>
                        r.EndsWith("ContentBrokerMapStyles.xaml", StringComparison.InvariantCulture));

                if (!string.IsNullOrWhiteSpace(resourceName))
                {
                    using (var stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        // The "as" cast yields null if the loaded root element is not a
                        // ResourceDictionary, and the fallback below covers that.
                        resourceDictionary = XamlReader.Load(stream) as ResourceDictionary;
                    }
                }
            }

            // Never returns null. An empty dictionary comes back when rail is not authorized, no
            // rail search ran, the resource is missing, or the XAML root is another type.
            return resourceDictionary ?? new ResourceDictionary();
        }

        /// <summary>
        ///     Executes the render of the footer.
        /// </summary>
        /// <param name="footer">The footer</param>
        public override void RenderFooter(ref Span footer)
        {
            return;
        }

        /// <summary>
        ///     Executes the render of the header.
        /// </summary>
        /// <param name="header">The header</param>
        public override void RenderHeader(ref Span header)
        {
            // While a rail command is active, the warning control is added only for a shop-type
            // search that returned quotes. Otherwise all existing inlines are cleared first, and
            // the policy and back-navigation controls below can still be added afterwards.
            if (SearchService.Instance.IsRailCommandExecuted())
            {
                if (Response != null && Response.FareQuotes != null && Response.FareQuotes.Any() &&
                    lastRailSearchDetails != null && lastRailSearchDetails.Type == OperationType.SHOP)
                {
                    header.Inlines.Add(new ModifyShoppingWarningControl());
                }
            }
            else
            {
                header.Inlines.Clear();
            }

            // Policy headers need both responses and at least one fare quote, and are added only
            // when highlighting was APPLIED.
            if (Response != null && policyResponse != null && Response.FareQuotes != null && Response.FareQuotes.Any())
            {
                var headerStatus = policyResponse.HighlightingStatus;
                if (headerStatus.Equals(ProviderStatus.APPLIED))
                {
                    // The indent is a run of PolicyHeadersSpacer spaces, 58 characters.
                    var policyHeaders = new PolicyHeaders
                    {
                        LineIndent = { Text = new string(' ', PolicyHeadersSpacer) }
                    };
                    header.Inlines.Add(policyHeaders);
                }
            }

            // A response counts as a second step when it carries a non-empty second-step host
            // token; the back-to-outbound control is then appended after any policy headers.
            if (IsSecondStepResponse(Response))
            {
                var backToOutboundOptionsControl = new BackToOutboundOptionsControl();
                header.Inlines.Add(backToOutboundOptionsControl);
            }

            // Runs on every header render, whichever branches above were taken, so the
            // outbound-options entry never outlives one render.
            CoreHelper.Instance.RemoveGeneralStorageFor(Properties.NonLocalizableResources.OUTBOUND_OPTIONS_SCREEN);
        }

        /// <summary>
        ///     Executes the low cost fares search.
        /// </summary>
        public override void Search()
        {
            // Fetched before the try block so the vendor is still available to
            // NotifyWarningsFromResponse after an exception.
            var vendor = SearchService.Instance.GetVendorFromLowCostFareSearch(Request);
            try
            {
                // This default result is only replaced in the rail branch; when that branch is
                // skipped, Response and policyResponse keep their previous values.
                var resultFromSearch = new LowCostSearchResult();

                var command = string.Empty;
                var isRailSearch = CommandHelper.Instance.IsRailSearchCommandExecuted(ref command);

                if (TenantHelper.Instance.IsNonHostContentRailAuthorized() && isRailSearch)
                {
                    // Captured before the search so GetSpanLine and RenderHeader compare against
                    // the details of this search.
                    lastRailSearchDetails = SearchService.Instance.GetLastRailSearchDetails();

                    // Must run before the search call, because it may replace Request with a
                    // cached original price-shop request that the search then uses.
                    ReplaceOriginalPriceShopRequestIfExists();

                    // DoAPIRailSearch is passed as the search delegate together with the request,
                    // vendor and command; the result bundles the fare response and the policy
                    // response.
                    resultFromSearch = SearchService.Instance.SearchFaresAndGetPolicyRules(SearchService.Instance.DoAPIRailSearch,
                        Request,
                        vendor,
                        command);

                    // Both fields are overwritten together, so a failed search can leave Response
                    // null and clear the results of an earlier one.
                    Response = resultFromSearch.SearchResponse;
                    policyResponse = resultFromSearch.PolicyResponse;

                    if (Response != null)
                    {
                        // A null vendor sends the messages with an empty short name.
                        NotifyService.Instance.SendResponseMessages(Response.ResponseMessages,
                                                                vendor != null ? vendor.ShortName : string.Empty);

                        try
                        {
                            // A fresh GUID per search keys the cached request. The two host tokens
                            // let GetSpanLine later hand the request cache key and the original
                            // command to each line's view model.
                            var requestCacheKey = Guid.NewGuid().ToString();
                            ShopCacheService.Instance.AddToCache(requestCacheKey, Request);                        
                            Response.AddHostToken(new HostToken("SmartpointApiRail", Properties.NonLocalizableResources.HOSTTOKEN_KEY_LOCALSHOPREQUESTCACHEKEY, requestCacheKey));
                            Response.AddHostToken(new HostToken("SmartpointApiRail", Properties.NonLocalizableResources.HOSTTOKEN_KEY_ORIGINALCRYPTICCOMMAND, command));
                        }
                        catch (Exception ex)
                        {
                            // A caching failure is logged. It is rethrown, and so reported by the
                            // outer catch, only when the response already carries a service cache
                            // key; otherwise shopping continues without the two local tokens.
                            Tracing.LogWarning(string.Format(Properties.NonLocalizableResources.LOCALCACHE_SHOPREQUEST_ERROR, ex));     

                            // this error interrupts the shopping
                            if (!string.IsNullOrEmpty(GetSearchResponseCacheKey(Response)))
                                throw;
                        }
                        
                    }
                    else
                    {
                        Tracing.LogWarning("TRAVELDATA had no response when calling GetLowCostFares in the shopping broker!");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a rethrow from the inner catch, is reported as a SHOP
                // error and not propagated to the caller.
                NotifyService.Instance.SendErrorMessage("SHOP", NotifyService.Instance.GetExceptionMessages(ex));
                // For messages starting with "ENDVAL 01", the stored token for the current PCC is
                // removed. The key is the PCC left-padded with zeros to four characters plus the
                // suffix; for example, PCC "7X" gives "007XNONHOSTCONTENTRAIL_TOKEN".
                if (ex.Message.StartsWith("ENDVAL 01"))
                {
                    var currentPCC = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc.PadLeft(4, '0');
                    CoreHelper.Instance.RemoveGeneralStorageFor(currentPCC + "NONHOSTCONTENTRAIL_TOKEN");
                }
            }

            // Factory is an empty string when there is no response, and GetSpanLine passes it into
            // each view model.
            Factory = Response != null ? Response.FactoryName : string.Empty;

            // Still runs after a caught exception, using whatever Response holds at that point.
            NotifyWarningsFromResponse(vendor);
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Consumes a one-time request key left in general storage. The key is removed right after
        /// it is read, so a later search never reuses it. If the key is present and the cached
        /// request still exists, Request is replaced; if the cache returns null, an expired-request
        /// warning is sent and the current Request is kept.
        /// </summary>
        private void ReplaceOriginalPriceShopRequestIfExists()
        {
            // The cast throws if the stored object is not a string; a missing entry gives null,
            // which the check below treats as nothing to replace.
            var origianlPriceShopKey = (string)CoreHelper.Instance.GetObjectFromGeneralStorage(Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources.RAIL_PRICE_SHOP_REQUEST_SHOPCACHE_KEY);
            CoreHelper.Instance.RemoveGeneralStorageFor(Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources.RAIL_PRICE_SHOP_REQUEST_SHOPCACHE_KEY);
            if (!string.IsNullOrEmpty(origianlPriceShopKey))
            {
                var originalRequest = ShopCacheService.Instance.GetCachedData(origianlPriceShopKey);
                if (originalRequest != null)
                {
                    Request = originalRequest;
                }
                else
                {
                    NotifyEventHelper.SendToNotifier(Properties.NonLocalizableResources.NOTIFIERSOURCESHOP,
                                                    Properties.NonLocalizableResources.NOTIFIERTYPEWARNING,
                                                    Properties.Resources.SHOPCACHE_EXPIRED_REQUEST_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Asks the rail plugin for its last search details through the plugin command and stores
        /// them. It throws InvalidOperationException when the output has no SEARCHDETAILS entry,
        /// and the cast throws if the entry is another type.
        /// </summary>
        private void SetLastRailSearchDetails()
        {
            var output = CoreHelper.Instance.InvokePluginCommand("SMARTPANELPLUS_RAIL_GETLASTSEARCHDETAILS");
            if (output.ContainsKey("SEARCHDETAILS"))
            {
                lastRailSearchDetails = (OperationModel)output["SEARCHDETAILS"];
            }
            else
            {
                throw new InvalidOperationException("SEARCHDETAILS key not found in parameters output dictionary from SMARTPANELPLUS_RAIL_GETLASTSEARCHDETAILS.");
            }
        }


        /// <summary>
        /// Finds the first host token whose key matches, ignoring case, and returns its value. It
        /// returns an empty string when the response is null, has no token list, has no matching
        /// token, or the token's value is null.
        /// </summary>
        private string GetHostTokenValueFromResponse(LowCostFareResponse response, string tokenKey)
        {
            var hostToken = string.Empty;
            if (response?.HostTokens != null)
            {
                hostToken = response.HostTokens.FirstOrDefault(x =>
                    x.Key.Equals(tokenKey, StringComparison.InvariantCultureIgnoreCase))?.Value ?? string.Empty;
            }

            return hostToken;
        }

        /// <summary>
        /// Reads back the original command that Search stored as a host token.
        /// </summary>
        private string GetOriginalCrypticCommandFromResponse(LowCostFareResponse response)
        {
            return GetHostTokenValueFromResponse(response, Properties.NonLocalizableResources.HOSTTOKEN_KEY_ORIGINALCRYPTICCOMMAND);
        }

        /// <summary>
        /// Reads back the GUID key under which Search cached the shop request.
        /// </summary>
        private string GetRequestCacheKeyFromResponse(LowCostFareResponse response)
        {
            return GetHostTokenValueFromResponse(response, Properties.NonLocalizableResources.HOSTTOKEN_KEY_LOCALSHOPREQUESTCACHEKEY);
        }

        /// <summary>
        /// Reads the service-side response cache key; Search rethrows a local caching error only
        /// when this is non-empty.
        /// </summary>
        private string GetSearchResponseCacheKey(LowCostFareResponse response)
        {
            return GetHostTokenValueFromResponse(response, Properties.NonLocalizableResources.HOSTTOKEN_KEY_CACHEDRESPONSEKEY);
        }

        /// <summary>
        /// Reads the session information token value handed to each rail view model.
        /// </summary>
        private string GetSearchResponseSessionInfos(LowCostFareResponse response)
        {
            return GetHostTokenValueFromResponse(response, Properties.NonLocalizableResources.HOSTTOKEN_KEY_SESSIONINFOSRCS);
        }

        /// <summary>
        /// Only the token's presence as a non-empty value matters, not its content.
        /// </summary>
        private bool IsSecondStepResponse(LowCostFareResponse response)
        {
            return !string.IsNullOrEmpty(GetHostTokenValueFromResponse(response, Properties.NonLocalizableResources.HOSTTOKEN_KEY_SHOPSECONDSTEPRESPONSE));
        }

        /// <summary>
        /// Sends only the information messages of the first fare quote that has any; messages on
        /// later quotes are not sent. For example, with quotes A (no messages), B (two) and C
        /// (one), only B's two messages are sent.
        /// </summary>
        private void NotifyWarningsFromResponse(AirVendor vendor)
        {
            if (Response != null && Response.FareQuotes != null)
            {
                if (Response.FareQuotes.Any(f => f.InformationMessages != null && f.InformationMessages.Any()))
                {
                    var warningMessages = Response.FareQuotes
                                .First(f => f.InformationMessages != null && f.InformationMessages.Any())
                                .InformationMessages.ToList();
                    NotifyService.Instance.SendWarningMessages(warningMessages, vendor);
                }
            }
        }

        /// <summary>
        /// True when any fare's construction text, upper-cased, contains either resource marker;
        /// the Contains checks are ordinal. False when the option has no fare quote or no fares
        /// list.
        /// </summary>
        private bool IsNonHostContentShopOption(FlightShopOption shopOption)
        {
            if (shopOption.FareQuote != null && shopOption.FareQuote.Fares != null)
            {
                return shopOption.FareQuote.Fares.Any(m => m.FareConstruction != null &&
                                                  (m.FareConstruction.ToUpper().Contains(Properties.NonLocalizableResources.NONHOSTCONTENT) ||
                                                   m.FareConstruction.ToUpper().Contains(Properties.NonLocalizableResources.APIPROVIDER)));
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive prefix check on the factory name.
        /// </summary>
        private bool IsSharedServiceShopOption(FlightShopOption shopOption)
        {
            return shopOption.FactoryName.StartsWith("Shared", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Case-insensitive prefix check on the factory name.
        /// </summary>
        private bool IsGalileoDesktopShopOption(FlightShopOption shopOption)
        {
            return shopOption.FactoryName.StartsWith("Galileo Desktop", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Flattens flight groups into flight options and then into segments. Each segment is keyed
        /// by its ToString text and paired with the policies for its carrier code.
        /// GetPoliciesApplied runs once per segment, duplicates included; grouping then keeps the
        /// first entry per key, so ToDictionary never sees a duplicate key.
        /// </summary>
        private Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>> GetPoliciesAppliedPerSegment(Collection<FlightGroupCollection> flightGroupCollection)
        {
            return flightGroupCollection
                        .SelectMany(flightGroup => 
                                    flightGroup,
                                (flightGroup, flightOption) => 
                                    new { flightGroup, flightOption })
                        .SelectMany(a => a.flightOption, 
                                (a, airSegment) => new KeyValuePair<string, Dictionary<string, HighlightingRankingRuleModel>>(airSegment.ToString(),
                                                   GetPoliciesApplied(airSegment.Carrier.Code)))
                    .GroupBy(g => g.Key)
                        .Select(g => g.First())
                        .ToDictionary(k => k.Key, v => v.Value);
        }

        /// <summary>
        /// Callers must ensure policyResponse is not null, as GetSpanLine does. Ranking rules are
        /// de-duplicated with the comparer, filtered by an exact, case-sensitive vendor code match,
        /// and keyed by Level, keeping the first rule per level. For example, rules at levels L1,
        /// L1 and L2 for one carrier give a two-entry dictionary. The count is then written to the
        /// trace log.
        /// </summary>
        private Dictionary<string, HighlightingRankingRuleModel> GetPoliciesApplied(string vendorCode)
        {
            lock (locker)
            {
                var policiesAppliedDictionary = (from policy in policyResponse.HighlightingRulesCollection.OfType<HighlightingRankingRuleModel>().Distinct(new HighlightingRankingRuleComparer())
                                                 where policy.VendorCode.Equals(vendorCode)
                                                 select new KeyValuePair<string, HighlightingRankingRuleModel>(policy.Level, policy))
                                                 .GroupBy(p => p.Key)
                                                 .Select(k => new
                                                 {
                                                     Key = k.Key,
                                                     Value = k.First().Value
                                                 })
                                                 .ToDictionary(v => v.Key, v => v.Value);

                Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_POLICIES_FOR_CARRIER, policiesAppliedDictionary.Count, vendorCode)));
                return policiesAppliedDictionary;
            }
        }

        /// <summary>
        /// Same flattening as GetPoliciesAppliedPerSegment, but each value is the segment's list of
        /// related risks, and the first list wins for segments with the same text.
        /// </summary>
        private Dictionary<string, List<HighlightingWarningRuleModel>> GetRisksRelatedPerSegment(Collection<FlightGroupCollection> flightGroupCollection)
        {
            return flightGroupCollection
                        .SelectMany(flightGroup =>
                                    flightGroup,
                                (flightGroup, flightOption) =>
                                    new { flightGroup, flightOption })
                         .SelectMany(a => a.flightOption,
                            (a, airSegment) => new KeyValuePair<string, List<HighlightingWarningRuleModel>>(airSegment.ToString(),
                                               GetRisksRelated(airSegment)))
                        .GroupBy(g => g.Key)
                            .Select(g => g.First())
                            .ToDictionary(k => k.Key, v => v.Value);
        }

        /// <summary>
        /// A warning rule applies when its status is not None and it matches the segment's carrier,
        /// origin or destination city, or origin or destination country. It also applies when the
        /// origin or destination is an airport whose code is in the rule's associated airports. The
        /// result may be empty, and its count is traced.
        /// </summary>
        private List<HighlightingWarningRuleModel> GetRisksRelated(AirSegment currentSegment)
        {
            lock (locker)
            {
                var risksRelatedList = (from r in policyResponse.HighlightingRulesCollection.OfType<HighlightingWarningRuleModel>()
                                        where r.Status != WarningStatus.None
                                              && (r.VendorCode.Equals(currentSegment.Carrier.Code)
                                              || r.CityCode.Equals(currentSegment.Origin.CityCode)
                                              || r.CityCode.Equals(currentSegment.Destination.CityCode)
                                              || r.CountryCode.Equals(currentSegment.Origin.CountryCode)
                                              || r.CountryCode.Equals(currentSegment.Destination.CountryCode)
                                              || (currentSegment.Origin.IsAirport && r.AssociatedAirports.Contains(currentSegment.Origin.Code))
                                              || (currentSegment.Destination.IsAirport && r.AssociatedAirports.Contains(currentSegment.Destination.Code)))
                                        select r).ToList();

                Tracing.LogInformation(string.Format(Properties.NonLocalizableResources.TRACING_HEADER, Fenvato.Smartpoint.Enterprise.Highlighting.Properties.Settings.Default.AgencyName, string.Format(Fenvato.PolicyGateway.Properties.NonLocalizableResources.INFO_RISKS_FOR_SEGMENT, risksRelatedList.Count, currentSegment.Origin.Code, currentSegment.Destination.Code)));
                return risksRelatedList;
            }
        }

        /// <summary>
        /// The criteria are upper-cased before comparison, so "price" and "Price" both take the
        /// price branch. Any criteria other than PRICE or JOURNEY TIME return null.
        /// </summary>
        private Collection<FlightShopOption> CustomShopOptionOrder(Collection<FlightShopOption> shopOptions, string ordenationCriteria)
        {
            Collection<FlightShopOption> resultCollection = null;
            if (ordenationCriteria.ToUpper().Equals("PRICE"))
            {
                // Options with no fares are dropped in this branch. Grand total is the sum over
                // fares of markup times passengers plus total amount times passengers; markup
                // counts only when the fare's ExtraDataContainer is an ExtraDataContainer with a
                // Markup. For example, one fare of 100 for 2 passengers with markup 5 gives 10 +
                // 200 = 210. Ties are broken by the start time of the first segment of the first
                // itinerary option.
                var campaignSorted = shopOptions.Where(f => f.FareQuote.Fares.Count > 0)
                                                .Select(option => new
                                                {
                                                    option = option,
                                                    totalMarkup = option.FareQuote.Fares.Sum(v => v.ExtraDataContainer is ExtraDataContainer
                                                        ? (((ExtraDataContainer)v.ExtraDataContainer).Markup?.TotalMarkup ?? 0d) * v.NumberOfPassengers
                                                        : 0d)
                                                })
                                                .Select(a => new
                                                {
                                                    a,
                                                    totalFare = a.option.FareQuote.Fares.Sum(v => v.TotalAmount * v.NumberOfPassengers)
                                                })
                                                .Select(a => new
                                                {
                                                    a,
                                                    departureTime = a.a.option.GetItineraryOptions.First().First().First().StartDateTime
                                                })
                                                .Select(a => new
                                                {
                                                    option = a.a.a.option,
                                                    grandTotal = a.a.a.totalMarkup + a.a.totalFare,
                                                    departureTime = a.departureTime,
                                                })
                                                .OrderBy(v => v.grandTotal)
                                                .ThenBy(v => v.departureTime)
                                                .Select(v => v.option).ToList();

                resultCollection = new Collection<FlightShopOption>(campaignSorted);

                // When any option is a best buy option, the result is rebuilt from the price-sorted
                // order: best buy options first, then all the others.
                if (shopOptions.Any(s => s.IsBestBuyOption))
                {
                    // Where preserves order, so each of the two groups keeps its price and
                    // departure order.
                    var temp = new List<FlightShopOption>();
                    temp.AddRange(campaignSorted.Where(s => s.IsBestBuyOption));
                    temp.AddRange(campaignSorted.Where(s => !s.IsBestBuyOption));
                    resultCollection = new Collection<FlightShopOption>(temp);
                }
            }
            else if (ordenationCriteria.ToUpper().Equals("JOURNEY TIME"))
            {
                // Unlike the price branch, options without fares are kept here.
                var list = new List<FlightShopOptionDuration>();
                foreach (var shopOption in shopOptions)
                {
                    TimeSpan duration;
                    duration = new TimeSpan();
                    foreach (var itineraryOption in shopOption.GetLegs)
                    {
                        foreach (var flightOption in itineraryOption.ToList())
                        {
                            foreach (var segment in flightOption)
                            {
                                // Only segment durations are added, so time between connecting
                                // segments is not part of the total.
                                duration = duration + segment.Duration;
                            }
                        }
                    }

                    list.Add(new FlightShopOptionDuration(shopOption, duration));
                }

                // OrderBy is stable, so options with equal total duration keep their input order.
                resultCollection = new Collection<FlightShopOption>(list.OrderBy(x => x.Duration)
                                                                    .Select(x =>
                                                                            x.ShopOption)
                                                                    .ToList());
            }

            return resultCollection;
        }

        #endregion
    }
}
