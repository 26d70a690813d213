/*
 * Checks how the hotel availability module applies Policy Gateway answers to its display lines.
 * Each test fills the base class's shared response and searches with a module whose request is for
 * PAR. It then builds a line or index view model for a property and reads its policy and risk
 * indicators and the agent alerts.
 */
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting;
using Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part007
{
    public class HotelAvailabilityHighlightingTests : Part004.PolicyGatewayTestBase
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own module and
        /// a freshly reset host.
        /// </summary>
        private readonly ContentRetriever module;

        public HotelAvailabilityHighlightingTests()
        {
            module = new ContentRetriever { Request = new HotelSearch { Location = new IataLocation { Code = "PAR" } } };
        }

        /// <summary>
        /// The default property has vendor HI, city PAR and country FR, which match the ranking and
        /// risk rules the tests add.
        /// </summary>
        private static HotelProperty Property(string location = "PAR", LocationType type = LocationType.City) =>
            new HotelProperty { Vendor = new HotelChain { Code = "HI" }, Name = "OPERA", Location = new IataLocation(location, type) { CountryCode = "FR" } };

        [Fact]
        public void LinesGetTheVendorsPoliciesAndMessagesReachTheAgentAlerts()
        {
            // A rank-1 rule for vendor HI shows as "- 1 -" on both the availability line and the
            // index line.
            Response.HighlightingRulesCollection.Add(Ranking("HI", "2", 1));
            Response.MessagesCollection.Add(new PolicyMessageModel { Message = "USE PREFERRED HOTELS" });

            module.Search();
            var line = (HotelAvailabilityLineViewModel)module.GetHotelLineSpan(Property(), 1, null, module.Request, null, null);
            var index = (HotelIndexItemViewModel)module.GetIndexLineSpan(Property(), 1, module.Request, null);

            Assert.Equal("- 1 -", line.PolicyIndicatorViewModel.Indicators);
            Assert.Equal("- 1 -", index.PolicyIndicatorViewModel.Indicators);
            Assert.Equal("USE PREFERRED HOTELS", Assert.Single(AgentAlertsHelper.Instance.MessagesCollection).Message);
        }

        /// <summary>
        /// A risk on the city, the country or the airport matches the property, but an airport rule
        /// needs an Airport-type location, so CDG typed as a City misses. When a risk matches, the
        /// policy indicator is empty; otherwise, with no policy rule, it shows "- - -".
        /// </summary>
        [Theory]
        [InlineData("PAR", "", null, LocationType.City, true)]
        [InlineData("", "FR", null, LocationType.City, true)]
        [InlineData("", "", "CDG", LocationType.Airport, true)]
        [InlineData("", "", "CDG", LocationType.City, false)]
        public void RiskOfThePropertysLocationWinsOverPolicies(string city, string country, string airport, LocationType type, bool risky)
        {
            Response.HighlightingRulesCollection.Add(Risk(city: city, country: country, airport: airport));

            module.SearchHotelList();
            var line = (HotelIndexItemViewModel)module.GetIndexLineSpan(Property(airport ?? "PAR", type), 1, module.Request, null);

            Assert.Equal(risky ? "RISK STRIKE" : string.Empty, line.RiskIndicatorViewModel.Indicator);
            Assert.Equal(risky ? string.Empty : "- - -", line.PolicyIndicatorViewModel.Indicators);
        }

        [Fact]
        public void RiskWithoutStatusIsIgnored()
        {
            // A WarningStatus.None rule never relates to the line, even though its city matches.
            Response.HighlightingRulesCollection.Add(Risk(city: "PAR", status: WarningStatus.None));

            module.Search();
            var line = (HotelAvailabilityLineViewModel)module.GetHotelLineSpan(Property(), 1, null, module.Request, null, null);

            Assert.Empty(line.CurrentRisksRelated);
        }

        [Fact]
        public void ProviderErrorShowsNoIndicatorsAndClearsTheAgencysAlerts()
        {
            // An error status hides both indicators despite the matching risk. The old alert's
            // category equals the agency name set by the base class, and after the search no
            // alerts remain.
            Response.HighlightingStatus = ProviderStatus.Error;
            Response.HighlightingRulesCollection.Add(Risk(city: "PAR"));
            AgentAlertsHelper.Instance.MessagesCollection.Add(new AgentAlertMessage { Category = "AGY", Message = "OLD" });

            module.SearchHotelList();
            var line = (HotelAvailabilityLineViewModel)module.GetHotelLineSpan(Property(), 1, null, module.Request, null, null);

            Assert.False(line.PolicyIndicatorViewModel.IsPolicyIndicatorVisible || line.RiskIndicatorViewModel.IsRiskIndicatorVisible);
            Assert.False(AgentAlertsHelper.Instance.HasMessages());
        }
    }
}
