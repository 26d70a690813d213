// Stand-in for the host's Galileo (and Apollo) communication factory: its pricing requests are sent to the stand-in
// terminal as their fare quote entries (FQBB best price, FQ as booked) and answer with an empty quote.
using System.Collections.ObjectModel;
using Fenvato.TravelData.Search;

namespace Fenvato.TravelData.Factory
{
    public class GalileoFactory : SessionedCommunicationFactory
    {
        public AirfareQuote GetBestPriceForBookedItinerary(LowCostFareSearch search, Collection<AirSegment> segments, ClassOfService classOfService) =>
            Price("FQBB");

        public AirfareQuote GetFareQuoteBasedOnItinerary(LowCostFareSearch search, Collection<AirSegment> segments, ClassOfService classOfService) =>
            Price("FQ");

        private AirfareQuote Price(string entry)
        {
            SendTerminalCommand(entry);
            return new AirfareQuote();
        }
    }
}
