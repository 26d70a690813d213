// Stand-in for the host's fare shopping response: its segments, fare quotes, messages and host tokens.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenvato.TravelData.Domain.Common;

namespace Fenvato.TravelData
{
    public class LowCostFareResponse
    {
        public Collection<AirSegment> AllAirSegments { get; set; }

        public string FactoryName { get; set; }

        public List<AirfareQuote> FareQuotes { get; set; } = new List<AirfareQuote>();

        public List<ResultMessage> ResponseMessages { get; set; } = new List<ResultMessage>();

        public List<HostToken> HostTokens { get; set; } = new List<HostToken>();

        public void AddHostToken(HostToken token) => HostTokens.Add(token);
    }
}
