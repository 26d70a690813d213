// Stand-in for the host's shared-services client (a remote service): it answers a fare rules request with the
// rules that the example or a test gave it.
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Request;
using Fenvato.TravelData.Response;

namespace Fenvato.SmartPoint.SharedServices
{
    public class SharedServicesFactory
    {
        public SharedServicesFactory(CommunicationFactory communicationFactory, object agencyTokenInfo)
        {
        }

        /// <summary>What the service answers to a fare rules request.</summary>
        public static AirFareRulesResponse FareRulesResponse { get; set; }

        public AirFareRulesResponse GetFareRules(AirFareRulesRequest request) => FareRulesResponse;
    }
}
