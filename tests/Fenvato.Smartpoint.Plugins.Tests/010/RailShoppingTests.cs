/*
 * Tests the content broker module's rail shopping: when a search runs, what it sends to
 * ContentBrokerFactory and caches, how an option line groups fare families and follows the agent's
 * fare choice, how options are sorted, the two-step return search, failure notices and trip
 * quotes. Each test resets the host, adds a RailSearchPanel as a plug-in, sets PCC 7A and stores
 * an activation token. The panel's Search with the cryptic RAIL entry always comes before the
 * module's Search, and the factory request then carries that entry. SearchedModule runs
 * authorization, response setup, panel search and module search in that order for the later tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Extensions;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.SmartPanelPlus;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Search;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part010
{
    public class RailShoppingTests
    {
        /// <summary>
        /// The agent's cryptic entry; the factory requests and the OriginalCrypticCommand token are
        /// checked against this text.
        /// </summary>
        private const string RailEntry = "RAIL/LONPAR/12JAN";

        /// <summary>
        /// One panel per test, registered as a plug-in in the constructor, which receives the RAIL
        /// entry before each module search.
        /// </summary>
        private readonly RailSearchPanel panel = new RailSearchPanel();

        public RailShoppingTests()
        {
            StandInHost.Reset();
            CoreHelper.Instance.Plugins.Add(panel);
            UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc = "7A";
            // The activation token is stored under the key the module's search reads; the failure
            // test removes it to get the "No activation token found for Rail" notice.
            CoreHelper.Instance.StoreValueInGeneralStorage("007ANONHOSTCONTENTRAIL_TOKEN", "ACTIVATION");
        }

        /// <summary>
        /// A one-leg economy request for one adult with carrier 2C; the two-step test compares its
        /// origin with the return leg's request.
        /// </summary>
        private static LowCostFareSearch Request() => new LowCostFareSearch
        {
            Routing = new Collection<AirAvailabilitySearch>
            {
                new AirAvailabilitySearch
                {
                    Origin = new IataLocation { Code = "QQS" },
                    Destination = new IataLocation { Code = "XPG" },
                    DepartureDate = new DateTime(2027, 1, 12),
                    CarrierSearchItems = { new CarrierSearchItem { Carriers = { new AirVendor { Code = "2C", Name = "EUROSTAR", ShortName = "ES" } } } }
                }
            },
            PreferredClassOfService = ClassOfService.Economy,
            Passengers = { new Person { PassengerType = PassengerType.Adult } }
        };

        [Fact]
        public void AuthorizedRailSearchAnswersWithTheServicesFaresAndCachesTheRequest()
        {
            // Authorizing NONHOSTCONTENTRAIL is what lets the module search; the next test leaves
            // it out and gets no response and no factory request.
            TenantHelper.Instance.AuthorizedProducts.Add("NONHOSTCONTENTRAIL");
            ContentBrokerFactory.ShopResponse = new LowCostFareResponse { FactoryName = "ContentBroker", FareQuotes = { new AirfareQuote { TotalFareAmount = 80 } } };
            panel.Search(RailEntry, new OperationModel { Type = OperationType.SHOP });
            LowCostFareSearch request = Request();
            var module = new ContentRetrieve { Request = request };

            module.Search();

            Assert.Same(ContentBrokerFactory.ShopResponse, module.Response);
            Assert.Equal("ContentBroker", module.Factory);
            Assert.Equal(new[] { "SHOP " + RailEntry }, ContentBrokerFactory.Requests);
            // The response carries a cache key in its host tokens; ShopCacheService returns the
            // very request object searched with for that key, so the in-memory cache keeps the
            // reference.
            string cacheKey = module.Response.HostTokens.Single(t => t.Key == "LocalShopRequestCacheKey").Value;
            Assert.Equal(RailEntry, module.Response.HostTokens.Single(t => t.Key == "OriginalCrypticCommand").Value);
            Assert.Same(request, ShopCacheService.Instance.GetCachedData(cacheKey));
        }

        [Fact]
        public void WithoutTheProductTheModuleDoesNotSearch()
        {
            ContentBrokerFactory.ShopResponse = new LowCostFareResponse();
            panel.Search(RailEntry, new OperationModel { Type = OperationType.SHOP });
            var module = new ContentRetrieve { Request = Request() };

            module.Search();

            Assert.Null(module.Response);
            Assert.Empty(ContentBrokerFactory.Requests);
        }
    
        /// <summary>
        /// Builds a 2C segment whose flight number is 9000 plus the hour, so segments at different
        /// hours differ; the minutes give the journey time and the Fly Time shown.
        /// </summary>
        private static AirSegment Segment(ClassOfService cabin, int hour, int minutes) => new AirSegment
        {
            Carrier = new Carrier { Code = "2C" },
            FlightNumber = 9000 + hour,
            Origin = new IataLocation { Code = "QQS", Name = "St Pancras", CityName = "London" },
            Destination = new IataLocation { Code = "XPG", Name = "Gare du Nord", CityName = "Paris" },
            StartDateTime = new DateTime(2027, 1, 12, hour, 0, 0),
            Duration = TimeSpan.FromMinutes(minutes),
            ClassOfService = cabin
        };

        /// <summary>
        /// A one-segment quote flagged as rail, with one fare of the same amount for one passenger;
        /// the flexibility string decides the fare family the quote lands in.
        /// </summary>
        private static AirfareQuote Quote(double amount, string flexibility, ClassOfService cabin) => new AirfareQuote
        {
            TotalFareAmount = amount,
            TotalFareCurrency = "EUR",
            OriginDestinations = Array.AsReadOnly(new[] { new AirOriginDestination { Solutions = Array.AsReadOnly(new[] { new AirSolution { Segments = Array.AsReadOnly(new[] { Segment(cabin, 9, 140) }) } }) } }),
            Fares = { new Airfare { TotalAmount = amount, NumberOfPassengers = 1, ExtraDataContainer = new ExtraDataContainer { Flexibility = flexibility, IsRail = true } } }
        };

        private static FlightShopOption Option(AirfareQuote quote, params AirSegment[] segments)
        {
            // The option keeps its own segment list apart from the segments inside the quote, and
            // its id OPT1 appears in the two-step price request.
            var option = new FlightShopOption(Request(), quote, null, new Collection<AirSegment>(segments), "OPT1", true);
            return option;
        }

        private ContentRetrieve SearchedModule(LowCostFareResponse response)
        {
            TenantHelper.Instance.AuthorizedProducts.Add("NONHOSTCONTENTRAIL");
            ContentBrokerFactory.ShopResponse = response;
            panel.Search(RailEntry, new OperationModel { Type = OperationType.SHOP });
            var module = new ContentRetrieve { Request = Request() };
            module.Search();
            return module;
        }

        [Fact]
        public void OptionLineGroupsTheFaresByFlexibilityKeepingTheCheapestBusinessFare()
        {
            AirfareQuote economy = Quote(100, "1", ClassOfService.Economy);
            AirfareQuote business = Quote(300, "3", ClassOfService.Business);
            AirfareQuote cheaperBusiness = Quote(250, "3", ClassOfService.Business);
            ((ExtraDataContainer)economy.Fares[0].ExtraDataContainer).AirFareQuotes = new List<AirfareQuote> { business, cheaperBusiness };
            // The alternative fares are kept in the economy fare's ExtraDataContainer, which is
            // where the line reads them from when it builds its families.
            ContentRetrieve module = SearchedModule(new LowCostFareResponse { FareQuotes = { economy } });

            // Flexibility does not map straight to a family: economy with flexibility 1 stays in
            // family 1, while the two business quotes with flexibility 3 are split, the cheaper
            // one at 250 into family 4 and the one at 300 into family 6; economy stays selected.
            var line = (APIRailShoppingOptionViewModel)module.GetSpanLine(Option(economy, Segment(ClassOfService.Economy, 9, 140)), false, false, false, 0, 1, false, true);

            // Families without quotes are dropped first, so only keys 1, 4 and 6 remain to
            // compare.
            var families = line.ShoppingOption.FaresFamilies.Where(f => f.FareQuotes != null).ToDictionary(f => f.Flexibility, f => f.FareQuotes);
            Assert.Equal(new[] { "1", "4", "6" }, families.Keys.OrderBy(k => k));
            Assert.Same(economy, families["1"].Single());
            Assert.Same(cheaperBusiness, families["4"].Single());
            Assert.Same(business, families["6"].Single());
            Assert.Same(economy, line.ShoppingOption.SelectedFareQuote);
        }

        [Theory]
        [InlineData("PRICE", new[] { "B", "A", "C" })]
        [InlineData("journey time", new[] { "C", "A", "B" })]
        public void OptionsAreOrderedByTotalPriceWithMarkupOrByJourneyTime(string criterion, string[] expected)
        {
            // By price: B 90, A 100, C 95 plus a markup of 6 = 101, giving B, A, C. By journey
            // time: C 90 minutes, A 120, B with two segments of 100 and 60 minutes, giving C, A,
            // B.
            FlightShopOption A = Option(Quote(100, "1", ClassOfService.Economy), Segment(ClassOfService.Economy, 8, 120));
            FlightShopOption B = Option(Quote(90, "1", ClassOfService.Economy), Segment(ClassOfService.Economy, 9, 100), Segment(ClassOfService.Economy, 12, 60));
            FlightShopOption C = Option(Quote(95, "1", ClassOfService.Economy), Segment(ClassOfService.Economy, 7, 90));
            ((ExtraDataContainer)C.FareQuote.Fares[0].ExtraDataContainer).Markup = new Markup { TotalMarkup = 6 };
            C.FareQuote.Fares[0].NumberOfPassengers = 1;
            var names = new Dictionary<FlightShopOption, string> { { A, "A" }, { B, "B" }, { C, "C" } };

            // SortingFunction needs neither a request nor a search; a bare module sorts the
            // options it is given.
            var sorted = new ContentRetrieve().SortingFunction(new Collection<FlightShopOption> { A, B, C }, criterion);

            Assert.Equal(expected, sorted.Select(o => names[o]));
        }

        [Fact]
        public void BestBuyOptionsComeFirstThenTheOthersByPrice()
        {
            FlightShopOption A = Option(Quote(100, "1", ClassOfService.Economy), Segment(ClassOfService.Economy, 8, 120));
            FlightShopOption B = Option(Quote(90, "1", ClassOfService.Economy), Segment(ClassOfService.Economy, 9, 100));
            FlightShopOption C = Option(Quote(95, "1", ClassOfService.Economy), Segment(ClassOfService.Economy, 7, 90));
            // C at 95 is a best buy, so it comes before B even though B is cheaper at 90; B and A
            // then follow by price.
            C.IsBestBuyOption = true;

            var sorted = new ContentRetrieve().SortingFunction(new Collection<FlightShopOption> { A, B, C }, "PRICE");

            Assert.Equal(new[] { C, B, A }, sorted);
        }
    
        [Fact]
        public void OutboundOptionOfATwoStepSearchIsPricedByTheNextRailSearch()
        {
            AirfareQuote outbound = Quote(100, "1", ClassOfService.Economy);
            var shop = new LowCostFareResponse { FareQuotes = { outbound } };
            // A response holding the CachedResponseKey token SERVICE-KEY is the first step of a
            // two-step search, so the option's book link reads Return.
            shop.AddHostToken(new Fenvato.TravelData.Domain.Common.HostToken("SmartpointApiRail", "CachedResponseKey", "SERVICE-KEY"));
            ContentRetrieve module = SearchedModule(shop);
            var line = (APIRailShoppingOptionViewModel)module.GetSpanLine(Option(outbound, Segment(ClassOfService.Economy, 9, 140)), false, false, false, 0, 1, false, true);
            Assert.Equal("Return", line.ShoppingOption.BookSelectHyperlinkCaption);

            // What the option's Return link stores (its book command also shows WPF screens, which do not run here).
            line.ShoppingOption.StoreForReturnSearch(module.Request.Routing[0].CarrierSearchItems[0].Carriers[0]);
            // The return leg's search ignores its own empty request and uses what
            // StoreForReturnSearch kept: it sends PRICE with the service key, option id OPT1,
            // carrier 2C and the original RAIL entry, its request ends up with the outbound
            // request's origin, and the price response comes back tagged
            // ShopSecondStepResponse=true.
            ContentBrokerFactory.PriceResponse = new LowCostFareResponse { FareQuotes = { Quote(180, "1", ClassOfService.Economy) } };
            var returnLeg = new ContentRetrieve { Request = new LowCostFareSearch() };
            returnLeg.Search();

            Assert.Equal("PRICE SERVICE-KEY OPT1 2C " + RailEntry, ContentBrokerFactory.Requests.Last());
            Assert.Same(ContentBrokerFactory.PriceResponse, returnLeg.Response);
            Assert.Contains(returnLeg.Response.HostTokens, t => t.Key == "ShopSecondStepResponse" && t.Value == "true");
            Assert.Equal(Request().Routing[0].Origin.Code, returnLeg.Request.Routing[0].Origin.Code);
        }

        [Fact]
        public void FailedRailSearchIsReportedToTheNotifier()
        {
            // The notifier is reached as a plug-in through its NOTIFYEVENT command; without the
            // activation token the search fails and leaves no response.
            var notifier = new NotifierPlugin();
            CoreHelper.Instance.Plugins.Add(notifier);
            CoreHelper.Instance.RemoveGeneralStorageFor("007ANONHOSTCONTENTRAIL_TOKEN");

            ContentRetrieve module = SearchedModule(new LowCostFareResponse());

            Assert.Null(module.Response);
            var notice = Assert.Single(notifier.Notices);
            Assert.Equal("SHOP", notice["Source"]);
            Assert.Equal("ERROR", notice["Type"]);
            // The reason is checked only as the message's last line, after a newline and an
            // indented dash.
            Assert.EndsWith("\n  - No activation token found for Rail", (string)notice["Message"]);
        }

        [Fact]
        public void SegmentInformationShowsWhatTheAgentToggledOn()
        {
            AirfareQuote quote = Quote(100, "1", ClassOfService.Economy);
            ContentRetrieve module = SearchedModule(new LowCostFareResponse { FareQuotes = { quote } });
            var line = (APIRailShoppingOptionViewModel)module.GetSpanLine(Option(quote, Segment(ClassOfService.Economy, 9, 140)), false, false, false, 0, 1, false, true);
            var segment = line.ShoppingOption.SegmentViewModels.Single();

            // Each command toggles its part: origin on, flight on, origin off again, so only the
            // flight part stays; 140 minutes prints as 02:20 followed by a newline.
            segment.ShowOriginCommand.Execute(null);
            segment.ShowFlightCommand.Execute(null);
            segment.ShowOriginCommand.Execute(null);

            Assert.Equal("Fly Time: 02:20" + Environment.NewLine, segment.PropertiesInformation);
        }

        [Fact]
        public void TripQuoteSendsTheSelectedFareOfTheRailOption()
        {
            AirfareQuote economy = Quote(100, "1", ClassOfService.Economy);
            AirfareQuote flexible = Quote(140, "3", ClassOfService.Economy);
            ((ExtraDataContainer)economy.Fares[0].ExtraDataContainer).AirFareQuotes = new List<AirfareQuote> { flexible };
            ContentRetrieve module = SearchedModule(new LowCostFareResponse { FareQuotes = { economy } });
            FlightShopOption option = Option(economy, Segment(ClassOfService.Economy, 9, 140));
            var line = (APIRailShoppingOptionViewModel)module.GetSpanLine(option, false, false, false, 0, 1, false, true);
            // Choosing the flexible fare changes what the line passes on but not the option: the
            // trip quote gets the 140 quote with IsRail true, while option.FareQuote is still the
            // economy quote.
            line.ShoppingOption.MenuSelectFareCommand.Execute(flexible);

            line.AddToWishlistCommand.Execute(null);

            var added = Assert.Single(CoreHelper.Instance.Plugins.OfType<TripQuotesPlugin>().Single().Added);
            Assert.Same(flexible, added.FareQuote);
            Assert.Equal(true, added.Parameters["IsRail"]);
            Assert.Same(economy, option.FareQuote);
        }

        [Fact]
        public void ChoosingAnotherFareFamilyGivesTheSegmentsItsClass()
        {
            AirfareQuote economy = Quote(100, "1", ClassOfService.Economy);
            AirfareQuote business = Quote(300, "3", ClassOfService.Business);
            // Booking classes Y and C tell which quote a segment comes from; after choosing
            // business the segment view shows " C" with a leading space and holds the business
            // quote's own segment object.
            economy.OriginDestinations[0].Solutions[0].Segments[0].BookingClass = "Y";
            business.OriginDestinations[0].Solutions[0].Segments[0].BookingClass = "C";
            ((ExtraDataContainer)economy.Fares[0].ExtraDataContainer).AirFareQuotes = new List<AirfareQuote> { business };
            ContentRetrieve module = SearchedModule(new LowCostFareResponse { FareQuotes = { economy } });
            var line = (APIRailShoppingOptionViewModel)module.GetSpanLine(Option(economy, Segment(ClassOfService.Economy, 9, 140)), false, false, false, 0, 1, false, true);

            line.ShoppingOption.MenuSelectFareCommand.Execute(business);

            var segment = line.ShoppingOption.SegmentViewModels.Single();
            Assert.Equal(" C", segment.BookingClass);
            Assert.Same(business.OriginDestinations[0].Solutions[0].Segments[0], segment.Segment);
        }

        /// <summary>Records the notices sent to the notifier plug-in's NOTIFYEVENT command.</summary>
        private class NotifierPlugin : Fenvato.Smartpoint.Common.HostPlugin
        {
            /// <summary>
            /// Keeps each parameter dictionary as received, in call order.
            /// </summary>
            public List<Dictionary<string, object>> Notices { get; } = new List<Dictionary<string, object>>();

            [Fenvato.Smartpoint.Common.PluginInvokedMethod(Command = "NOTIFYEVENT")]
            public Dictionary<string, object> NotifyEvent(Fenvato.Smartpoint.Common.IPlugin sender, Dictionary<string, object> parameters)
            {
                Notices.Add(parameters);
                return null;
            }
        }
    }
}
