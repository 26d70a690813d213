// Stand-in for the host's Smartpoint core service: raises the host's terminal events and writes into the
// stand-in terminal.
using System;
using Fenvato.Smartpoint;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils;

namespace Fenvato.SmartpointPro.Framework.Services
{
    public class SmartpointCoreService : ISmartpointCoreService
    {
        public event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        public event EventHandler<EntriesBlockerStatusChangedEventArgs> OnEntriesBlockerStatusChanged;

        public void SetMessageInCurrentTerminal(string message) => HostTerminal.Output.Add(message);

        public bool IsMultiWindowLayout { get; set; }

        public TEControl CurrentTEControl => UIHelper.Instance.CurrentTEControl;

        public Connection CurrentConnection => CurrentTEControl.Connection;

        public void RaiseTerminalPreSend(TerminalEventArgs args) => StandInHost.Raise(OnTerminalPreSend, this, args);

        public void RaiseEntriesBlockerStatusChanged(bool isEnabled) =>
            StandInHost.Raise(OnEntriesBlockerStatusChanged, this, new EntriesBlockerStatusChangedEventArgs { IsEnabled = isEnabled });
    }
}
