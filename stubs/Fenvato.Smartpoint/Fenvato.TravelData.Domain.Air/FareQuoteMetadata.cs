// Stand-in for the host's fare quote metadata: who provided the fare and for which segments.
using System.Collections.Generic;

namespace Fenvato.TravelData.Domain.Air
{
    public class FareQuoteMetadata
    {
        public string ProviderCode { get; set; }

        public List<AirSegment> AirSegments { get; set; } = new List<AirSegment>();
    }
}
