using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fenvato.Smartpoint.Advertisement;
using Fenvato.Smartpoint.Advertisement.Helper;
using Fenvato.Smartpoint.Advertisement.ViewModels;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Service.Data.WCF.Translators;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.TravelData.Advertisement;
using Fenvato.TravelData.Search;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part018
{
    public class AdvertisementTests
    {
        /// <summary>
        /// Both dates are computed once, when the type loads, so they stay the same for the whole
        /// run; Start also feeds the search parameters built by the holder class at the end.
        /// </summary>
        private static readonly DateTime Start = DateTime.Today.AddDays(1);
        private static readonly DateTime End = DateTime.Today.AddDays(3);

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. The host, the
        /// translator's lists and the sign-on state are static, so they are cleared and rebuilt
        /// here to stop one test's entries showing up in the next.
        /// </summary>
        public AdvertisementTests()
        {
            StandInHost.Reset();
            AdvertisingServiceTranslator.Ads.Clear();
            AdvertisingServiceTranslator.Requests.Clear();
            StandInHost.LoadPlugins(new[] { typeof(Advertisement.Advertisement).Assembly });
            StandInHost.Start();
            // AB12 is the PCC that the sign-on and search requests later report as PosPCC.
            StandInHost.SignOn("ZZ1", "AB12");
            // The host's sign-off: clears what an earlier session cached for this host.
            CoreHelper.Instance.InvokePluginCommand("REFERSHADVERTISEMENTSIGNOFF", new Dictionary<string, object>());
            // The ad controller lives for the process: no landing-page booking is pending in a new session.
            AdControllerFactory.GetController().IsLandingPageAvailability = false;
        }

        /// <summary>
        /// Formats a date the way the expected entries write it: 5 March gives "05Mar", which is
        /// upper-cased to "05MAR". The invariant culture keeps month names in English.
        /// </summary>
        private static string Day(DateTime date) => date.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper();

        /// <summary>
        /// In each row, {0} and {1} in the expected text become Day(Start) and Day(End). A '|'
        /// splits the text into several entries, so the flight-number row expects one entry per
        /// leg.
        /// </summary>
        [Theory]
        [InlineData("Air", "A", "", "", "", "A{0}ATLLON/BA++{1}LONATL/BA")]
        [InlineData("Air", "A", "117", "Y", "", "0BA117Y{0}ATLLONNN2|0BA117Y{1}LONATLNN2")]
        [InlineData("Hotel", "H", "", "", "", "HOA{0}-{1}LON/HI")]
        [InlineData("Hotel", "H", "", "", "12345", "HOC{0}-2NT12345/2")]
        [InlineData("Car", "C", "", "", "", "CAL{0}-{1}LON/ARR-1200/DT-1200/ECAR@GOV")]
        public void ClickedAdBooksTheEntriesBuiltFromItsData(string activity, string flag, string flight, string bookingClass, string property, string expected)
        {
            var ad = new AdInfo
            {
                BookVendorTypeFlag = flag, OrgCity = "ATL", DesCity = "LON", StartDate = Start, EndDate = End, Airline = "BA",
                FlightNumber = flight, ClassOfService = bookingClass, PropertyCode = property, ChainCode = "HI",
                VehicleCode = "ECAR", RateCode = "GOV", NoInParty = "2"
            };

            // The agent's locale: the ad's "ddMMM" dates are read back with it.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The culture is restored in finally, so a throwing call cannot leave en-US in place
            // for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                AdHelper.ProccessAdBookingData(new AdditionalFieldsViewModel(ad), activity);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // With Start on 05MAR and End on 07MAR, the first row expects the single entry
            // "A05MARATLLON/BA++07MARLONATL/BA".
            Assert.Equal(string.Format(expected, Day(Start), Day(End)).Split('|'), HostTerminal.SentEntries);
        }

        [Fact]
        public void ClickedRoundTripReturningNextYearSearchesItsInboundLeg()
        {
            // The return's day and month come before today's (as a January return after a December departure).
            DateTime end = DateTime.Today.AddMonths(11);
            var ad = new AdInfo { BookVendorTypeFlag = "A", OrgCity = "ATL", DesCity = "LON", StartDate = Start, EndDate = end, Airline = "BA" };
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try { AdHelper.ProccessAdBookingData(new AdditionalFieldsViewModel(ad), "Air"); }
            finally { CultureInfo.CurrentCulture = culture; }

            // The inbound leg still carries only day and month, without a year.
            Assert.Equal(new[] { $"A{Day(Start)}ATLLON/BA++{Day(end)}LONATL/BA" }, HostTerminal.SentEntries);
        }

        /// <summary>
        /// A click hands back the ad the service returned ("returned", queued in Ads). An
        /// impression hands back the clicked ad itself. A booking hands back null. In every case
        /// exactly one callback is made.
        /// </summary>
        [Theory]
        [InlineData(RequestTypeValue.Click, "returned")]
        [InlineData(RequestTypeValue.Impression, "clicked")]
        [InlineData(RequestTypeValue.Booking, null)]
        public void TrackingCallbackSendsTheAdsUrlsAndHandsBackTheAd(RequestTypeValue requestType, string handedBack)
        {
            AdvertisingServiceTranslator.Ads.Add(new AdInfo { Name = "returned" });
            // The blank CancelUrl is checked below to go out as an empty string.
            var clicked = new AdInfo { Name = "clicked", VendorType = "H", ClickUrl = "http://127.0.0.1/click", BookUrl = "http://127.0.0.1/book", CancelUrl = " " };
            IAdProvider provider = AdControllerFactory.GetController().GetAdLoader("Global").GetAdProvider();
            var callbacks = new List<AdInfo>();

            provider.IssueCallBackUrl(requestType, clicked, callbacks.Add);

            AdInfo result = Assert.Single(callbacks);
            Assert.Equal(handedBack, result?.Name);
            if (requestType == RequestTypeValue.Click)
            {
                // The returned ad had no VendorType; after a click it carries the clicked ad's
                // "H".
                Assert.Equal("H", result.VendorType);
            }
            var sent = (AdDataInfoType)AdvertisingServiceTranslator.Requests.Single().Items.Last();
            Assert.Equal(("http://127.0.0.1/click", "http://127.0.0.1/book", ""), (sent.ClickUrl, sent.BookUrl, sent.CancelUrl));
            // These fields are the same for every request type in the theory.
            Assert.Equal(("A", "1G", "GALILEO", "MG", "yes"), (sent.TransType, sent.SysName, sent.OrgSystem, sent.Platform, sent.Billable));
        }

        [Fact]
        public void NoAdGivesNoRequestAndNoCallback()
        {
            var callbacks = new List<AdInfo>();

            // A null ad produces no callback and sends no request.
            AdControllerFactory.GetController().GetAdLoader("Global").GetAdProvider().IssueCallBackUrl(RequestTypeValue.Click, null, callbacks.Add);

            Assert.Empty(callbacks);
            Assert.Empty(AdvertisingServiceTranslator.Requests);
        }

        [Fact]
        public void AreaSwitchKeepsOnlyTheSignedOnWorkAreasAndSignOffClearsThem()
        {
            // The first switch runs with the default settings. The second runs after the PCC
            // changes to CD34 and "OP/W*" is stubbed to list one active area (CD34) and one other
            // area (XY99).
            AdViewLoader.ManageAdsOnAreaSwitch();
            UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc = "CD34";
            HostTerminal.Responses["OP/W*"] = "A-AGENT / CD34 ACTIVE\nB-AGENT /XY99";

            AdViewLoader.ManageAdsOnAreaSwitch();

            // Only the area matching the current PCC is kept, keyed as "1G" followed by the PCC.
            Assert.Equal(new[] { "1GCD34" }, AdViewLoader.PccSignonStatus.Keys);
            // Entering "SOF" clears every tracked area.
            StandInHost.Enter("SOF");
            Assert.Empty(AdViewLoader.PccSignonStatus);
        }

        /// <summary>
        /// Polls up to 100 times with 50 ms sleeps (about 5 seconds). It then requires exactly
        /// `count` requests and returns the last item of the newest request.
        /// </summary>
        private static AdDataInfoType WaitForRequest(int count)
        {
            // Requests go out on their own task, as the host's ad controller dispatches them.
            for (int wait = 0; wait < 100 && AdvertisingServiceTranslator.Requests.Count < count; wait++)
            {
                System.Threading.Thread.Sleep(50);
            }
            Assert.Equal(count, AdvertisingServiceTranslator.Requests.Count);
            return (AdDataInfoType)AdvertisingServiceTranslator.Requests.Last().Items.Last();
        }

        [Fact]
        public void SignOnAndThenAnAirSearchReachTheAdServiceWithTheirCriteria()
        {
            UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentAgencyInformation.AAAandAATInformation.HotelBookerOptimizationIndicator = "N";

            // Connecting is what sends the sign-on request; it is awaited as request 1.
            StandInHost.Connect();

            AdDataInfoType signOn = WaitForRequest(1);
            Assert.Equal(("AB12", "AG2", "", "A"), (signOn.PosPCC, signOn.ParamStyle, signOn.OrgCity, signOn.TransType));

            // The inbound search is null, so this is a one-way air search.
            CoreHelper.Instance.InvokePluginCommand("GETADVERTISEMENTS", new AirAvailabilityCrypticRequestHolder().Parameters);

            AdDataInfoType air = WaitForRequest(2);
            Assert.Equal(("ATL", "LON", "BA", "A", "A"), (air.OrgCity, air.DesCity, air.Airline, air.VendorType, air.TransType));
            // The departure date is compared to Start.Date, Start being midnight tomorrow.
            Assert.Equal((true, Start.Date, "AB12"), (air.DepartureDateSpecified, air.DepartureDate, air.PosPCC));
        }

        [Fact]
        public void ServiceBureauGetsNoContextAds()
        {
            // With "XDB" as the current PCC, the command returns null and nothing reaches the ad
            // service.
            UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc = "XDB";
            var search = new AirAvailabilityCrypticRequestHolder();

            var result = CoreHelper.Instance.InvokePluginCommand("GETADVERTISEMENTS", search.Parameters);

            Assert.Null(result);
            Assert.Empty(AdvertisingServiceTranslator.Requests);
        }

        private class AirAvailabilityCrypticRequestHolder
        {
            /// <summary>
            /// An auto-property initializer, so each holder builds its own dictionary. The origin
            /// is given by airport Code and the destination by CityCode; the search test expects
            /// both to come out as ATL and LON.
            /// </summary>
            public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>
            {
                { "AirSearchOutBound", new CrypticConverter.AirAvailabilityCrypticRequest { SearchRequest = new AirAvailabilitySearch
                    {
                        Origin = new IataLocation { Code = "ATL" }, Destination = new IataLocation { CityCode = "LON" }, DepartureDate = Start,
                        CarrierSearchItems = { new CarrierSearchItem { Carriers = { new Carrier { Code = "BA" } } } }
                    } } },
                { "AirSearchInBound", null }
            };
        }
    }
}
