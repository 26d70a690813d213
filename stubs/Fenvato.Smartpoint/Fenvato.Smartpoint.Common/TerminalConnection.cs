// Stand-in for the host's terminal connection: its communication factory, the agent's sign-on settings and
// the entries sent through it (to the stand-in terminal).
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Common
{
    public class HostUserSettings
    {
        public string CurrentPcc { get; set; }
    }

    public class TerminalConnection
    {
        public GalileoFactory CommunicationFactory { get; set; } = new GalileoFactory();

        public HostUserSettings HostUserSettings { get; set; } = new HostUserSettings();

        public string ConnectionType { get; set; } = "Galileo";

        /// <summary>The reply's lines to the last entry sent.</summary>
        public ReadOnlyCollection<string> LastResponse { get; private set; } = new ReadOnlyCollection<string>(new string[0]);

        public ReadOnlyCollection<string> SendEntry(string entry) => LastResponse = CommunicationFactory.SendTerminalCommand(entry);

        public ReadOnlyCollection<string> SendTerminalCommand(string entry) => SendEntry(entry);
    }
}
