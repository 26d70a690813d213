// Stand-in for the host's terminal communication: the event raised before an entry is sent to the host.
using System;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.Smartpoint.Helpers.Core
{
    public class TerminalCommunication
    {
        public event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        internal void RaiseTerminalPreSend(TerminalEventArgs args) => StandInHost.Raise(OnTerminalPreSend, this, args);
    }
}
