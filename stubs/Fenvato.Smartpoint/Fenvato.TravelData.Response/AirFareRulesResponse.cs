// Stand-in for the host's fare rules response: messages of the service and the rules per fare.
using System.Collections.Generic;
using Fenvato.TravelData.Domain.Air;
using Fenvato.TravelData.Domain.Common;

namespace Fenvato.TravelData.Response
{
    public class AirFareRulesResponse
    {
        public List<ResultMessage> ResponseMessages { get; set; } = new List<ResultMessage>();
        public List<AirFareRules> FareRules { get; set; } = new List<AirFareRules>();
    }

    public class AirFareRules
    {
        public List<LongRule> LongRules { get; set; } = new List<LongRule>();
    }
}
