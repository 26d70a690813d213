/*
 * Builds display and booking data for flight shop options and files chosen fares into the current
 * booking file, all through one lazily created shared instance. On the shopping side,
 * GetAllFareQuotes gathers a quote list. SetFlexibilitiesToFareQuotes then writes a flexibility
 * code into the ExtraDataContainer of each quote's first fare, and
 * CreateFaresFamiliesByFlexibility groups quotes by that code into a fixed set of families whose
 * details and rules text come from a representative quote. Booking assistant, wish list,
 * calculator and benchmarking actions go to other plugins as named commands with parameter
 * dictionaries. Filing runs from StoreFare through an optional Apollo conflict prompt, FileFare
 * and StoreFareAndGetSpan to a single or per-fare filing request, with each response appended as
 * text to one WPF Span.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Fenvato.MvvmHelper;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Calculator.Helpers;
using Fenvato.Smartpoint.Calculator.Interfaces;
using Fenvato.Smartpoint.Calculator.Models;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Enterprise.LocalModels;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Air;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Views;
using Fenvato.Smartpoint.Plugins.MenuItemInjector.ViewModels;
using ShoppingSegmentViewModel = Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels.ShoppingSegmentViewModel;
using ApolloShoppingHelper = Fenvato.Smartpoint.Helpers.Air.ApolloShoppingHelper;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Helpers;
using Fenvato.TravelData.ContentBroker.Models;
using Fenvato.TravelData.ContentBroker.Models.Rail;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Helpers;
using Fenvato.TravelData.Search;
using System.Windows.Controls;
using FareFilingHelper = Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers.UI;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services
{
    /// <summary>
    /// Holds no instance fields; its methods work only on their arguments and on shared helpers
    /// such as UIHelper, PnrHelper and CoreHelper, so the single instance carries no state between
    /// calls.
    /// </summary>
    public class ShoppingOptionServices
    {
        static readonly object padlock = new object();
        /// <summary>
        /// Marked volatile so that threads reading it outside the lock in the double-checked getter
        /// see either null or the fully constructed object.
        /// </summary>
        static volatile ShoppingOptionServices instance;
        /// <summary>
        /// Flexibility code given to quotes that mix cabins or fare flexibilities, and to quotes
        /// demoted by LeaveOnlyCheapestFare; InitializeFaresFamiliesByFlexibility always creates a
        /// family for it as the last entry.
        /// </summary>
        const string MixedFlexibility = "6";

        public static ShoppingOptionServices Instance
        {
            get
            {
                // The first check skips the lock once the instance exists; the second check inside
                // the lock stops two threads that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new ShoppingOptionServices();
                        }
                    }
                }

                return instance;
            }
        }
        
        /// <summary>
        /// Create the FareQuote list that has the Fare and the list of FareQuotes in the extra data
        /// </summary>
        /// <param name="shopOption"></param>
        /// <returns></returns>
        public List<AirfareQuote> GetAllFareQuotes(FlightShopOption shopOption)
        {
            // The primary FareQuote goes first, followed by the alternative quotes stored in its
            // first fare's ExtraDataContainer; a null FareQuote gives an empty list.
            List<AirfareQuote> fareQuotes = new List<AirfareQuote>();

            if (shopOption.FareQuote != null)
            {
                fareQuotes.Add(shopOption.FareQuote);
                if (shopOption.FareQuote.Fares != null && shopOption.FareQuote.Fares.Any() && shopOption.FareQuote.Fares.First().ExtraDataContainer != null
                    && ((shopOption.FareQuote.Fares.First().ExtraDataContainer) as ExtraDataContainer).AirFareQuotes != null)
                {
                    fareQuotes.AddRange(((ExtraDataContainer)shopOption.FareQuote.Fares.First().ExtraDataContainer).AirFareQuotes);

                    // FareId becomes the quote's position in the returned list as text, e.g. the
                    // primary quote gets "0" and the first alternative "1". Ids are assigned only
                    // when alternatives exist, so a lone primary quote keeps whatever FareId it
                    // already had. Every quote in the list needs a first fare with an
                    // ExtraDataContainer at this point.
                    fareQuotes.ForEach(fq =>
                    {
                        ((ExtraDataContainer)fq.Fares.First().ExtraDataContainer).FareId = fareQuotes
                            .IndexOf(fq).ToString(); // used to match ADT and selected SSR
                    });
                }
            }

            return fareQuotes;
        }

        /// <summary>
        /// Loads each fare quote segment, the fare basis and the booking codes
        /// </summary>
        /// <param name="shoppingOption"></param>
        public void LoadShopOptionSegments(ShoppingOptionModel shoppingOption)
        {
            // Existing collections are kept, so calling this again appends further segments and
            // view models rather than replacing them.
            shoppingOption.SegmentViewModels = shoppingOption.SegmentViewModels ?? new ObservableCollection<ShoppingSegmentViewModel>();
            shoppingOption.Segments = shoppingOption.Segments ?? new Collection<AirSegment>();

            // ItineraryIndex must name an existing itinerary option; otherwise nothing loads and
            // only the message fallback below applies.
            if (shoppingOption.ShopOption.GetItineraryOptions.Any() &&
                shoppingOption.ItineraryIndex <= shoppingOption.ShopOption.GetItineraryOptions.Count - 1)
            {
                string factoryCodeProviderCode = string.Empty;
                // Reads the primary quote's first fare, so a FareQuote with at least one fare is
                // required once an itinerary exists. When a low-cost provider token is present,
                // every loaded segment is stamped with a code made of the SBLCC_KEY value, a
                // hyphen and the provider upper-cased.
                ExtraDataContainer extraData = (ExtraDataContainer)shoppingOption.ShopOption.FareQuote.Fares.First().ExtraDataContainer;
                if (extraData != null && extraData.TokenAry != null && !string.IsNullOrWhiteSpace(extraData.TokenAry.LowCostProvider))
                {
                    factoryCodeProviderCode = string.Format("{0}-{1}", NonLocalizableResources.SBLCC_KEY, extraData.TokenAry.LowCostProvider.ToUpper());
                }

                int segmentIndex = 0;
                // Legs of the chosen itinerary option are flattened into one segment sequence, in
                // leg order.
                foreach (AirSegment item in shoppingOption.ShopOption.GetItineraryOptions[shoppingOption.ItineraryIndex].SelectMany(op => op))
	            {
                    // Incremented before use, so the index handed to PolicyShoppingSegmentHelper
                    // starts at 1 for the first segment.
                    segmentIndex++;
                    if (!string.IsNullOrWhiteSpace(factoryCodeProviderCode))
                    {
                        item.FactoryProviderCode = factoryCodeProviderCode;
                    }

                    // Segments and their view models are appended together in the same order.
                    shoppingOption.Segments.Add(item);

                    // The segment's ToString text is the key into the Policies and Risks maps; a
                    // missing map or key gives empty policies or risks rather than an error.
                    string key = item.ToString();
                    Dictionary<string, HighlightingRankingRuleModel> policies = shoppingOption.Policies != null && shoppingOption.Policies.ContainsKey(key) ? shoppingOption.Policies[key] : new Dictionary<string, HighlightingRankingRuleModel>();
                    List<HighlightingWarningRuleModel> risks = shoppingOption.Risks != null && shoppingOption.Risks.ContainsKey(key) ? shoppingOption.Risks[key] : new List<HighlightingWarningRuleModel>();

                    // Each view model gets a PolicyShoppingSegmentHelper built from the segment,
                    // its 1-based index, the best-buy and policy flags and the looked-up policies
                    // and risks; its FareBasis is then copied from the segment.
                    ShoppingSegmentViewModel segmentViewModel = new ShoppingSegmentViewModel(new PolicyShoppingSegmentHelper(item, segmentIndex, shoppingOption.IsBestBuyDisplay, policies, risks, shoppingOption.IsPolicyEnabled), item, shoppingOption.ShopOption, false, shoppingOption.IsPolicyEnabled);
                    segmentViewModel.FareBasis = item.FareBasis;
                    
                    shoppingOption.SegmentViewModels.Add(segmentViewModel);
	            }
            }
            else if (string.IsNullOrEmpty(shoppingOption.ShopOption.Message))
            {
                shoppingOption.ShopOption.Message = Properties.Resources.FLIGHT_SEGMENTS_NOT_FOUND.ToUpper();
            }
        }

        /// <summary>
        /// Create the Fares families based on the Flexibility
        /// </summary>
        /// <param name="fareQuotes"></param>
        /// <param name="searchParams"></param>
        /// <returns></returns>
        public List<FaresFamily> CreateFaresFamiliesByFlexibility(List<AirfareQuote> fareQuotes, LowCostFareSearch searchParams)
        {
            // Must run before grouping, since it writes the Flexibility values that GroupBy and
            // the family lookup read, and it may demote quotes to the mixed code.
            SetFlexibilitiesToFareQuotes(fareQuotes, searchParams);

            // Families are created up front, so families with no matching quotes are still
            // returned, just without Token, SelectedFareQuote or FareQuotes set.
            List<FaresFamily> families = InitializeFaresFamiliesByFlexibility(searchParams);

            // Group keys compare as ordinal strings while the lookups inside compare ignoring
            // case. The representative quote is the first quote in list order with that
            // flexibility; it supplies the family's token, details and rules.
            foreach (var item in fareQuotes.GroupBy(fq => ((ExtraDataContainer)fq.Fares.First().ExtraDataContainer).Flexibility))
            {
                string flexibility = item.Key;
                AirfareQuote airFQ = fareQuotes.First(c => ((ExtraDataContainer)c.Fares.First().ExtraDataContainer).Flexibility.Equals(flexibility, StringComparison.InvariantCultureIgnoreCase));
                ExtraDataContainer airFareExtraData = (ExtraDataContainer)airFQ.Fares.First().ExtraDataContainer;

                // Null when the flexibility has no prepared family, e.g. "4" or "5" in a
                // non-economy search; quotes of that flexibility then belong to no family.
                FaresFamily family = families.Find(f => f.Flexibility.Equals(flexibility, StringComparison.InvariantCultureIgnoreCase));

                if (family != null)
                {
                    family.Token = airFareExtraData.TokenAry;
                    family.PrivateFareAccountCode = string.Empty; // private fare has not private fare families
                    family.Cabin = string.Empty; // cabin families are only created for Etickets and should not be captured from the fare quote
                    family.SelectedFareQuote = airFQ;
                    family.Details = GetDetailsFromFareQuote(airFQ);
                    family.Rules = GetRulesFromFareQuote(airFQ);
                    // FareQuotes keeps every quote of this flexibility, the representative
                    // included, in original list order.
                    family.FareQuotes = new List<AirfareQuote>(fareQuotes.Where(af => ((ExtraDataContainer)af.Fares.FirstOrDefault().ExtraDataContainer).Flexibility.Equals(flexibility, StringComparison.InvariantCultureIgnoreCase)).ToList());
                }
            }

            return families;
        }

        /// <summary>
        /// Method used to convert from FareQuote Components into a generic RulesModel to display it on the UI
        /// </summary>
        /// <param name="fareQuote"></param>
        /// <returns></returns>
        public List<RulesModel> GetRulesFromFareQuote(AirfareQuote fareQuote)
        {
            List<RulesModel> rules = new List<RulesModel>();

            // Rule numbers start at 1 and follow the order of the first fare's components; a quote
            // without fares or components yields an empty list.
            int ruleIndex = 1;
            if (fareQuote != null
                && fareQuote.Fares != null
                && fareQuote.Fares.Any()
                && fareQuote.Fares.First().FareComponents != null)
            {
                foreach (AirfareComponent component in fareQuote.Fares.First().FareComponents)
                {
                    rules.Add(new RulesModel(ruleIndex, component));
                    ruleIndex++;
                }
            }

            return rules;
        }

        /// <summary>
        /// Gets a list of the fare quote detail
        /// </summary>
        /// <param name="fareQuote"></param>
        /// <returns></returns>
        public List<string> GetDetailsFromFareQuote(AirfareQuote fareQuote)
        {
            List<string> detailInfo = new List<string>();

            if (fareQuote != null)
            {
                // Requires at least one fare; the first fare's Information supplies the lines
                // treated as common.
                Airfare fare = fareQuote.Fares.First();

                /*
                 * Common details are obtained as the last N details of the first airfare, being N the FareQuote segments count.
                 * By getting these details, we are getting all the common details.
                 */
                List<string> commonDetails = new List<string>();
                foreach (string item in fare.Information.Skip(fare.Information.Count - fareQuote.OriginDestinations.Count))
                {
                    commonDetails.Add(item);
                    // A blank line follows each common line as a separator; the trailing one is
                    // removed below so the block does not end with a blank.
                    commonDetails.Add(string.Empty);
                }

                if (commonDetails.Any())
                {
                    commonDetails.RemoveAt(commonDetails.Count - 1);
                }

                // Each fare contributes a header, an amounts line, its own non-common lines and a
                // blank line; the common block is appended once at the very end.
                foreach (Airfare fareItem in fareQuote.Fares)
                {
                    detailInfo.Add(GetFareHeader(fareItem));
                    detailInfo.Add(GetFareAmounts(fareItem));
                    // Skipping common information that is going to be displayed by each fare
                    detailInfo.AddRange(fareItem.Information.Where(i => !commonDetails.Any(cd => cd.Equals(i, StringComparison.InvariantCultureIgnoreCase))).ToList());
                    detailInfo.Add(string.Empty);
                }

                detailInfo.AddRange(commonDetails);
            }

            return detailInfo;
        }

        public List<string> GetDetailsFromShopOption(FlightShopOption shopOption, int itineraryIndex = 0, AirfareQuote fareQuote = null)
        {
            List<string> detailInfoData = null;
            OptionDetails optionDetails = new OptionDetails();

            optionDetails.FirstLine = new Collection<string>();

            // The passed quote is swapped into shopOption only for LoadFares, which reads the
            // option's FareQuote; finally restores the original even if LoadFares throws.
            AirfareQuote originalQuote = shopOption.FareQuote;

            try
            {
                if (fareQuote != null)
                {
                    shopOption.FareQuote = fareQuote;
                }

                optionDetails.LoadFares(shopOption, itineraryIndex);
            }
            finally
            {
                shopOption.FareQuote = originalQuote;
            }

            // Returns null, not an empty list, when LoadFares produced no first-line details.
            if (optionDetails.FirstLine.Any())
            {
                detailInfoData = new List<string>(optionDetails.FirstLine);
            }

            return detailInfoData;
        }

        /// <summary>
        /// Opens the embedded booking assistant
        /// </summary>
        /// <returns></returns>
        public Span OpenBookingAssistant(ShoppingOptionModel shoppingOption)
        {
            // Returned empty when the plugin gives no "result" entry or when anything below
            // throws, since the catch only logs.
            Span spn = new Span();
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();

                AirfareQuote fareQuote = shoppingOption.SelectedFareQuote;

                // Seeds the parameters from the helper with the "RAIL" product, plating carrier,
                // factory name and connection factory; Start searches map to the start and book
                // values, any other type to the modify values. Dictionary.Add throws on a
                // duplicate key, so a key added below that clashes with one of the helper's keys
                // ends the call in the catch.
                new BookingAssistantHelper()
                    .GetBookingAssistantParameters(
                        "RAIL",
                        shoppingOption.ShopOption.PlatingCarrier.Code,
                        shoppingOption.ShopOption.FareQuote.FactoryName,
                        UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory,
                        GetServiceType(shoppingOption.CurrentSearchDetails.Type),
                        GetSearchType(shoppingOption.CurrentSearchDetails.Type))
                    .ToList()
                    .ForEach(x =>
                        {
                            parameters.Add(x.Key, x.Value);
                        });

                parameters.Add("SelectedFareQuote", fareQuote);
                parameters.Add("FareQuote", shoppingOption.ShopOption.FareQuote);
                parameters.Add("Passengers", new ReadOnlyCollection<Person>(((AirfareSearchCriteria)shoppingOption.ShopOption.OriginalSearchParameters).Passengers));
                parameters.Add("Segments", shoppingOption.Segments.ToList());
                parameters.Add("SegmentsAdditionalInfo", GetSegmentAdditionalInfo(shoppingOption.Segments));
                parameters.Add("Families", GetFaresFromFaresFamilies(shoppingOption.FaresFamilies, shoppingOption.CurrentSearchDetails));
                parameters.Add("SessionInfos", shoppingOption.ShopResponseSessionInfos);

                // For Modify, the cancel and exchange operations are first rewritten with the
                // selected quote's dates and hub codes, then passed along.
                if (shoppingOption.CurrentSearchDetails.Type == OperationType.Modify)
                {
                    UpdateOperationsWithSelectedFareQuote(shoppingOption.CurrentSearchDetails, fareQuote);
                    parameters.Add("CurrentSearchDetails", shoppingOption.CurrentSearchDetails);
                }

                // We need to provide the discount cards
                if (fareQuote.Fares != null)
                {
                    // Discount cards come from the first fare that has an ExtraDataContainer and
                    // are added only when that container's list is non-null; fareQuote itself must
                    // be non-null here.
                    if (fareQuote.Fares.Any(fare => fare.ExtraDataContainer != null))
                    {
                        if (((ExtraDataContainer)fareQuote.Fares.First(fare => fare.ExtraDataContainer != null).ExtraDataContainer).PassengerAndCardsList != null)
                        {
                            parameters.Add(NonLocalizableResources.DiscountCardsKey, ((ExtraDataContainer)fareQuote.Fares.First(fare => fare.ExtraDataContainer != null).ExtraDataContainer).PassengerAndCardsList);
                        }
                    }
                }

                Dictionary<string, object> resultData =
                    CoreHelper.Instance.InvokePluginCommand(
                            "POPUP_BOOKING_ASSISTANT",
                            parameters);

                if (resultData != null && resultData.ContainsKey("result"))
                {
                    // A "result" value that is not a Span makes spn null, because the as cast
                    // yields null.
                    spn = resultData["result"] as Span;
                }

                // Clears stored multi-discount data only after the plugin call returns; a throw
                // anywhere earlier skips this step.
                RailHelper.Instance.RemovePreviousPopulationMultiDiscountJson();
            }
            catch (Exception ex)
            {
                Tracing.LogWarning("ERROR when opening Booking Assistant Sell GUI.\r\n Message:" + ex.Message);
            }
            return spn;
        }

        /// <summary>
        /// Updates the fares family previously selected and his segments
        /// </summary>
        /// <param name="shoppingOption"></param>
        public void UpdateSelectedFaresFamilyInfo(ShoppingOptionModel shoppingOption)
        {
            // Clears the flag on every family so that only the selected family ends up marked;
            // SelectedFaresFamily must be non-null. Segment data is then refreshed from the
            // option's SelectedFareQuote.
            foreach (FaresFamily family in shoppingOption.FaresFamilies)
            {
                family.IsSelected = false;
            }

            shoppingOption.SelectedFaresFamily.IsSelected = true;
            UpdateSegmentsData(shoppingOption);
        }

        /// <summary>
        /// Returns the total amount from a fare quote taking into account that it can be multi passenger type
        /// </summary>
        /// <param name="fareQuote"></param>
        /// <returns></returns>
        public double GetTotatAmountFromFareQuote(AirfareQuote fareQuote)
        {
            // A null quote gives 0. Otherwise a positive ApproximateTotal wins; else, if any fare
            // lacks GrandFeeTotalInfo, TotalFareAmount is used; else per-fare totals are
            // multiplied by passenger counts and summed, e.g. 100 for 2 passengers plus 50 for 1
            // gives 250.
            double totalAmount = 0;
            if (fareQuote != null)
            {
                totalAmount = fareQuote.ApproximateTotal > 0 ? fareQuote.ApproximateTotal :
                    fareQuote.Fares.Any(fare => fare.GrandFeeTotalInfo == null) ?
                        fareQuote.TotalFareAmount :
                        fareQuote.Fares.Sum(fare => fare.GrandFeeTotalInfo.Total * fare.NumberOfPassengers);
            }

            return totalAmount;
        }

        /// <summary>
        ///  "PRIVATE FARE USED" or "NET FARE USED" will be displayed in the suffix for such fares
        /// </summary>
        /// <param name="isBestBuyDisplay"></param>
        /// <param name="shopOption"></param>
        /// <returns></returns>
        public string GetOptionHeading(bool isBestBuyDisplay, FlightShopOption shopOption)
        {
            StringBuilder heading = new StringBuilder();

            // Equivalent to: best-buy display and a message that is either empty or does not
            // contain "FAIL", compared case-sensitively.
            if ((isBestBuyDisplay && String.IsNullOrEmpty(shopOption.Message)) ||
                (isBestBuyDisplay && !String.IsNullOrEmpty(shopOption.Message) && !shopOption.Message.Contains("FAIL")))
            {
                heading.Append(string.Format("{0} ", NonLocalizableResources.BOOKED_ITIN));
            }

            // The private-fare suffix wins; the net-fare suffix is checked only when the first
            // fare is not private, and only on that fare's first component.
            if (shopOption.FareQuote != null
                && shopOption.FareQuote.Fares.Any() && shopOption.FareQuote.Fares.First().PrivateFareQuoted)
            {
                heading.Append(NonLocalizableResources.PRIVATE_FARE_USED);
            }
            else if (shopOption.FareQuote != null && shopOption.FareQuote.Fares.Any()
                && shopOption.FareQuote.Fares.First().FareComponents != null && shopOption.FareQuote.Fares.First().FareComponents.Any() && shopOption.FareQuote.Fares.First().FareComponents.First() != null 
                && shopOption.FareQuote.Fares.First().FareComponents.First().NetFareQuoted)
            {
                // Prefixed with a space here, unlike the private-fare text.
                heading.Append(string.Format(" {0}", NonLocalizableResources.NET_FARE_USED));
            }

            // A single space, not an empty string, comes back when neither the prefix nor a suffix
            // applies.
            return string.IsNullOrEmpty(heading.ToString()) ? " " : heading.ToString();
        }

        /// <summary>
        /// Store fare handler to use the proper method depending on Gds Type
        /// </summary>
        /// <param name="shopOption"></param>
        public void StoreFare(FlightShopOption shopOption)
        {
            // Apollo connections check for conflicting filed fares first; every other GDS files
            // straight away.
            if ((FenvatoConnectionType)UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds == FenvatoConnectionType.Apollo)
            {
                PerformStoreFareInApollo(shopOption);
            }
            else
            {
                FileFare(shopOption);
            }
        }

        public void AddToWishlist(FlightShopOption shopOption, ICommand bookCommand, ICommand rebookCommand, int itineraryIndex)
        {
            try
            {
                // Detected by a text search of Environment.StackTrace; when the activation handler
                // is on the call stack, nothing is added.
                if (!Environment.StackTrace.Contains("Window.OnActivated"))
                {
                    // activation is fired when reassigning another pnr (whisperer)

                    string action = "AddFlightShopOptionToWhislistCommand";
                    List<Tuple<string, ICommand>> bookActions = new List<Tuple<string, ICommand>> { new Tuple<string, ICommand>(Plugins.FocalpointShopping.Properties.NonLocalizableResources.BOOK_ACTION, bookCommand) };
                    List<Tuple<string, ICommand>> rebookActions = new List<Tuple<string, ICommand>> { new Tuple<string, ICommand>(Plugins.FocalpointShopping.Properties.NonLocalizableResources.REBOOK_ACTION, rebookCommand) };
                    // Rail is read from the first fare's ExtraDataContainer; any missing link in
                    // that chain yields false rather than an exception.
                    bool isRail = shopOption.FareQuote != null && shopOption.FareQuote.Fares != null && shopOption.FareQuote.Fares.Any() && shopOption.FareQuote.Fares.First().ExtraDataContainer != null && ((ExtraDataContainer)shopOption.FareQuote.Fares.First().ExtraDataContainer).IsRail;

                    // OptionJoinKey carries the current id from CalculatorHelper alongside the
                    // option, its rail flag, both action lists and the itinerary index.
                    Dictionary<string, object> parameters = new Dictionary<string, object>()
                    { 
                        { "ShopOption", shopOption }, 
                        { "IsRail", isRail }, 
                        { "BookActions", bookActions }, 
                        { "RebookActions", rebookActions },
                        { "ItineraryIndex", itineraryIndex },
						{"OptionJoinKey" ,Fenvato.Smartpoint.Calculator.Helpers.CalculatorHelper.Instance.GetCalculatorId()}
                    };


                    CoreHelper.Instance.InvokePluginCommand(action, parameters);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the plugin, is logged and swallowed; callers get
                // no signal.
                Tracing.LogError(ex, "ERROR ADDING TO TQ: " + ex.Message);
            }
        }

        /// <summary>
        /// Show the calculate view
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="bookCommand"></param>
        /// <param name="addToWishListCommand"></param>
        public void ShowCalculateView(ShoppingOptionViewModelBase viewModel, IEnumerable<DocumentOptionsViewModel> documentOptionsViewModels, ICommand bookCommand, ICommand addToWishListCommand)
        {
            // Book and trip-quote actions always come first, before any document actions.
            List<ICalculatorAction> commands = new List<ICalculatorAction>()
            {
               new CalculatorSingleActionModel()
               {
                   Caption = Plugins.FocalpointShopping.Properties.Resources.CALCULATOR_BOOK,
                   Command = bookCommand
               },
               new CalculatorSingleActionModel()
               {
                   Caption = Plugins.FocalpointShopping.Properties.Resources.CALCULATOR_TRIPQUOTE,
                   Command = addToWishListCommand
               }
            };

            // Null view models and those without menu items are skipped.
            foreach (DocumentOptionsViewModel docViewModel in documentOptionsViewModels)
            {
                if (docViewModel != null && docViewModel.MenuItemCollection.Any())
                {
                    List<CalculatorSingleActionModel> actions = new List<CalculatorSingleActionModel>();

                    // Each menu item becomes an action whose command raises the item's Click event
                    // through ExecuteMenuItem, so the item's own Click handlers run.
                    docViewModel.MenuItemCollection.ForEach(mitem =>
                        {
                            actions.Add(new CalculatorSingleActionModel() 
                                            { 
                                                Caption = mitem.Header.ToString(),
                                                Command = new RelayCommand(param => ExecuteMenuItem(mitem))
                                            });
                    });

                    // A single item is added directly; two or more are grouped under the link text
                    // with the ‹ and › characters removed.
                    if (actions.Count == 1)
                    {
                        commands.Add(actions.First());
                    }
                    else 
                    {
                        commands.Add(new CalculatorMultipleActionModel()
                        {
                            Caption = ClearSpecialCharactersFromText(docViewModel.LinkText),
                            Commands = actions
                        });
                    }
                }
            }

            // The line is added before the window is shown, and the terminal icons are set last
            // for the same view model.
            CalculatorLineModel calculatorLabel = new CalculatorLineModel(
                new CalculatorAirShopLineModel(viewModel, commands));

            CalculatorHelper.Instance.AddLineToCalculator(calculatorLabel);
            CalculatorHelper.Instance.ShowWindow();
            TerminalHelper.SetCalculatorIcons(viewModel);
        }

        /// <summary>
        /// Set the benchmarking start data
        /// </summary>
        /// <param name="isStart"></param>
        public void SetBechMarkingForRebook(bool isStart)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // true marks the start of a rebook for benchmarking; the value reaches the plugin as
            // ISREBOOKING.
            parameters.Add("ISREBOOKING", isStart);
            CoreHelper.Instance.InvokePluginCommand("SETBENCHMARKINGREBOOKING", parameters);
        }

        public void FileFareAndAddResponse(BookResponseScreenViewModel screenViewModel, Collection<AirSegment> soldSegments, FlightShopOption shopOption)
        {
            try
            {
                // The span is stored on the view model only when filing returns normally, and a
                // booking-file refresh follows.
                Span filedFareSpan = StoreFareAndGetSpan(soldSegments, shopOption);
                screenViewModel.StoreFareSpan = filedFareSpan;
                PnrHelper.Instance.RefreshCurrentBookingFile();
            }
            catch (DesktopUserNotSignedOnException)
            {
                // The five desktop exception types are logged at verbose level and rethrown, so
                // the caller sees them and the screen is not updated.
                Tracing.LogVerbose("User not signed-on in [" + this.ToString() + "] in FileFareAndAddResponse");
                throw;
            }
            catch (DesktopGeneralException)
            {
                Tracing.LogVerbose("DesktopGeneralException on [" + this.ToString() + "] executing FileFareAndAddResponse method");
                throw;
            }
            catch (DesktopKeyboardLockedException)
            {
                Tracing.LogVerbose("DesktopKeyboardLockedException on [" + this.ToString() + "] executing FileFareAndAddResponse method");
                throw;
            }
            catch (DesktopInvalidXmlOrVersionException)
            {
                Tracing.LogVerbose("DesktopInvalidXmlOrVersionException on [" + this.ToString() + "] executing ***** method");
                throw;
            }
            catch (DesktopResponseNullException)
            {
                Tracing.LogVerbose("DesktopResponseNullException on [" + this.ToString() + "] executing ***** method");
                throw;
            }
            catch (Exception ex)
            {
                // Other failures show a message box and, if the view model already holds a span,
                // append an error line to it; the exception is not rethrown.
                UIHelper.Instance.ShowMessageBox(ex.Message);
                if (screenViewModel != null && screenViewModel.StoreFareSpan != null)
                {
                    screenViewModel.StoreFareSpan.Inlines.Add(Resources.ERROR_WHILE_FILING_THE_FARE.ToUpper());
                }
            }
        }

        /// <summary>
        /// Checks for same fare filed in the pnr
        /// </summary>
        /// <param name="shopOption"></param>
        /// <returns></returns>
        public bool CheckSameFiledFares(FlightShopOption shopOption)
        {
            // True only when the current booking file has a filed fare matching the option's quote
            // by amount and segments; a missing booking file, option or filed-fare list gives
            // false.
            BookingFile bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFile(UIHelper.Instance.CurrentTEControl.Connection);
            return bookingFile != null && shopOption != null && bookingFile.FiledFares != null && bookingFile.FiledFares.Any(x => AreTheSameFareQuote(x, shopOption.FareQuote));
        }

        /// <summary>
        /// Set flexibilities to the FareQuotes in order to inform the Shop Option
        /// </summary>
        /// <param name="fareQuotes"></param>
        /// <param name="searchParams"></param>
        private void SetFlexibilitiesToFareQuotes(List<AirfareQuote> fareQuotes, LowCostFareSearch searchParams)
        {
            // Quotes without fares are skipped and keep their existing flexibility.
            foreach (var fareQuote in fareQuotes.Where(fq => fq.Fares != null && fq.Fares.Any()))
            {
                // Distinct cabin classes across every segment of every origin-destination and
                // solution of the quote.
                var classOfServices = fareQuote.OriginDestinations.SelectMany(m => m.Solutions.SelectMany(y => y.Segments)).Select(s => (ClassOfService?)s.ClassOfService).Distinct();
                // The service flexibility is the fallback value below; OriginalFlexibility records
                // the service's minimum flexibility before any rewriting.
                string flexibility = FareQuoteService.Instance.GetFlexibilityFromFareQuote(fareQuote);

                ((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).OriginalFlexibility = FareQuoteService.Instance.GetMinFlexibilityFromFareQuote(fareQuote);

                // Economy search: a quote in a single premium cabin gets that cabin's code, a
                // quote in a single other cabin keeps its fares' shared flexibility or turns
                // mixed, and a quote spanning several cabins is mixed.
                if (GetSearchClassOfService(searchParams) == ClassOfService.Economy)
                {
                    // Dealing with specific situations where it doesn't make sense the Mixed flexibility
                    if (classOfServices.Count() == 1)
                    {
                        // One Business or First cabin maps to "4" or "5" through
                        // GetFlexibilityLevelFromCabinClasses.
                        if (classOfServices.First() == ClassOfService.Business || classOfServices.First() == ClassOfService.First)
                        {
                            ((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).Flexibility = GetFlexibilityLevelFromCabinClasses(classOfServices, flexibility);
                        }
                        else
                        {
                            // Reads the flexibility already stored on each fare; e.g. fares
                            // carrying "2" and "2" keep "2", while "2" and "3" give the mixed code
                            // "6".
                            List<string> flexibilities = fareQuote.Fares.Select(fc => ((ExtraDataContainer)fc.ExtraDataContainer).Flexibility).Distinct().ToList();
                            ((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).Flexibility = flexibilities.Count == 1 ? flexibilities.First() : MixedFlexibility;
                        }
                    }
                    else
                    {
                        ((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).Flexibility = MixedFlexibility;
                    }

                    // client ony wants to show cheapest PurPage in each family
                    LeaveOnlyCheapestFare("4", fareQuotes);
                    // Together with the call above, runs once for each processed quote over the
                    // whole list, selecting by the service's flexibility rather than the stored
                    // value.
                    LeaveOnlyCheapestFare("5", fareQuotes);
                }
                else
                {
                    // Non-economy search: with one fare category across the first fare's
                    // components, the category is kept if it equals the last fare remark's
                    // flexibility, replaced by that remark value if numerically greater, else
                    // replaced by the service flexibility; several categories give the mixed code.
                    // E.g. category "3" with remark "2" gives "2"; "1" with "2" gives the service
                    // value. Both values must parse as integers and FareRemarkAry needs an entry.
                    var uniqueFareFamilies = fareQuote.Fares.First().FareComponents.Select(fc => fc.FareInfo.FareCategory).Distinct();
                    ((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).Flexibility =
                        uniqueFareFamilies.Count() == 1
                            ? (uniqueFareFamilies.First().Equals(((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).FareRemarkAry.LastOrDefault().Flexibility) ? uniqueFareFamilies.First() :
                        Convert.ToInt32(uniqueFareFamilies.First()) > Convert.ToInt32(((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).FareRemarkAry.LastOrDefault().Flexibility) ? ((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).FareRemarkAry.LastOrDefault().Flexibility : flexibility)
                            : MixedFlexibility;
                }
            }
        }

        /// <summary>
        /// Update Segments Data according to the Selected Fare Family
        /// </summary>
        private void UpdateSegmentsData(ShoppingOptionModel shoppingOption)
        {
            foreach (var segmentViewModel in shoppingOption.SegmentViewModels)
            {
                // Matches by carrier, flight number and route within the selected quote; view
                // models without a match keep their current values.
                AirSegment segment = SearchCorrespondingSegmentInFareQuote(segmentViewModel.Segment, shoppingOption.SelectedFareQuote);

                if (segment != null)
                {
                    // The booking class is right-aligned to width 2, e.g. "Y" becomes " Y"; an
                    // empty class becomes two spaces.
                    segmentViewModel.BookingClass = !string.IsNullOrEmpty(segment.BookingClass) ? segment.BookingClass.PadLeft(2) : new string(' ', 2);
                    // When the segment has no fare basis, the matching fare component's FareFamily
                    // is used instead.
                    segmentViewModel.FareBasis = !string.IsNullOrWhiteSpace(segment.FareBasis) ? segment.FareBasis : GetFareBasisSegmentFromFareQuote(shoppingOption.SelectedFareQuote, segment);
                    segmentViewModel.Segment = segment;
                }
            }
        }

        /// <summary>
        /// Search and Returns the corresponding segment from the FareQuote, resulting segment can result with more information than the original segment
        /// </summary>
        /// <param name="sourceSegment"></param>
        /// <param name="fareQuote"></param>
        /// <returns></returns>
        AirSegment SearchCorrespondingSegmentInFareQuote(AirSegment sourceSegment, AirfareQuote fareQuote)
        {
            // Carrier codes compare case-sensitively and dates are not compared, so the first
            // segment in origin-destination order with the same carrier, flight number and route
            // is returned, or null.
            return fareQuote.OriginDestinations.SelectMany(m => m.Solutions.SelectMany(y => y.Segments)).
                   FirstOrDefault
                        (s => s.Carrier.Code.Equals(sourceSegment.Carrier.Code, StringComparison.InvariantCulture) &&
                                s.FlightNumber.Equals(sourceSegment.FlightNumber) &&
                                s.Origin.Equals(sourceSegment.Origin) &&
                                s.Destination.Equals(sourceSegment.Destination));
        }

        /// <summary>
        /// Gets the fare basis code corresponding to the segment
        /// </summary>
        /// <param name="fareQuote"></param>
        /// <param name="segment"></param>
        /// <returns></returns>
        string GetFareBasisSegmentFromFareQuote(AirfareQuote fareQuote, AirSegment segment)
        {
            string fareBasis = segment.FareBasis;

            // Finds the origin-destination containing this segment by the segments' own equality;
            // with none, the segment's FareBasis is returned unchanged.
            AirOriginDestination airOriginDestination = fareQuote.OriginDestinations.FirstOrDefault(od => od.Solutions.SelectMany(so => so.Segments).Contains(segment));

            if (airOriginDestination != null)
            {
                // The journey end points are the first segment's origin and the last segment's
                // destination in the first solution, e.g. segments A–B and B–C give A and C.
                IataLocation origin = airOriginDestination.Solutions.First().Segments.First().Origin;
                IataLocation destination = airOriginDestination.Solutions.First().Segments.Last().Destination;

                // The first fare component whose start and end codes match those end points,
                // ignoring case, supplies its FareFamily; no match keeps the segment's value.
                AirfareComponent fareComponent = fareQuote.Fares.First().FareComponents.FirstOrDefault
                    (fc => fc.StartLocation.Code.Equals(origin.Code, StringComparison.InvariantCultureIgnoreCase)
                        && fc.EndLocation.Code.Equals(destination.Code, StringComparison.InvariantCultureIgnoreCase));

                if (fareComponent != null)
                {
                    fareBasis = fareComponent.FareInfo.FareFamily;
                }
            }

            return fareBasis;
        }

        /// <summary>
        /// Performs all required action to file the fare
        /// </summary>
        /// <param name="shopOption"></param>
        private void FileFare(FlightShopOption shopOption)
        {
            BookResponseScreenView screenView = new BookResponseScreenView();

            BookResponseScreenViewModel screenViewModel = new BookResponseScreenViewModel();

            // Sold segments are the option's existing itinerary, copied into a new collection.
            Collection<AirSegment> soldSegments = new Collection<AirSegment>(shopOption.ExistingItinerary);

            FileFareAndAddResponse(screenViewModel, soldSegments, shopOption);
            // Runs after filing returns, including when a general error was caught and shown; the
            // desktop exceptions rethrown by FileFareAndAddResponse skip it and the screen update.
            PnrHelper.Instance.RefreshCurrentBookingFile();
            screenView.DataContext = screenViewModel;
            UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, screenView, true);
        }

        /// <summary>
        /// Performs Store Fare for Apollo
        /// </summary>
        /// <param name="shopOption"></param>
        private void PerformStoreFareInApollo(FlightShopOption shopOption)
        {
            // The current connection's factory must be a GalileoFactory.
            GalileoFactory factory = (GalileoFactory)UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            BookingFile bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFile(UIHelper.Instance.CurrentTEControl.Connection);
            // Record numbers of filed fares that conflict with the itinerary; an empty list means
            // filing proceeds without a prompt.
            List<int> fareFilingRecords = ApolloShoppingHelper.Instance.GetFiledFaresInConflict(bookingFile, shopOption.ExistingItinerary.ToList());
            bool fileFare = true;

            if (fareFilingRecords.Any())
            {
                MessageBoxResult userResponse = UIHelper.Instance.ShowMessageBox(Resources.FILE_FARE_QUESTION_MESSAGE, MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (userResponse.Equals(MessageBoxResult.Yes))
                {
                    // Sends one cancel command listing the records joined by "+", e.g. records 1
                    // and 3 give "XT1+3".
                    ReadOnlyCollection<string> cancelFareFilingResponse = factory.SendTerminalCommand("XT" + string.Join("+", fareFilingRecords));

                    // Filing continues only if some trimmed response line equals the cancellation
                    // confirmation exactly; otherwise the raw response is shown and nothing is
                    // filed.
                    if (!cancelFareFilingResponse.Any(
                        r => r.Trim() == "ATFQ/PRICING RECORDS CANCELLED"))
                    {
                        fileFare = false;
                        MessageBox.Show(string.Join(Environment.NewLine, cancelFareFilingResponse));
                    }
                }
                else
                {
                    // Declining the prompt cancels filing.
                    fileFare = false;
                }
            }

            if (fileFare)
            {
                FileFare(shopOption);
            }
        }

        /// <summary>
        /// Get the class of service specified in the search
        /// </summary>
        /// <param name="searchParameters"></param>
        /// <returns></returns>
        private ClassOfService GetSearchClassOfService(LowCostFareSearch searchParameters)
        {
            // Per-sector preferences take precedence, and the first entry's value stands for the
            // whole search; with none, the search-wide preference is used.
            if (!searchParameters.PreferredClassOfServicePerSector.Any())
            {
                return searchParameters.PreferredClassOfService;
            }

            return searchParameters.PreferredClassOfServicePerSector.FirstOrDefault().Value;
        }

        /// <summary>
        /// Calculates the fare family when there are different cabin flights
        /// </summary>
        /// <param name="classesOfServices"></param>
        /// <param name="flexibility"></param>
        /// <returns></returns>
        private string GetFlexibilityLevelFromCabinClasses(IEnumerable<ClassOfService?> classesOfServices, string flexibility)
        {
            // Defaults to the passed flexibility. Several classes give the mixed code, a single
            // Business or First class gives "4" or "5", and any other single class keeps the
            // default.
            string flexibilityLevel = flexibility;

            // Mixed classes
            if (classesOfServices.Count() > 1)
            {
                flexibilityLevel = MixedFlexibility;
            }
            else
            {
                switch (classesOfServices.First())
                {
                    case ClassOfService.Business:
                        flexibilityLevel = "4"; // Business
                        break;

                    case ClassOfService.First:
                        flexibilityLevel = "5"; // First
                        break;
                }
            }

            return flexibilityLevel;
        }

        /// <summary>
        /// Filters the fare quotes taken only the cheapest per flexibility
        /// </summary>
        /// <param name="familyFlexibility"></param>
        /// <param name="fareQuotes"></param>
        private void LeaveOnlyCheapestFare(string familyFlexibility, List<AirfareQuote> fareQuotes)
        {
            // Quotes whose service flexibility equals the given code, cheapest TotalFareAmount
            // first; OrderBy is stable, so ties keep list order.
            List<AirfareQuote> faresToUpdate = fareQuotes.Where(af => FareQuoteService.Instance.GetFlexibilityFromFareQuote(af).Equals(familyFlexibility, StringComparison.InvariantCultureIgnoreCase)).OrderBy(af => af.TotalFareAmount).ToList();

            if (faresToUpdate.Any())
            {
                // Removes the cheapest from this working list only; the rest are demoted to mixed.
                // E.g. three quotes at 300, 200 and 500 keep 200 and move 300 and 500 to "6".
                faresToUpdate.RemoveAt(0);
                faresToUpdate.ForEach(af => ((ExtraDataContainer)af.Fares.FirstOrDefault().ExtraDataContainer).Flexibility = MixedFlexibility);
            }
        }

        /// <summary>
        /// Creates a family  based on the flexibility
        /// </summary>
        /// <param name="flexibilityNumber"></param>
        /// <param name="classOfService"></param>
        /// <returns></returns>
        private FaresFamily CreateFaresFamilyByFlexibility(int flexibilityNumber, ClassOfService classOfService)
        {
            string name = FareQuoteService.Instance.GetFlexibilityDescription(flexibilityNumber.ToString());
            // Name and title both come from the flexibility description, and the number, as text,
            // becomes the family's flexibility code.
            FaresFamily familyByFlexibility = new FaresFamily(name, name, null, string.Empty, string.Empty, true, false, string.Empty, flexibilityNumber.ToString());

            string familySufix = string.Empty;

            // Only flexibilities 1 to 3 in a Business or First search get a cabin suffix, giving
            // "name(suffix)" for both name and title; other cabins leave the name as is.
            if (flexibilityNumber > 0 && flexibilityNumber < 4)
            {
                switch (classOfService)
                {
                    case ClassOfService.Business:
                        familySufix = NonLocalizableResources.FAREFAMILYFLEXYBUSINESS_SUF;
                        break;

                    case ClassOfService.First:
                        familySufix = NonLocalizableResources.FAREFAMILIYFLEXFIRST_SUF;
                        break;
                }

                if (!string.IsNullOrEmpty(familySufix))
                {
                    familyByFlexibility.FamilyName = string.Format("{0}({1})", familyByFlexibility.FamilyName, familySufix);
                    familyByFlexibility.FamilyTitle = familyByFlexibility.FamilyName;
                }
            }

            return familyByFlexibility;
        }

        /// <summary>
        /// Creates a List that contains the Families based on the flexibility
        /// </summary>
        /// <param name="searchParameters"></param>
        /// <returns></returns>
        private List<FaresFamily> InitializeFaresFamiliesByFlexibility(LowCostFareSearch searchParameters)
        {
            List<FaresFamily> flexibilityFamilies = new List<FaresFamily>();

            // Uses the same class rule as the flexibility pass, so the families match the codes
            // SetFlexibilitiesToFareQuotes assigns.
            ClassOfService classOfService = GetSearchClassOfService(searchParameters);

            flexibilityFamilies.Add(CreateFaresFamilyByFlexibility(1, classOfService));
            flexibilityFamilies.Add(CreateFaresFamilyByFlexibility(2, classOfService));
            flexibilityFamilies.Add(CreateFaresFamilyByFlexibility(3, classOfService));

            // Economy gives six families, 1 to 6; other classes give four (1, 2, 3 and 6), so
            // codes 4 and 5 have no family there.
            if (classOfService == ClassOfService.Economy)
            {
                flexibilityFamilies.Add(CreateFaresFamilyByFlexibility(4, classOfService));
                flexibilityFamilies.Add(CreateFaresFamilyByFlexibility(5, classOfService));
            }

            flexibilityFamilies.Add(CreateFaresFamilyByFlexibility(6, classOfService));

            return flexibilityFamilies;
        }

        /// <summary>
        /// Creates the Fares Head
        /// </summary>
        /// <param name="fare"></param>
        /// <returns></returns>
        private string GetFareHeader(Airfare fare)
        {
            // The header starts with "FS-" followed by 1-based passenger numbers.
            string fareHeader = "FS-";

            /* 
             * This is a littel more complex because the ADT Logic!
             * But will found rigth way to process this scenario, Adult family fare apply for 
             * all Passengers
             */
            int index = 1;
            foreach (var passenger in fare.Passengers)
            {
                fareHeader += index;

                // A slash follows each number when there are several passengers, and the trailing
                // one is trimmed; e.g. three passengers give "FS-1/2/3", one gives "FS-1", none
                // gives "FS-".
                if (fare.Passengers.Count > 1)
                {
                    fareHeader += "/";
                }

                index++;
            }

            fareHeader = fareHeader.Trim(new char[] { '/' });
            ExtraDataContainer fareExtraHeader = (ExtraDataContainer)fare.ExtraDataContainer;
            string vendorCode = string.Empty;

            if (fareExtraHeader.FareRemarkAry != null && fareExtraHeader.FareRemarkAry.Any()
                && fareExtraHeader.FareRemarkAry.First().TextAry != null)
            {
                // The vendor code is the last space-separated word of the first remark line
                // containing "VENDOR PAX TYPE"; without such a line it stays empty.
                if (fareExtraHeader.FareRemarkAry.First().TextAry.Any(x => x.Contains("VENDOR PAX TYPE")))
                {
                    vendorCode = fareExtraHeader.FareRemarkAry.First().TextAry.First(x => x.Contains("VENDOR PAX TYPE")).Split(' ').LastOrDefault();
                }
            }
            
            string ptcHeader = fare.SpecificPassengerTypeCode == null ?
                fare.PassengerType.ToSimplePassengerTypeFormat() :
                fare.SpecificPassengerTypeCode;

            // Appends the passenger type code (the specific code when set) and the vendor code
            // with "N/A" removed; TrimEnd drops the trailing space when the vendor code is empty.
            ptcHeader = string.Format(" {0} {1}", ptcHeader, vendorCode.Replace("N/A", string.Empty)).TrimEnd();
            fareHeader += ptcHeader;

            return fareHeader;
        }

        /// <summary>
        /// Creates the fare currency, amount and passenger type
        /// </summary>
        /// <param name="fare"></param>
        /// <returns></returns>
        private string GetFareAmounts(Airfare fare)
        {
            // Invariant culture fixes the decimal separator. The arguments are currency,
            // per-passenger amount, currency again, amount times passengers and passenger code;
            // e.g. 120.5 for 2 passengers gives 241 as the second amount.
            return string.Format(
                CultureInfo.InvariantCulture, 
                NonLocalizableResources.FARE_AMOUNT_DETAILS, 
                fare.TotalAmountCurrency,
                fare.TotalAmount,
                fare.TotalAmountCurrency,
                (fare.TotalAmount * fare.NumberOfPassengers),
                fare.PassengerType.ToCode(fare.SpecificPassengerTypeCode));
        }

        /// <summary>
        /// Only Start maps to the start value; every other operation type, Modify included, maps to
        /// the modify value.
        /// </summary>
        private string GetSearchType(OperationType searchType)
        {
            return searchType == OperationType.Start ? NonLocalizableResources.SEARCHTYPE_START : NonLocalizableResources.SEARCHTYPE_MODIFY;
        }

        /// <summary>
        /// Same split as GetSearchType: Start books, any other type modifies.
        /// </summary>
        private string GetServiceType(OperationType searchType)
        {
            return searchType == OperationType.Start ? NonLocalizableResources.SERVICETYPE_BOOK : NonLocalizableResources.SERVICETYPE_MODIFY;
        }

        private List<SegmentAdditionalInfo> GetSegmentAdditionalInfo(IEnumerable<AirSegment> segments)
        {
            List<SegmentAdditionalInfo> lstSegmentsAdditionalInfo = new List<SegmentAdditionalInfo>();
            // Uses supplier codes when a location carries supplier info, otherwise the plain
            // location code.
            foreach (AirSegment segment in segments)
            {
                lstSegmentsAdditionalInfo.Add(new SegmentAdditionalInfo
                {
                    SegmentId = segment.Id,
                    OriginSupplierCode = segment.Origin is IATALocationWithSupplierInfo ? ((IATALocationWithSupplierInfo)segment.Origin).SupplierCode : segment.Origin.Code,
                    DestinationSupplierCode = segment.Destination is IATALocationWithSupplierInfo ? ((IATALocationWithSupplierInfo)segment.Destination).SupplierCode : segment.Destination.Code
                });
            }

            return lstSegmentsAdditionalInfo;
        }

        private Dictionary<string, List<AirfareQuote>> GetFaresFromFaresFamilies(IEnumerable<FaresFamily> faresFamilies, OperationModel searchDetails)
        {
            Dictionary<string, List<AirfareQuote>> result = new Dictionary<string, List<AirfareQuote>>();

            // Only families with quotes are included, keyed by FamilyName; two families with the
            // same name would make Dictionary.Add throw.
            foreach (FaresFamily family in faresFamilies.Where(ff => ff.FareQuotes != null && ff.FareQuotes.Any()))
            {
                List<AirfareQuote> faresInFamily = new List<AirfareQuote>();

                // Outside Modify every quote is sent, cheapest first; in Modify only the family's
                // selected quote is sent.
                if (searchDetails == null || searchDetails.Type != OperationType.Modify)
                {
                    faresInFamily = family.FareQuotes.OrderBy(f => f.TotalFareAmount).ToList();
                }
                else
                {
                    faresInFamily.Add(family.SelectedFareQuote);
                }

                if (faresInFamily.Any())
                {
                    result.Add(family.FamilyName, faresInFamily);
                }
            }

            return result;
        }

        private void UpdateOperationsWithSelectedFareQuote(OperationModel searchDetails, AirfareQuote fareQuote)
        {
            if (fareQuote != null && searchDetails.Type == OperationType.Modify)
            {
                // Cancel and exchange operations, earliest new departure first, are paired by
                // position with the quote's origin-destinations. OrderBy sorts once when
                // enumeration begins, so overwriting NewDepartureDateTime inside the loop does not
                // reorder them.
                IEnumerable<ModifyOperationDetailModel> modifications = ((ModifyOperationModel)searchDetails).OperationDetails
                    .Where(o => o.Action == ModifyAction.Cancel || o.Action == ModifyAction.Exchange)
                    .OrderBy(o => o.NewDepartureDateTime);

                int index = 0;
                foreach (ModifyOperationDetailModel modification in modifications)
                {
                    // Operations beyond the number of origin-destinations find no container and
                    // stay unchanged; e.g. two operations and one origin-destination update only
                    // the earlier one.
                    AirOriginDestination segmentContainer = fareQuote.OriginDestinations.ElementAtOrDefault(index);

                    if (segmentContainer != null)
                    {
                        // The departure comes from the first segment of the first solution; the
                        // origin and destination hub codes come from its first and last segments,
                        // which must carry supplier info.
                        modification.NewDepartureDateTime = segmentContainer.Solutions.First().Segments.First().StartDateTime;
                        modification.NewOrigin = ((IATALocationWithSupplierInfo)segmentContainer.Solutions.First().Segments.First().Origin).HubCode;
                        modification.NewDestination = ((IATALocationWithSupplierInfo)segmentContainer.Solutions.First().Segments.Last().Destination).HubCode;
                    }

                    index++;
                }
            }
        }

        private void ExecuteMenuItem(object parameter)
        {
            // Anything other than a MenuItem is ignored.
            if (parameter is MenuItem)
            {
                (parameter as MenuItem).RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            }
        }

        private string ClearSpecialCharactersFromText(string text)
        {
            string clearString = text;
            // Removes the ‹ and › characters, e.g. "‹Docs›" becomes "Docs".
            foreach (char character in new char[] { '‹', '›' })
            {
                clearString = clearString.Replace(character.ToString(), string.Empty);
            }

            return clearString;
        }

        #region "Store Fare Logic"
        /// <summary>
        /// Default Method to store the fare
        /// </summary>
        /// <param name="soldSegments"></param>
        /// <param name="shopOption"></param>
        /// <returns></returns> 
        private Span StoreFareAndGetSpan(Collection<AirSegment> soldSegments, FlightShopOption shopOption)
        {
            Span filedFareSpan = new Span();
            // The booking file is needed only on Galileo, to map sold segments to their record
            // segment numbers.
            BookingFile bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFile(UIHelper.Instance.CurrentTEControl.Connection);
            Gds currentGdsType = UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds;
            Collection<int> selectedSegments = new Collection<int>();

            if (soldSegments != null)
            {
                foreach (AirSegment segment in soldSegments)
                {
                    if (currentGdsType == Gds.Galileo)
                    {
                        // The booking-file segment with the same ToString text supplies the
                        // number, and First throws if the sold segment is absent from the booking
                        // file. Other GDS use the sold segment's own number.
                        int galileoSegmentNumber = bookingFile.AirSegments.First(s => s.ToString() == segment.ToString()).SegmentNumber;
                        selectedSegments.Add(galileoSegmentNumber);
                    }
                    else
                    {
                        selectedSegments.Add(segment.SegmentNumber);
                    }
                }

            }

            // Separate filing needs a Category 35 fare, the setting enabled, and user
            // confirmation; && short-circuits, so the prompt appears only when both earlier
            // conditions hold.
            bool fileMultipleFares = CheckForSeparateFiledFaresRequirement(shopOption) &&
                        SettingsHelper.ShowPromptForMultiPtcFareFiling &&
                        FareFilingHelper.ConfirmMultipleFareFiling();
            // Cloned, renumbered passengers form the pool that the filing methods consume fare by
            // fare.
            Collection<Person> passengers =
                GetPassengersFromShopOption(shopOption);

            // Filing works on a clone of the original search with its passenger list emptied, to
            // be refilled with the passengers matched to the fares.
            LowCostFareSearch originalSearch = (LowCostFareSearch)shopOption.OriginalSearchParameters.Clone();
            originalSearch.Passengers.Clear();
            if (fileMultipleFares)
            {
                ProcessFileMultipleFares(
                                         shopOption.FareQuote,
                                         originalSearch,
                                         passengers,
                                         selectedSegments,
                                         ref filedFareSpan);
            }
            else
            {
                ProcessFileSingleFares(
                                        shopOption.FareQuote,
                                        originalSearch,
                                        passengers,
                                        selectedSegments,
                                        ref filedFareSpan);

            }

            return filedFareSpan;
        }

        private bool CheckForSeparateFiledFaresRequirement(FlightShopOption shopOption)
        {
            // True when any fare was quoted under Category 35; a missing option, quote or fare
            // list gives false.
            if (shopOption != null && shopOption.FareQuote != null && shopOption.FareQuote.Fares != null)
            {
                return shopOption.FareQuote.Fares.Any(fq => fq.Category35FareQuoted);
            }
            return false;
        }

        /// <summary>
        /// Gets the pssengers from the flight shop option response
        /// </summary>
        /// <param name="shopOption"></param>
        /// <returns></returns>
        private Collection<Person> GetPassengersFromShopOption(FlightShopOption shopOption)
        {
            Collection<Person> passengers = new Collection<Person>();
            // Passengers are numbered 1 to n in the order of the original search.
            int index = 1;
            foreach (var passenger in ((AirfareSearchCriteria)shopOption.OriginalSearchParameters).Passengers)
            {
                passengers.Add(CreateClonedPax(passenger, index));
                index++;
            }

            return passengers;
        }

        private Person CreateClonedPax(Person originalPax, int paxNumber)
        {
            // Null if the clone is not a Person; the last-name and passenger numbers become the
            // given position.
            Person pax = originalPax.Clone() as Person;
            if (pax != null)
            {
                pax.LastNameNumber = paxNumber;
                pax.PassengerNumber = paxNumber;

                //Map PTC Types for infamt and child - CNN can come as PassengerType 2 or 5 SpecificPassengerTypeCode "CNN", So just setting
                //to 2 or 3 as Default
                if (originalPax.PassengerType != PassengerType.Unknown)
                {
                    // A known type is copied; an Unknown one becomes Child for "CNN" and Infant
                    // for "INF", and otherwise stays as cloned.
                    pax.PassengerType = originalPax.PassengerType;
                }
                else
                {
                    if (originalPax.SpecificPassengerTypeCode != null)
                    {
                        if (originalPax.SpecificPassengerTypeCode == "CNN")
                        {
                            pax.PassengerType = PassengerType.Child;
                        }
                        else if (originalPax.SpecificPassengerTypeCode == "INF")
                        {
                            pax.PassengerType = PassengerType.Infant;
                        }
                    }
                }
                // The specific code, age and date of birth are copied explicitly after the type
                // mapping.
                pax.SpecificPassengerTypeCode = originalPax.SpecificPassengerTypeCode;
                pax.Age = originalPax.Age;
                pax.DateOfBirth = originalPax.DateOfBirth;
            }

            return pax;
        }

        /// <summary>
        /// Method to file multiple fare filings
        /// </summary>
        /// <param name="fareQuote"></param>
        /// <param name="originalSearch"></param>
        /// <param name="originalPassengers"></param>
        /// <param name="selectedSegments"></param>
        /// <param name="filedFareSpan"></param>
        private void ProcessFileMultipleFares(
            AirfareQuote fareQuote,
            LowCostFareSearch originalSearch,
            Collection<Person> originalPassengers,
            Collection<int> selectedSegments,
            ref Span filedFareSpan)
        {
            // Walks the fares in order; each fare takes its matching passengers out of the shared
            // pool, so a passenger is filed under the first fare that matches.
            if (fareQuote.Fares != null && fareQuote.Fares.Any())
            {
                foreach (Airfare quotedFare in fareQuote.Fares)
                {
                    Collection<Person> paxToFile = GetCorrespondingPassengers(quotedFare, ref originalPassengers);
                    if (paxToFile.Any())
                    {
                        // The search object is reused across fares, so once a non-private fare
                        // clears the private-fare flags they stay cleared for later fares; a
                        // private fare sets the private-fare PCC from host settings.
                        if (!quotedFare.PrivateFareQuoted)
                        {
                            originalSearch.IncludeAgencyPrivateFares = false;
                            originalSearch.IncludeAirlinePrivateFares = false;
                        }
                        else
                        {
                            originalSearch.PrivateFarePcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.PrivateFaresPcc;
                        }

                        // Cleared per fare so each request carries only that fare's passengers.
                        originalSearch.Passengers.Clear();
                        foreach (Person paxItem in paxToFile)
                        {
                            // Child and infant passengers are flagged to add an accompanying
                            // adult. Passengers without a specific code get one derived from their
                            // type, while on private fares an existing code restricts pricing to
                            // that code.
                            if (FareFilingHelper.IsChildOrInfantPassengerType(paxItem))
                            {
                                paxItem.AddAccompanyingAdult = true;
                            }
                            if (paxItem.SpecificPassengerTypeCode == null)
                            {
                                paxItem.SpecificPassengerTypeCode = paxItem.PassengerType.ToSimplePassengerTypeFormat();
                            }
                            else if (quotedFare.PrivateFareQuoted)
                            {
                                // This is to specify that we need to do Fare Filing only with the specific pax type ignoring the legacy PTC logic 
                                paxItem.OnlyPriceThisPassengerTypeCode = true;
                            }
                            originalSearch.Passengers.Add(paxItem);
                        }

                        // One filing request is sent per quoted fare, carrying only that fare's
                        // passengers.
                        BookingFileResponse bookingFileResponse = GetBookingFileResponseFromFactory(selectedSegments, originalSearch);
                        // Every response is appended to the same span, one block per filed fare.
                        ProcessFiledFareResponse(bookingFileResponse, ref filedFareSpan);
                    }
                    else
                    {
                        // A fare with no matching passenger sends no request and adds the
                        // multi-PTC error text instead.
                        AddMultiPtcFilingError(ref filedFareSpan);
                    }
                }
            }
        }

        /// <summary>
        /// File Fare Single
        /// </summary>
        /// <param name="fareQuote"></param>
        /// <param name="originalSearch"></param>
        /// <param name="originalPassengers"></param>
        /// <param name="selectedSegments"></param>
        /// <param name="filedFareSpan"></param>
        private void ProcessFileSingleFares(AirfareQuote fareQuote, LowCostFareSearch originalSearch, Collection<Person> originalPassengers, Collection<int> selectedSegments, ref Span filedFareSpan)
        {
            // Matched passengers of all fares go into one search without clearing between fares,
            // so the single request below files them together. Any non-private fare clears the
            // private-fare flags, and passengers matched by no fare are left out.
            if (fareQuote.Fares != null && fareQuote.Fares.Any())
            {
                foreach (Airfare quotedFare in fareQuote.Fares)
                {
                    Collection<Person> paxToFile = GetCorrespondingPassengers(quotedFare, ref originalPassengers);
                    if (!quotedFare.PrivateFareQuoted)
                    {
                        originalSearch.IncludeAgencyPrivateFares = false;
                        originalSearch.IncludeAirlinePrivateFares = false;
                    }
                    else
                    {
                        originalSearch.PrivateFarePcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.PrivateFaresPcc;
                    }
                    foreach (Person paxItem in paxToFile)
                    {
                        if (FareFilingHelper.IsChildOrInfantPassengerType(paxItem))
                        {
                            paxItem.AddAccompanyingAdult = true;
                        }
                        if (paxItem.SpecificPassengerTypeCode == null)
                        {
                            paxItem.SpecificPassengerTypeCode = paxItem.PassengerType.ToSimplePassengerTypeFormat();
                        }
                        originalSearch.Passengers.Add(paxItem);
                    }
                }
            }

            // The private-fare PCC is set whatever the fares are, and the request is sent even
            // when the quote has no fares, then with no passengers.
            originalSearch.PrivateFarePcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.PrivateFaresPcc;
            BookingFileResponse bookingFileResponse = GetBookingFileResponseFromFactory(selectedSegments, originalSearch);
            ProcessFiledFareResponse(bookingFileResponse, ref filedFareSpan);
        }

        private Collection<Person> GetCorrespondingPassengers(Airfare quotedFare, ref Collection<Person> paxFromOriginalRequest)
        {
            Collection<Person> paxList = new Collection<Person>();
            foreach (Person paxItem in paxFromOriginalRequest)
            {
                // Adult or Unknown passengers get their type resolved from the specific code; the
                // quoted fare's type is resolved the same way below.
                PassengerType passengerType = paxItem.PassengerType;
                if (passengerType == PassengerType.Unknown || passengerType == PassengerType.Adult)
                {
                    passengerType = FareFilingHelper.GetPassengerType(paxItem.SpecificPassengerTypeCode);
                }
                PassengerType quotedPassengerType = quotedFare.PassengerType;
                if (quotedFare.PassengerType == PassengerType.Unknown || quotedFare.PassengerType == PassengerType.Adult)
                {
                    quotedPassengerType = FareFilingHelper.GetPassengerType(quotedFare.SpecificPassengerTypeCode);
                }

                // A passenger matches when the resolved fare type equals the passenger's
                // unresolved type, or when the fare's requested type equals the passenger's
                // resolved type.
                if (quotedPassengerType == paxItem.PassengerType || quotedFare.RequestedPassengerType == passengerType)
                {
                    // A non-ADT specific code on the fare is copied onto the passenger and its
                    // type reset to Unknown, so filing uses the fare's code.
                    if (quotedFare.SpecificPassengerTypeCode != null && !quotedFare.SpecificPassengerTypeCode.Equals("ADT", StringComparison.OrdinalIgnoreCase))
                    {
                        paxItem.SpecificPassengerTypeCode = quotedFare.SpecificPassengerTypeCode;
                        paxItem.PassengerType = PassengerType.Unknown;
                    }
                    paxList.Add(paxItem);
                }
            }

            // We want this paxItems to be removed only once in order to be fair with pax filters
            foreach (Person paxItem in paxList)
            {
                // Removal happens after the loop because the collection cannot change while it is
                // enumerated; matched passengers leave the pool and cannot match a later fare.
                paxFromOriginalRequest.Remove(paxItem);
            }

            return paxList;
        }

        /// <summary>
        /// Method to add Multi Ptc Filing Error
        /// </summary>
        /// <param name="filedFareSpan"></param>
        private void AddMultiPtcFilingError(ref Span filedFareSpan)
        {
            // Adds the unable-to-file PTC-mismatch line, the quote-separately advice line and an
            // empty line as a separator.
            filedFareSpan.Inlines.Add(NonLocalizableResources.UNABLE_TO_FILE + NonLocalizableResources.CANNOT_MATCH_PTC.ToUpper());
            filedFareSpan.Inlines.Add(new LineBreak());
            filedFareSpan.Inlines.Add(NonLocalizableResources.QUOTE_PTC_SEPARATELY.ToUpper());
            filedFareSpan.Inlines.Add(new LineBreak());
            filedFareSpan.Inlines.Add(new LineBreak());
        }

        /// <summary>
        /// Get the response from the factory according to the parameters
        /// </summary>
        /// <param name="selectedSegments"></param>
        /// <param name="originalSearch"></param>
        /// <returns></returns>
        private BookingFileResponse GetBookingFileResponseFromFactory(Collection<int> selectedSegments, LowCostFareSearch originalSearch)
        {
            SessionedCommunicationFactory factory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            // The first attempt files for the selected segments only.
            BookingFileResponse bookingFileResponse = factory.FileFare(selectedSegments, originalSearch);

            if (!bookingFileResponse.Successful || !bookingFileResponse.FareFilingSucceeded)
            {
                // On a failure whose error list holds exactly the "ALL SEGMENTS MUST BE TICKETED
                // TOGETHER" message, filing is retried once without a segment selection, and that
                // second response is returned as is.
                if (bookingFileResponse.ErrorMessages != null && bookingFileResponse.ErrorMessages.Any() && bookingFileResponse.ErrorMessages.Contains("ALL SEGMENTS MUST BE TICKETED TOGETHER"))
                {
                    bookingFileResponse = factory.FileFare(originalSearch);
                }
            }
            
            return bookingFileResponse;
        }

        /// <summary>
        /// Method to add a filed fare response
        /// </summary>
        /// <param name="bookingFileResponse"></param>
        /// <param name="filedFareSpan"></param>
        /// <param name="fileMultipleFares"></param>
        private void ProcessFiledFareResponse(BookingFileResponse bookingFileResponse, ref Span filedFareSpan, bool fileMultipleFares = false)
        {
            // Information messages come first, upper-cased with invariant culture, one per line,
            // whether or not filing succeeded.
            foreach (string message in bookingFileResponse.InformationMessages)
            {
                filedFareSpan.Inlines.Add(message.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                filedFareSpan.Inlines.Add(new LineBreak());
            }

            if (bookingFileResponse.FareFilingSucceeded)
            {
                // Only the last filed fare in the returned booking file is rendered, through the
                // GetFiledFareDisplay plugin; nothing is added if the plugin returns no "Span"
                // entry.
                if(bookingFileResponse.BookingFile.FiledFares.Any())
                {
                    AirFiledFareQuote fareFiled = bookingFileResponse.BookingFile.FiledFares.Last();
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("FiledFares", new Collection<AirFiledFareQuote>() { fareFiled }.ToList().AsReadOnly());

                    Dictionary<string, object> spanFareFiled = CoreHelper.Instance.InvokePluginCommand("GetFiledFareDisplay", parameters);

                    if (spanFareFiled != null && spanFareFiled.ContainsKey("Span"))
                    {
                        filedFareSpan.Inlines.Add((Span)spanFareFiled["Span"]);
                    }
                }
            }
            else
            {
                // On failure, each filing cause is described after the unable-to-file prefix, then
                // the raw error messages follow; a duplicate name/segment error is followed by the
                // cancel-existing-fare hint.
                if (bookingFileResponse.FareFilingErrors != null)
                {
                    foreach (FareFilingCauseOfError incompleteFareReason in bookingFileResponse.FareFilingErrors)
                    {
                        filedFareSpan.Inlines.Add(NonLocalizableResources.UNABLE_TO_FILE + incompleteFareReason.ToDescription());
                        filedFareSpan.Inlines.Add(new LineBreak());
                    }
                }

                if (bookingFileResponse.ErrorMessages != null)
                {
                    foreach (string error in bookingFileResponse.ErrorMessages)
                    {
                        filedFareSpan.Inlines.Add(error);
                        filedFareSpan.Inlines.Add(new LineBreak());
                        if (error.Equals("DUPLICATE NAME/SEGMENT COMBINATION", StringComparison.OrdinalIgnoreCase))
                        {
                            filedFareSpan.Inlines.Add(NonLocalizableResources.CANCEL_EXISTING_FARE);
                            filedFareSpan.Inlines.Add(new LineBreak());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check for same Fare Quote verifiing amount and origin destinations
        /// </summary>
        /// <param name="airFiledFareQuote"></param>
        /// <param name="airfareQuote"></param>
        /// <returns></returns>
        private bool AreTheSameFareQuote(AirFiledFareQuote airFiledFareQuote, AirfareQuote airfareQuote)
        {
            // Matches when any filed fare's total equals the quote's TotalFareAmount exactly and
            // the segments agree.
            return airFiledFareQuote.Fares.Any(f =>
                        f.TotalAmount == airfareQuote.TotalFareAmount
                        && AreTheSameOriginDestinations(airFiledFareQuote.Segments, airfareQuote.OriginDestinations));
        }

        /// <summary>
        /// Verifies all segments in order to ensure there aren't changes
        /// </summary>
        /// <param name="segmentsAifFilleFareQuote"></param>
        /// <param name="originDestinationAirFareQuote"></param>
        /// <returns></returns>
        private bool AreTheSameOriginDestinations(ReadOnlyCollection<Segment> segmentsAifFilleFareQuote, ReadOnlyCollection<AirOriginDestination> originDestinationAirFareQuote)
        {
            bool result = false;
            if (segmentsAifFilleFareQuote != null && originDestinationAirFareQuote != null 
                && originDestinationAirFareQuote.Any() && originDestinationAirFareQuote.First().Solutions != null
                && originDestinationAirFareQuote.First().Solutions.Any())
            {
                // Only the first origin-destination's first solution is compared; its segment
                // count must equal the filed fare's, and then segments are compared pairwise by
                // position.
                if (segmentsAifFilleFareQuote.Count == originDestinationAirFareQuote.First().Solutions.First().Segments.Count)
                {
                    ReadOnlyCollection<AirSegment> fareQuoteSegments = originDestinationAirFareQuote.First().Solutions.First().Segments;
                    result = segmentsAifFilleFareQuote.All(s => AreSegmentsEquals(s, fareQuoteSegments[segmentsAifFilleFareQuote.IndexOf(s)]));
                }
            }

            return result;
        }

        /// <summary>
        /// Verifies that an Air Segment is the same even when the Object was not initalized with the same collection
        /// </summary>
        /// <param name="segment"></param>
        /// <param name="airSegment"></param>
        /// <returns></returns>
        private bool AreSegmentsEquals(Segment segment, AirSegment airSegment)
        {
            bool result = false;
            // Non-air segments never match; air segments match when their ToString text and
            // booking class agree, ignoring case.
            if (segment is AirSegment)
            {
                result = ((AirSegment)segment).ToString().Equals(airSegment.ToString(), StringComparison.InvariantCultureIgnoreCase) &&
                           ((AirSegment)segment).BookingClass.Equals(airSegment.BookingClass, StringComparison.InvariantCultureIgnoreCase);
            }
            return result;
        }
        #endregion
    }
}
