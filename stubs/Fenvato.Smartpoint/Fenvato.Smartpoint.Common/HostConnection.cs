// Stand-in for the host's terminal connection: the GDS it talks to and the agent's settings on it.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Common
{
    public class HostConnection
    {
        public ConnectionType ConnectionType { get; set; } = new ConnectionType();
        public HostUserSettings HostUserSettings { get; set; } = new HostUserSettings();
    }

    public class ConnectionType
    {
        public Gds Gds { get; set; }
    }

    public class HostUserSettings
    {
        public string CurrentPcc { get; set; }
    }
}
