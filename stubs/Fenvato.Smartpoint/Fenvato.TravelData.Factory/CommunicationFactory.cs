// Stand-in for the host's terminal communication factories: every command goes to the stand-in terminal,
// whose reply comes back line by line; the current booking file is the one the example or a test set, fare
// filings are recorded and answered as the example or a test said.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.TravelData.Factory
{
    public class CommunicationFactory
    {
        public ReadOnlyCollection<string> SendTerminalCommand(string command)
        {
            return Array.AsReadOnly(HostTerminal.Send(command).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
        }

        public ReadOnlyCollection<string> SendTerminalCommand(string command, string mode, string prefix, string endMarker, string suffix, bool waitForOutput)
        {
            return SendTerminalCommand(command);
        }
    }

    public class SessionedCommunicationFactory : CommunicationFactory
    {
        public BookingFile RetrieveCurrentBookingFile() => PnrHelper.Instance.CurrentBookingFile;

        /// <summary>What the host answers to a fare filing (given by the example or a test; unsuccessful when none).</summary>
        public BookingFileResponse FareFilingResponse { get; set; }

        /// <summary>The fare filings requested: the segment numbers (null for all) and the search priced.</summary>
        public List<Tuple<Collection<int>, LowCostFareSearch>> FiledFares { get; } = new List<Tuple<Collection<int>, LowCostFareSearch>>();

        public BookingFileResponse FileFare(Collection<int> segmentNumbers, LowCostFareSearch search)
        {
            FiledFares.Add(Tuple.Create(segmentNumbers, search));
            return FareFilingResponse ?? new BookingFileResponse();
        }

        public BookingFileResponse FileFare(LowCostFareSearch search) => FileFare(null, search);
    }
}
