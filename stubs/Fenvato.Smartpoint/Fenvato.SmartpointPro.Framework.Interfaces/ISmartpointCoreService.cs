// Stand-in for the host's Smartpoint core service contract.
using System;
using Fenvato.Smartpoint;
using Fenvato.Smartpoint.Common;
using Fenvato.SmartpointPro.Utils;

namespace Fenvato.SmartpointPro.Framework.Interfaces
{
    public interface ISmartpointCoreService
    {
        event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        event EventHandler<EntriesBlockerStatusChangedEventArgs> OnEntriesBlockerStatusChanged;

        void SetMessageInCurrentTerminal(string message);

        bool IsMultiWindowLayout { get; }

        TEControl CurrentTEControl { get; }

        Connection CurrentConnection { get; }
    }
}
