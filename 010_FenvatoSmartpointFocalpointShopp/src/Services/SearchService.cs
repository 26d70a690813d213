/*
 * Runs rail and air fare searches and pairs each search with a policy-rule lookup. A rail search
 * reads its vendor, cache key, chosen shopping option and original command from general storage,
 * and removes each of these entries after reading it. It then either prices a chosen option or
 * runs a fresh low-cost search, through a content broker factory built with the tenant's rail
 * activation token. An air search hands the request to one of two ContentRetrieve implementations,
 * and any error is logged and swallowed. The SearchFaresAndGetPolicyRules overloads run a fare
 * delegate and a policy delegate at the same time and combine both results; the shorter overloads
 * use the policy service as the policy delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices;
using Fenvato.Smartpoint.Plugins.FocalpointShopping;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;
using Fenvato.TravelData.Domain.Common;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Search;
using Fenvato.TravelData.ContentBroker.Properties;
using Fenvato.PolicyGateway.Models;
using Fenvato.Smartpoint.Enterprise;
using Fenvato.Smartpoint.FocalpointShopping.Module.Std;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services
{
    /// <summary>
    /// Service class that implements search functionality for Rail and Air Fare Search
    /// </summary>
    public class SearchService
    {
        /// <summary>
        /// Lock object and volatile field for the lazily created singleton. Because the field is
        /// volatile, the first check in Instance, made without the lock, sees a fully published
        /// reference.
        /// </summary>
        private static readonly object padlock = new object();
        private static volatile SearchService instance;

        /// <summary>
        /// Singleton
        /// </summary>
        public static SearchService Instance
        {
            get
            {
                // The first check skips the lock once the instance exists. The second check inside
                // the lock stops two threads that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new SearchService();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// GetLastRailSearchDetails
        /// </summary>
        /// <returns />
        public OperationModel GetLastRailSearchDetails()
        {
            OperationModel searchDetails = null;
            // The dictionary returned by the rail plugin must contain the SEARCHDETAILS key. Its
            // value is cast to OperationModel, so a value of any other type throws
            // InvalidCastException.
            Dictionary<string, object> outParams = CoreHelper.Instance.InvokePluginCommand("SMARTPANELPLUS_RAIL_GETLASTSEARCHDETAILS", null, null);
            if (outParams.ContainsKey("SEARCHDETAILS"))
            {
                searchDetails = (OperationModel)outParams["SEARCHDETAILS"];
            }
            else
            {
                throw new InvalidOperationException("SEARCHDETAILS key not found in parameters output dictionary from SMARTPANELPLUS_RAIL_GETLASTSEARCHDETAILS.");
            }

            return searchDetails;
        }

        /// <summary>
        /// DoAPIRailSearch
        /// </summary>
        /// <param name="request">request</param>
        /// <param name="vendor">vendor</param>
        /// <param name="keyCardsAdditionalInfo">keyCardsAdditionalInfo</param>
        /// <returns />
        public LowCostFareResponse DoAPIRailSearch(LowCostFareSearch request, AirVendor vendor, string keyCardsAdditionalInfo)
        {
            LogHelper.Instance.LogInformation("Rail Search process started.");
            LowCostFareResponse searchResponse = null;
            // When the last terminal entry marks rail as excluded (see IsRailExcluded), no search
            // runs and the method returns null after writing both log lines.
            if (!IsRailExcluded(UIHelper.Instance.CurrentTEControl.LastEntry))
            {
                // A vendor passed in as an argument takes priority. Otherwise the vendor left in
                // general storage is used and its entry is removed, so a stored vendor serves only
                // one search.
                if (vendor == null)
                {
                    vendor = (AirVendor)CoreHelper.Instance.GetObjectFromGeneralStorage(Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources.RAIL_PRICE_VENDOR);
                    CoreHelper.Instance.RemoveGeneralStorageFor(Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources.RAIL_PRICE_VENDOR);
                }

                if (request != null && vendor != null)
                {
                    // The factory is built before the storage reads below.
                    // AskForActivationRailToken throws when the tenant has no rail token, and that
                    // exception leaves this method before the stored keys are removed.
                    ContentBrokerFactory factory = new ContentBrokerFactory(AskForActivationRailToken());
                    // The cache key, the selected shopping option and the original command are
                    // each read once and then removed from general storage, so a later search
                    // cannot pick them up again.
                    var contentKeyCacheKey = (string)CoreHelper.Instance.GetObjectFromGeneralStorage(Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources.RAIL_PRICE_CACHE_KEY);
                    CoreHelper.Instance.RemoveGeneralStorageFor(Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources.RAIL_PRICE_CACHE_KEY);
                    var selectedShoppingOption = (string)CoreHelper.Instance.GetObjectFromGeneralStorage(Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources.RAIL_PRICE_SELECTED_SHOPPING_OPTION);
                    CoreHelper.Instance.RemoveGeneralStorageFor(Fenvato.TravelData.ContentBroker.Properties.NonLocalizableResources.RAIL_PRICE_SELECTED_SHOPPING_OPTION);
                    var originalCrypticCommand = (string)CoreHelper.Instance.GetObjectFromGeneralStorage(Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties.NonLocalizableResources.HOSTTOKEN_KEY_ORIGINALCRYPTICCOMMAND);
                    CoreHelper.Instance.RemoveGeneralStorageFor(Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties.NonLocalizableResources.HOSTTOKEN_KEY_ORIGINALCRYPTICCOMMAND);
                    // If both the cache key and the selected option are present, an option chosen
                    // from earlier results is priced as a second step. If either is missing, the
                    // method falls back to a first-step low-cost fare search that uses the key
                    // card info. The original command is passed through as it is, even when it is
                    // null.
                    if (!string.IsNullOrEmpty(contentKeyCacheKey) && !string.IsNullOrEmpty(selectedShoppingOption))
                    {
                        searchResponse = factory.Price(request, contentKeyCacheKey, selectedShoppingOption, vendor, originalCrypticCommand);
                        // The host token marking a second-step response is added only when pricing
                        // returned at least one fare quote.
                        if (searchResponse?.FareQuotes != null && searchResponse.FareQuotes.Any())
                        {
                            searchResponse.AddHostToken(new HostToken("SmartpointApiRail", Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties.NonLocalizableResources.HOSTTOKEN_KEY_SHOPSECONDSTEPRESPONSE, "true"));
                        }
                    }
                    else
                    {
                        searchResponse = factory.GetLowCostFares(request, keyCardsAdditionalInfo);
                    }
                }
                else
                {
                    // A null request, or no vendor from either the argument or storage, sends a
                    // warning to the notifier and leaves the result null.
                    NotifyEventHelper.SendToNotifier(Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties.NonLocalizableResources.NOTIFIERSOURCESHOP, Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties.NonLocalizableResources.NOTIFIERTYPEWARNING, Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties.Resources.WARNINGSHOPREQUESTEMPTY);
                }
            }

            LogHelper.Instance.LogInformation("Rail Search process finished.");
            return searchResponse;
        }

        /// <summary>
        /// DoSOAAirSearch
        /// </summary>
        /// <param name="request">request</param>
        /// <returns />
        public LowCostFareResponse DoSOAAirSearch(LowCostFareSearch request)
        {
            LogHelper.Instance.LogInformation("SOA Air Search process started.");
            LowCostFareResponse response = null;
            try
            {
                // The shared-services ContentRetrieve does the search. On any exception the error
                // is logged and null is returned; the format template places its second argument,
                // the prefix, before the message.
                BaseShoppingAvail sharedSearch = new Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices.ContentRetrieve();
                sharedSearch.Request = request;
                sharedSearch.Search();
                response = sharedSearch.Response;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogError(ex, string.Format("{1}{0}", ex.Message, "ERROR in DoSOAAirSearch: "));
            }

            LogHelper.Instance.LogInformation("SOA Air Search process finished.");
            return response;
        }

        /// <summary>
        /// DoSTDAirSearch
        /// </summary>
        /// <param name="request">request</param>
        /// <returns />
        public LowCostFareResponse DoSTDAirSearch(LowCostFareSearch request)
        {
            LowCostFareResponse response = null;
            try
            {
                // Follows the same flow as DoSOAAirSearch, but uses the Std ContentRetrieve
                // implementation and writes no start or finish log lines. A failure returns null.
                BaseShoppingAvail sharedSearch = new Fenvato.Smartpoint.FocalpointShopping.Module.Std.ContentRetrieve();
                sharedSearch.Request = request;
                sharedSearch.Search();
                response = sharedSearch.Response;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogError(ex, string.Format("{1}{0}", ex.Message, "ERROR in DoSTDAirSearch: "));
            }

            return response;
        }

        /// <summary>
        /// SearchFaresAndGetPolicyRules
        /// </summary>
        /// <param name="searchFaresFunction">searchFaresFunction</param>
        /// <param name="searchRequest">searchRequest</param>
        /// <returns />
        public LowCostSearchResult SearchFaresAndGetPolicyRules(Func<LowCostFareSearch, LowCostFareResponse> searchFaresFunction, LowCostFareSearch searchRequest)
        {
            // Uses PolicyService.Instance.GetPolicyRules as the policy delegate.
            return this.SearchFaresAndGetPolicyRules(searchFaresFunction, PolicyService.Instance.GetPolicyRules, searchRequest);
        }

        /// <summary>
        /// SearchFaresAndGetPolicyRules
        /// </summary>
        /// <param name="searchFaresFunction">searchFaresFunction</param>
        /// <param name="searchPolicyFunction">searchPolicyFunction</param>
        /// <param name="searchRequest">searchRequest</param>
        /// <returns />
        public LowCostSearchResult SearchFaresAndGetPolicyRules(Func<LowCostFareSearch, LowCostFareResponse> searchFaresFunction, Func<LowCostFareSearch, PolicyResponseModel> searchPolicyFunction, LowCostFareSearch searchRequest)
        {
            LowCostSearchResult searchResult = new LowCostSearchResult();
            // Parallel.Invoke runs the fare search and the policy lookup at the same time and
            // returns only after both finish. Each delegate writes a different property, so
            // neither overwrites the other. If either delegate throws, Parallel.Invoke raises an
            // AggregateException and no result is returned.
            Parallel.Invoke(
                () => { searchResult.SearchResponse = searchFaresFunction(searchRequest); },
                () => { searchResult.PolicyResponse = searchPolicyFunction(searchRequest); });

            return searchResult;
        }

        /// <summary>
        /// SearchFaresAndGetPolicyRules
        /// </summary>
        /// <param name="searchFaresFunction">searchFaresFunction</param>
        /// <param name="searchRequest">searchRequest</param>
        /// <param name="vendor">vendor</param>
        /// <param name="keyCardsAdditionalInfo">keyCardsAdditionalInfo</param>
        /// <returns />
        public LowCostSearchResult SearchFaresAndGetPolicyRules(Func<LowCostFareSearch, AirVendor, string, LowCostFareResponse> searchFaresFunction, LowCostFareSearch searchRequest, AirVendor vendor, string keyCardsAdditionalInfo)
        {
            // Rail variant of the overload: the vendor and key card info are passed to the
            // three-argument fare delegate, for example DoAPIRailSearch, and the policy delegate
            // defaults to the policy service.
            return this.SearchFaresAndGetPolicyRules(searchFaresFunction, PolicyService.Instance.GetPolicyRules, searchRequest, vendor, keyCardsAdditionalInfo);
        }

        /// <summary>
        /// SearchFaresAndGetPolicyRules
        /// </summary>
        /// <param name="searchFaresFunction">searchFaresFunction</param>
        /// <param name="searchPolicyFunction">searchPolicyFunction</param>
        /// <param name="searchRequest">searchRequest</param>
        /// <param name="vendor">vendor</param>
        /// <param name="keyCardsAdditionalInfo">keyCardsAdditionalInfo</param>
        /// <returns />
        public LowCostSearchResult SearchFaresAndGetPolicyRules(Func<LowCostFareSearch, AirVendor, string, LowCostFareResponse> searchFaresFunction, Func<LowCostFareSearch, PolicyResponseModel> searchPolicyFunction, LowCostFareSearch searchRequest, AirVendor vendor, string keyCardsAdditionalInfo)
        {
            LowCostSearchResult searchResult = new LowCostSearchResult();
            // Runs the two delegates at the same time, as the two-delegate overload does. Only the
            // fare delegate receives the vendor and key card info; the policy delegate gets just
            // the request.
            Parallel.Invoke(
                () => { searchResult.SearchResponse = searchFaresFunction(searchRequest, vendor, keyCardsAdditionalInfo); },
                () => { searchResult.PolicyResponse = searchPolicyFunction(searchRequest); });

            return searchResult;
        }

        /// <summary>
        /// Fetches the first rail vendor used in request's routing.
        /// </summary>
        /// <param name="request">The low cost fare search request.</param>
        /// <returns>Found airvendor, empty if not found.</returns>
        public AirVendor GetVendorFromLowCostFareSearch(LowCostFareSearch request)
        {
            AirVendor vendor = null;
            // Each level (Routing, the first CarrierSearchItems and its Carriers) is checked for
            // null and emptiness before First() is called, so a partly filled request returns null
            // instead of throwing. A null request itself throws NullReferenceException.
            if ((request.Routing != null && request.Routing.Any() && request.Routing.First().CarrierSearchItems != null && request.Routing.First().CarrierSearchItems.Any() && request.Routing.First().CarrierSearchItems.First().Carriers != null && request.Routing.First().CarrierSearchItems.First().Carriers.Any()))
            {
                vendor = request.Routing.First().CarrierSearchItems.First().Carriers.First();
            }

            return vendor;
        }

        /// <summary>
        /// Indicates whether the Rail command has been executed previously.
        /// </summary>
        /// <returns>True when rail command exist in entry screen, false otherwise</returns>
        public bool IsRailCommandExecuted()
        {
            string railCommandRequest = string.Empty;
            // The ref string receives the matched command text, but only the bool result is used
            // here.
            return CommandHelper.Instance.IsRailSearchCommandExecuted(ref railCommandRequest);
        }

        /// <summary>
        /// SOA Activated.
        /// </summary>
        /// <returns>Indicates if using SOA.</returns>
        public bool IsSOAActivated()
        {
            // Returns true only when both the shared-services flag and its fare-shop flag are set.
            return Smartpoint.Properties.Settings.Default.UseSharedServices && Smartpoint.Properties.Settings.Default.UseSharedServicesForFareShop;
        }

        /// <summary>
        /// AskForActivationRailToken
        /// </summary>
        /// <returns />
        private string AskForActivationRailToken()
        {
            // The token is needed to construct the ContentBrokerFactory. A null or empty token
            // throws a plain Exception, which DoAPIRailSearch does not catch.
            var activationToken = TenantHelper.Instance.RetrieveNonHostContentRailActivationToken();
            if (string.IsNullOrEmpty(activationToken))
            {
                throw new Exception("No activation token found for Rail");
            }

            return activationToken;
        }

        /// <summary>
        /// IsRailExcluded
        /// </summary>
        /// <param name="lastEntry">lastEntry</param>
        /// <returns />
        private bool IsRailExcluded(string lastEntry)
        {
            var isRailExcluded = false;

            var separator = "!!";
            // The entry is split on the two-character separator with empty parts dropped, and rail
            // counts as excluded when the second part is A, ignoring case. For example, "XYZ!!A"
            // splits into XYZ and A and gives true. "!!A" leaves only A, a single part, and gives
            // false. "XYZ!!B" also gives false.
            if (!string.IsNullOrEmpty(lastEntry) && lastEntry.Contains(separator))
            {
                string[] splitLastEntry = lastEntry.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);

                if (splitLastEntry.Count() > 1)
                {
                    isRailExcluded = splitLastEntry[1].Equals("A", StringComparison.InvariantCultureIgnoreCase);
                }
            }

            return isRailExcluded;
        }
    }
}
