// Stand-in for a terminal's host connection: its communication factory, reservation system and the agent's host settings.
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Common
{
    public class HostConnection
    {
        public SessionedCommunicationFactory CommunicationFactory { get; set; } = new SessionedCommunicationFactory();

        public ConnectionType ConnectionType { get; set; } = new ConnectionType();

        public HostUserSettings HostUserSettings { get; set; } = new HostUserSettings();
    }

    public class ConnectionType
    {
        public Gds Gds { get; set; }
    }

    public class HostUserSettings
    {
        public DirectConnectCarrierSource DirectConnectSource { get; set; }

        public Airport LocalCity { get; set; }
    }
}
