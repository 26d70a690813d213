// Stand-in for the host's GDS communication factory: sends an entry to the host without echoing it.
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.TravelData.Factory
{
    public class CommunicationFactory
    {
        public string SendTerminalCommand(string entry) => HostTerminal.Send(entry);
    }
}
