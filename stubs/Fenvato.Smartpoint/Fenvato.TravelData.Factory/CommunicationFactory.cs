// Stand-in for the host's GDS communication factories: terminal entries go to the stand-in terminal, XML
// requests and replies are raised as the host's events, and the booking file is the one the host holds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Fenvato.Smartpoint.StandIn;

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
        public string CurrentPcc { get; set; }

        public string GetCurrentPcc() => CurrentPcc;

        public event EventHandler<ReceivedTerminalResponseEventArgs> ReceivedTerminalResponse;

        /// <summary>Sends the entry to the host terminal and raises the received-response event with its reply lines.</summary>
        public ReadOnlyCollection<string> SendTerminalCommand(string command)
        {
            string reply = HostTerminal.Send(command);
            var lines = new ReadOnlyCollection<string>(reply.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList());
            StandInHost.Raise(ReceivedTerminalResponse, this, new ReceivedTerminalResponseEventArgs { Command = command, Response = lines });
            return lines;
        }
    }

    public class SessionedCommunicationFactory : CommunicationFactory
    {
        public event EventHandler<SendingXmlRequestEventArgs> SendingXmlRequest;
        public event EventHandler<ReceivedXmlResponseEventArgs> ReceivedXmlResponse;
        /// <summary>The booking file the host has open (given by the example or a test).</summary>
        public BookingFile CurrentBookingFile { get; set; }

        /// <summary>The host sends an XML request (end of transaction and the like) and receives its reply.</summary>
        public void RaiseXmlExchange(XmlElement request, XmlElement response)
        {
            StandInHost.Raise(SendingXmlRequest, this, new SendingXmlRequestEventArgs { Request = request });
            StandInHost.Raise(ReceivedXmlResponse, this, new ReceivedXmlResponseEventArgs { Request = request, Response = response });
        }

        public BookingFile RetrieveCurrentBookingFile() => CurrentBookingFile;

        public BookingFile RetrieveCurrentBookingFile(Collection<int> filedFareNumbers) => CurrentBookingFile;
    }

    public class GalileoFactory : SessionedCommunicationFactory
    {
    }
}
