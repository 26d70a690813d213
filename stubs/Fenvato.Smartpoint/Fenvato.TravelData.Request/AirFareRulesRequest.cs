// Stand-in for the host's request of a fare's rules by its rule key.
namespace Fenvato.TravelData.Request
{
    public class AirFareRulesRequest
    {
        public AirFareRulesRequest(string fareRuleKey)
        {
            FareRuleKey = fareRuleKey;
        }

        public string FareRuleKey { get; }
    }
}
