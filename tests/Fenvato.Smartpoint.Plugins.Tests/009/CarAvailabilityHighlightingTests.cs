/*
 * Checks how the car availability module turns policy gateway highlighting rules into indicators
 * on availability and index lines. Each test fills the shared Response from the Part004 base with
 * rules, calls Search so the module takes them in, then builds a line for vendor ZE picked up at
 * LYS airport and reads the line's policy and risk indicators. Every test calls Search before
 * GetSpanAvailLine or GetSpanIndexLine. Messages in the response end up in the shared agent
 * alerts, not on a line.
 */
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Plugins.CarAvailability.Models;
using Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting;
using Fenvato.Smartpoint.Plugins.CarAvailability.Module.Highlighting.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part009
{
    public class CarAvailabilityHighlightingTests : Part004.PolicyGatewayTestBase
    {
        /// <summary>
        /// One module per test; its request is located at LYS airport.
        /// </summary>
        private readonly ContentRetriever module;

        public CarAvailabilityHighlightingTests()
        {
            module = new ContentRetriever { Request = new CarAvailabilitySearch { Location = Place("LYS", LocationType.Airport) } };
        }

        /// <summary>
        /// The city code is set to the location code and the country is always FR, so one place can
        /// match vendor-free city, country and airport rules.
        /// </summary>
        private static IataLocation Place(string code, LocationType type) => new IataLocation(code, type) { CityCode = code, CountryCode = "FR" };

        /// <summary>
        /// Every line is rented from ZE and picked up at LYS; only the drop-off varies, so the risk
        /// rows can test matching on the return place.
        /// </summary>
        private static CarAvailabilityLineModel Line(IataLocation dropOff = null) =>
            new CarAvailabilityLineModel { Segment = new CarRentalSegment { Vendor = new CarRentalVendor { Code = "ZE" }, Location = Place("LYS", LocationType.Airport), DropLocation = dropOff } };

        [Fact]
        public void LinesGetTheVendorsPoliciesAndMessagesReachTheAgentAlerts()
        {
            // With one ranking rule for ZE both line kinds show the same indicator string, " 2 -
            // -".
            Response.HighlightingRulesCollection.Add(Ranking("ZE", "1", 2));
            Response.MessagesCollection.Add(new PolicyMessageModel { Message = "COMPACT CARS ONLY" });

            module.Search();
            var line = (CarAvailabilityPolicyLineViewModel)module.GetSpanAvailLine(Line());
            var index = (CarIndexPolicyLineViewModel)module.GetSpanIndexLine(new CarVendorLocation { Vendor = new CarRentalVendor { Code = "ZE" } }, 1, module.Request, null);

            Assert.Equal(" 2 - -", line.PolicyIndicatorViewModel.Indicators);
            Assert.Equal(" 2 - -", index.PolicyIndicatorViewModel.Indicators);
            Assert.Equal("COMPACT CARS ONLY", Assert.Single(AgentAlertsHelper.Instance.MessagesCollection).Message);
        }

        [Theory]
        [InlineData("ZE", "", "", null, true)]
        [InlineData("", "LYS", "", null, true)]
        [InlineData("", "", "FR", null, true)]
        [InlineData("", "", "", "LYS", true)]
        [InlineData("", "", "", "NCE", true)]
        [InlineData("", "NCE", "", null, false)]
        public void RiskOfThePickUpOrDropOffWinsOverPolicies(string vendor, string city, string country, string airport, bool risky)
        {
            // A rule on the vendor, on city LYS, on country FR, or on airport LYS or NCE (the
            // pick-up and the drop-off) makes the line risky; city NCE alone does not, even though
            // the drop-off's city code is NCE. When risky, " RISK STRIKE" shows and the policy
            // indicators become empty; otherwise the risk indicator is empty and the policy string
            // is " - - -".
            Response.HighlightingRulesCollection.Add(Risk(vendor, city, country, airport));
            module.Search();

            var line = (CarAvailabilityPolicyLineViewModel)module.GetSpanAvailLine(Line(Place("NCE", LocationType.Airport)));

            Assert.Equal(risky ? " RISK STRIKE" : string.Empty, line.RiskIndicatorViewModel.Indicator);
            Assert.Equal(risky ? string.Empty : " - - -", line.PolicyIndicatorViewModel.Indicators);
        }

        [Fact]
        public void InactiveRiskIsIgnoredOnTheIndex()
        {
            // An inactive risk for ZE gives no risk indicator, and the index line shows the " - -
            // -" policy string as with no rule at all.
            Response.HighlightingRulesCollection.Add(Risk("ZE", status: WarningStatus.Inactive));
            module.Search();

            var index = (CarIndexPolicyLineViewModel)module.GetSpanIndexLine(new CarVendorLocation { Vendor = new CarRentalVendor { Code = "ZE" } }, 1, module.Request, null);

            Assert.Equal(string.Empty, index.RiskIndicatorViewModel.Indicator);
            Assert.Equal(" - - -", index.PolicyIndicatorViewModel.Indicators);
        }

        [Fact]
        public void NotApplicableHighlightingShowsNoIndicators()
        {
            // With highlighting NotApplicable even a risk rule matching ZE leaves both the policy
            // and the risk indicator hidden.
            Response.HighlightingStatus = ProviderStatus.NotApplicable;
            Response.HighlightingRulesCollection.Add(Risk("ZE"));
            module.Search();

            var line = (CarAvailabilityPolicyLineViewModel)module.GetSpanAvailLine(Line());

            Assert.False(line.PolicyIndicatorViewModel.IsPolicyIndicatorVisible || line.RiskIndicatorViewModel.IsRiskIndicatorVisible);
        }
    }
}
