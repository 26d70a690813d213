/*
 * Tests of policy and risk highlighting on air availability lines. Rules and messages are put in
 * Response, a ContentRetrieve module searches, and the line view model built for one segment shows
 * either the policy indicators or the risk indicator. Search must run before GetSpanLine, since
 * the line reflects what the search fetched. The tests also check agent alerts, the disabled
 * status and a failed fetch.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.AirAvailability.Models;
using Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting;
using Fenvato.Smartpoint.Plugins.AirAvailability.Module.Highlighting.ViewModels;
using Fenvato.Smartpoint.Plugins.AirAvailability.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part004
{
    public class AirAvailabilityHighlightingTests : PolicyGatewayTestBase
    {

        public AirAvailabilityHighlightingTests()
        {
        }

        /// <summary>
        /// One BA segment from LHR in GB to FRA in DE with nine seats in Y; originType lets a test
        /// make the origin a city instead of an airport.
        /// </summary>
        private static AvailabilityScreenModel Line(string carrier, LocationType originType = LocationType.Airport) => new AvailabilityScreenModel
        {
            Segment = new AirSegment
            {
                Carrier = new Carrier { Code = carrier },
                Origin = new IataLocation("LHR", originType) { CountryCode = "GB" },
                Destination = new IataLocation("FRA", LocationType.Airport) { CountryCode = "DE" },
                BookingClassAvailability = new ReadOnlyCollection<AirBookingClass>(new[] { new AirBookingClass { Code = "Y", Seats = 9 } })
            }
        };

        // The host's air availability screen: it creates the module, sets the request, searches, then builds each line.
        private static AvailabilityLineViewModel Search(AvailabilityScreenModel line)
        {
            var module = new ContentRetrieve { Request = new AirAvailabilitySearch { Origin = new IataLocation { Code = "LON" }, Destination = new IataLocation { Code = "FRA" } } };
            module.Search();
            // GetSpanLine gets the request through the screen view model's SearchParameters and
            // gives back a line view model for the one segment.
            return (AvailabilityLineViewModel)module.GetSpanLine(line, new AvailabilityScreenViewModel { SearchParameters = module.Request });
        }

        [Fact]
        public void LineGetsTheCarriersPoliciesAndMessagesReachTheAgentAlerts()
        {
            // LH's ranking must not show on a BA line, and BA's two rankings with '1' give a
            // single '1', so the expected text is ' 1 2 -'.
            Response.HighlightingRulesCollection.AddRange(new[] { Ranking("BA", "1", 1), Ranking("BA", "1", 9), Ranking("BA", "2", 2), Ranking("LH", "3", 1) });
            Response.MessagesCollection.Add(new PolicyMessageModel { Message = "BOOK IN POLICY" });

            var line = Search(Line("BA"));

            Assert.Equal(" 1 2 -", line.PolicyIndicatorViewModel.Indicators);
            Assert.Equal(string.Empty, line.RiskIndicatorViewModel.Indicator);
            // The response's message reaches the agent alerts under the 'AGY' category.
            Assert.Equal(new[] { "AGY: BOOK IN POLICY" }, AgentAlertsHelper.Instance.MessagesCollection.Select(m => $"{m.Category}: {m.Message}"));
        }

        [Theory]
        [InlineData("BA", "", "", null, LocationType.Airport)]
        [InlineData("", "LHR", "", null, LocationType.Airport)]
        [InlineData("", "FRA", "", null, LocationType.Airport)]
        [InlineData("", "", "DE", null, LocationType.Airport)]
        [InlineData("", "", "", "LHR", LocationType.Airport)]
        public void RiskOfTheSegmentWinsOverPolicies(string vendor, string city, string country, string airport, LocationType originType)
        {
            // Each row gives the risk rule just one value that matches the segment: vendor BA,
            // city LHR or FRA, country DE, or airport LHR.
            Response.HighlightingRulesCollection.AddRange(new HighlightingRuleModel[] { Ranking("BA", "1", 1), Risk(vendor, city, country, airport) });

            var line = Search(Line("BA", originType));

            // A matching risk replaces the policy indicators, which stay empty.
            Assert.Equal(" RISK STRIKE", line.RiskIndicatorViewModel.Indicator);
            Assert.Equal(string.Empty, line.PolicyIndicatorViewModel.Indicators);
        }

        [Theory]
        [InlineData(WarningStatus.Suppressed, "LHR", LocationType.Airport)]
        [InlineData(WarningStatus.Active, "LHR", LocationType.City)]
        public void SuppressedRiskOrAirportOfACityOriginLeavesThePolicies(WarningStatus status, string airport, LocationType originType)
        {
            // Either the risk is suppressed, or its airport LHR is the segment's origin while that
            // origin is a city. In both cases only the ranking shows, as ' 1 - -'.
            Response.HighlightingRulesCollection.AddRange(new HighlightingRuleModel[] { Ranking("BA", "1", 1), Risk(airport: airport, status: status) });

            var line = Search(Line("BA", originType));

            Assert.Equal(" 1 - -", line.PolicyIndicatorViewModel.Indicators);
            Assert.Equal(string.Empty, line.RiskIndicatorViewModel.Indicator);
        }

        [Fact]
        public void DisabledHighlightingShowsNoIndicators()
        {
            Response.HighlightingStatus = ProviderStatus.Disabled;
            Response.HighlightingRulesCollection.AddRange(new HighlightingRuleModel[] { Ranking("BA", "1", 1), Risk("BA") });

            var line = Search(Line("BA"));

            // With highlighting disabled, neither indicator is visible, even though both a ranking
            // and a matching risk are present.
            Assert.False(line.PolicyIndicatorViewModel.IsPolicyIndicatorVisible || line.RiskIndicatorViewModel.IsRiskIndicatorVisible);
            Assert.False(line.IsPolicyIntegrationEnabled);
        }

        [Theory]
        [InlineData("A10MARLONFRA", false)]
        [InlineData("A10MARLONFRA++A15MARFRALON", true)]
        public void WithoutMessagesTheAgencysAlertsAreClearedExceptOnTheReturnLeg(string lastEntry, bool kept)
        {
            AgentAlertsHelper.Instance.MessagesCollection.Add(new AgentAlertMessage { Category = "AGY", Message = "OUTBOUND POLICY" });
            // The entry stands for the terminal's last command; the second row has a second leg
            // after '++'.
            UIHelper.Instance.CurrentTEControl.LastEntry = lastEntry;
            var module = new ContentRetrieve { Request = new AirAvailabilitySearch { Origin = new IataLocation { Code = "FRA" }, Destination = new IataLocation { Code = "LON" } } };

            module.Search();

            // The FRA to LON search brings no messages. The agency alert is cleared for the
            // single-leg entry and kept when the entry has the return leg.
            Assert.Equal(kept, AgentAlertsHelper.Instance.HasMessages());
        }

        [Fact]
        public void FailedFetchDropsThePreviousSearchsRules()
        {
            Response.HighlightingRulesCollection.Add(Ranking("BA", "1", 1));
            var module = new ContentRetrieve { Request = new AirAvailabilitySearch { Origin = new IataLocation { Code = "LON" }, Destination = new IataLocation { Code = "FRA" } } };
            module.Search();
            module.Request = new AirAvailabilitySearch(); // the fetch fails: no origin to send

            // After the failed search the earlier BA ranking is gone, so the line shows only
            // dashes.
            module.Search();

            var line = (AvailabilityLineViewModel)module.GetSpanLine(Line("BA"), new AvailabilityScreenViewModel { SearchParameters = module.Request });
            Assert.Equal(" - - -", line.PolicyIndicatorViewModel.Indicators);
        }
    }
}
