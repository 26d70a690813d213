// Stand-in for the host's terminal communication factories: every command goes to the stand-in terminal,
// whose reply comes back line by line; the current booking file is the one the example or a test set.
using System;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

namespace Fenvato.TravelData.Factory
{
    public class CommunicationFactory
    {
        /// <summary>The agency (branch) the connection is signed on to.</summary>
        public AgencyInformation AgencyInformation { get; set; } = new AgencyInformation();

        public AgencyInformation GetAgencyInformation() => AgencyInformation;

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
    }
}
