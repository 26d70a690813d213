// Stand-in for the host's errors: a failed host request and an agent who is not signed on.
using System;

namespace Fenvato.Smartpoint.Helpers.Core
{
    public class CoreHelperException : Exception
    {
        public CoreHelperException(string message) : base(message)
        {
        }
    }

    public class DesktopUserNotSignedOnException : Exception
    {
        public DesktopUserNotSignedOnException() : base("NO AGENT SIGNED ON")
        {
        }
    }
}
