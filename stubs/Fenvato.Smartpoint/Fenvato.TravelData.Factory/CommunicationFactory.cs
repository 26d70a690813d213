// Stand-in for the host's terminal communication factories: every command goes to the stand-in terminal,
// whose reply comes back line by line; the current booking file is the one the example or a test set.
using System;
using System.Collections.ObjectModel;
using System.Xml;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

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

        public ReadOnlyCollection<string> SendTerminalCommand(string command)
        {
            var lines = Array.AsReadOnly(HostTerminal.Send(command).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
            StandInHost.Raise(ReceivedTerminalResponse, this, new ReceivedTerminalResponseEventArgs { Command = command, Response = lines });
            return lines;
        }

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

        /// <summary>The host sends an XML request (end of transaction and the like) and receives its reply.</summary>
        public void RaiseXmlExchange(XmlElement request, XmlElement response)
        {
            StandInHost.Raise(SendingXmlRequest, this, new SendingXmlRequestEventArgs { Request = request });
            StandInHost.Raise(ReceivedXmlResponse, this, new ReceivedXmlResponseEventArgs { Request = request, Response = response });
        }
    }
}
