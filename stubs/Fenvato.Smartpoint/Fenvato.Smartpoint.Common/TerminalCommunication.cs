// Stand-in for the host's terminal communication events (raised by the stand-in host).
using System;
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.Smartpoint.Common
{
    public class TerminalCommunication
    {
        public event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        public event EventHandler<TerminalEventArgs> OnTerminalResponse;

        public event EventHandler<TerminalEventArgs> OnTerminalConnectionSuccessful;

        internal void RaiseTerminalPreSend(TerminalEventArgs args) => StandInHost.Raise(OnTerminalPreSend, this, args);

        internal void RaiseTerminalResponse(TerminalEventArgs args) => StandInHost.Raise(OnTerminalResponse, this, args);

        internal void RaiseTerminalConnectionSuccessful(TerminalEventArgs args) => StandInHost.Raise(OnTerminalConnectionSuccessful, this, args);
    }
}
