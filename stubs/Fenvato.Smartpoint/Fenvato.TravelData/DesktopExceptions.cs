// Stand-in for the host's errors of the reservation system connection.
using System;

namespace Fenvato.TravelData
{
    public class DesktopGeneralException : Exception { }

    public class DesktopKeyboardLockedException : Exception { }

    public class DesktopInvalidXmlOrVersionException : Exception { }

    public class DesktopResponseNullException : Exception { }
}
