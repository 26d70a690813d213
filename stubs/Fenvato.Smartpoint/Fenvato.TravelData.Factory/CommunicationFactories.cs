// Stand-in for the host's GDS communication factories: terminal entries go to the stand-in terminal; the
// Galileo pricing requests are sent to it as their fare quote entries (FQBB best price, FQ as booked) and
// answer with a quote of the priced segments.
using System;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData.Search;

namespace Fenvato.TravelData.Factory
{
    public class CommunicationFactory
    {
        /// <summary>Sends the entry to the host and returns the reply's lines.</summary>
        public ReadOnlyCollection<string> SendTerminalCommand(string entry) =>
            Array.AsReadOnly(HostTerminal.Send(entry).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
    }

    public class SessionedCommunicationFactory : CommunicationFactory
    {
    }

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
