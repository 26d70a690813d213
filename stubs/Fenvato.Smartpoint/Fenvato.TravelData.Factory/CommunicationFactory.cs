// Stand-in for the host's terminal communication factories: every command goes to the stand-in terminal,
// whose reply comes back line by line; the current booking file is the one the example or a test set, fare
// filings are recorded and answered as the example or a test said.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Linq;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.TravelData.Factory
{
    public class SendingXmlRequestEventArgs : EventArgs
    {
        public XmlElement Request { get; set; }
    }

    public class ReceivedXmlResponseEventArgs : EventArgs
    {
        public XmlElement Request { get; set; }
        public XmlElement Response { get; set; }
    }

    public class ReceivedTerminalResponseEventArgs : EventArgs
    {
        public string Command { get; set; }
        public ReadOnlyCollection<string> Response { get; set; }
    }

    public class CommunicationFactory
    {
        /// <summary>The host answered a terminal command (raised for every command sent through the factory).</summary>
        public event EventHandler<ReceivedTerminalResponseEventArgs> ReceivedTerminalResponse;

        public string CurrentPcc { get; set; }

        public string GetCurrentPcc() => CurrentPcc;

        /// <summary>The agency (branch) the connection is signed on to.</summary>
        public AgencyInformation AgencyInformation { get; set; } = new AgencyInformation();

        public AgencyInformation GetAgencyInformation() => AgencyInformation;

        public ReadOnlyCollection<string> SendTerminalCommand(string command)
        {
            var lines = Array.AsReadOnly(HostTerminal.Send(command).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
            StandInHost.Raise(ReceivedTerminalResponse, this, new ReceivedTerminalResponseEventArgs { Command = command, Response = lines });
            return lines;
        }

        /// <summary>The rules of a fare component, as the host's fare notes entry for its fare basis shows them.</summary>
        public ReadOnlyCollection<string> GetFareRules(AirfareComponent fareComponent) => SendTerminalCommand("FN" + fareComponent.FareBasis);

        public ReadOnlyCollection<string> SendTerminalCommand(string command, string mode, string prefix, string endMarker, string suffix, bool waitForOutput)
        {
            return SendTerminalCommand(command);
        }
    }

    public class SessionedCommunicationFactory : CommunicationFactory
    {
        public BookingFile RetrieveCurrentBookingFile() => PnrHelper.Instance.CurrentBookingFile;

        public BookingFile RetrieveCurrentBookingFile(Collection<int> filedFareNumbers) => PnrHelper.Instance.CurrentBookingFile;

        public event EventHandler<SendingXmlRequestEventArgs> SendingXmlRequest;

        public event EventHandler<ReceivedXmlResponseEventArgs> ReceivedXmlResponse;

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

        /// <summary>Cancels the segments with the host's cancel entry (X and their numbers); it succeeded when the host did not answer with an error.</summary>
        public SegmentCancellationResponse CancelSegments(Collection<Segment> segments)
        {
            ReadOnlyCollection<string> reply = SendTerminalCommand("X" + string.Join(".", segments.Select(s => s.SegmentNumber)));
            return new SegmentCancellationResponse { SegmentCancellationSucceeded = !reply.Any(line => line.Contains("ERR")) };
        }
    }

    public class SegmentCancellationResponse
    {
        public bool SegmentCancellationSucceeded { get; set; }
    }
}
