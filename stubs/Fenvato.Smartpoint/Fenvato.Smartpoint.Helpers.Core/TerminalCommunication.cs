// Stand-in for the host's terminal communication: its pre-send event, raised for each agent entry.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.Smartpoint.Helpers.Core
{
    public class TerminalCommunication
    {
        public event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        public void RaiseTerminalPreSend(TerminalEventArgs args) => StandInHost.Raise(OnTerminalPreSend, this, args);
    }

    public class InvokePluginCommandEventArgs : EventArgs
    {
        public Dictionary<string, object> Parameters { get; set; }
    }
}
