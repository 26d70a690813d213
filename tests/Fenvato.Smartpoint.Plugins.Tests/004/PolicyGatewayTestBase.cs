/*
 * Gives each derived test class a freshly reset host whose Policy Gateway answers with one
 * response model. Tests fill that model with rules and messages before they run the code under
 * test. The two helpers build a ranked rule and a "STRIKE" warning rule.
 */
using System.Collections.Generic;
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Fenvato.Smartpoint.StandIn;
using Gateway = Fenvato.PolicyGateway.PolicyGateway;

namespace Fenvato.Smartpoint.Plugins.Tests.Part004
{
    /// <summary>A new host session whose Policy Gateway answers with <see cref="Response"/> (parts 004, 007, 009).</summary>
    public abstract class PolicyGatewayTestBase
    {
        /// <summary>
        /// Tests add to this instance rather than replacing it, because the constructor hands this
        /// reference to the gateway.
        /// </summary>
        protected readonly PolicyResponseModel Response = new PolicyResponseModel();

        protected PolicyGatewayTestBase()
        {
            StandInHost.Reset();
            Settings.Default.AgencyName = "AGY";
            Gateway.Instance.Response = Response;
        }

        protected static HighlightingRankingRuleModel Ranking(string vendor, string level, int rank) =>
            new HighlightingRankingRuleModel { VendorCode = vendor, Level = level, Status = RankingStatus.Ranked, Rank = rank };

        protected static HighlightingWarningRuleModel Risk(string vendor = "", string city = "", string country = "", string airport = null, WarningStatus status = WarningStatus.Active) =>
            new HighlightingWarningRuleModel { VendorCode = vendor, CityCode = city, CountryCode = country, AssociatedAirports = airport == null ? new List<string>() : new List<string> { airport }, Status = status, Message = "STRIKE" };
    }
}
