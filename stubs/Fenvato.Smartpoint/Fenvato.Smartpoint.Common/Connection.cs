// Stand-in for the host's connection of a terminal window and its type (which GDS it talks to).
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Common
{
    public class Connection
    {
        public ConnectionType ConnectionType { get; set; } = new ConnectionType();
    }

    public class ConnectionType
    {
        public Gds Gds { get; set; }
    }
}
