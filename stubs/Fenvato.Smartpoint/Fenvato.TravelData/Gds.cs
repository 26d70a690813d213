// Stand-in for the host's GDS enumeration and the not-signed-on error.
using System;

namespace Fenvato.TravelData
{
    public enum Gds
    {
        Galileo,
        Apollo,
        Amadeus,
        Worldspan
    }

    public class DesktopUserNotSignedOnException : Exception
    {
    }
}
