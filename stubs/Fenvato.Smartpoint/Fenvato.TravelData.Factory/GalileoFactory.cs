// Stand-in for the host's Galileo (and Apollo) communication factory: its pricing requests are sent to the stand-in
// terminal as their fare quote entries (FQBB best price, FQ as booked) and answer with an empty quote; further pages of a
// client file list, as the host system returns them (the pages the example or a test supplied, in order; then none).
using System.Collections.Generic;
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

        public Queue<List<string>> MoreClientFilePages { get; } = new Queue<List<string>>();

        public ClientFileListResponse ListMoreClientFiles() => new ClientFileListResponse
        {
            ClientFileNames = (MoreClientFilePages.Count > 0 ? MoreClientFilePages.Dequeue() : new List<string>()).AsReadOnly()
        };

        private AirfareQuote Price(string entry)
        {
            SendTerminalCommand(entry);
            return new AirfareQuote();
        }
    }
}
