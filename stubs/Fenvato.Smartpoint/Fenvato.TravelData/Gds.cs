// Stand-in for the host's GDS and direct-connect source enumerations and the not-signed-on error.
using System;

namespace Fenvato.TravelData
{
    public enum Gds
    {
        Galileo,
        Apollo,
        Worldspan,
        Sabre,
        Amadeus,
        Nipponia
    }

    public enum DirectConnectCarrierSource
    {
        None,
        Speedgate
    }

    public class DesktopUserNotSignedOnException : Exception
    {
    }
}
