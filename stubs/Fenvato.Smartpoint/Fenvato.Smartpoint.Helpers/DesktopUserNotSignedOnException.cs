// Stand-in for the host's error when a terminal command is sent while no agent is signed on.
using System;

namespace Fenvato.Smartpoint.Helpers
{
    public class DesktopUserNotSignedOnException : Exception
    {
        public DesktopUserNotSignedOnException()
            : base("No agent is signed on.")
        {
        }
    }
}
