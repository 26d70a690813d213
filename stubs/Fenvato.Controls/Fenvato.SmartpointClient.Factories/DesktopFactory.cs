// Stand-in for the Hotel Retail library's terminal access: entries go to the host's terminal.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointClient.Factories.Interfaces;

namespace Fenvato.SmartpointClient.Factories
{
    public class DesktopFactory : IDesktopFactory
    {
        public bool IsTransactionInProgress { get; private set; }

        public ReadOnlyCollection<string> SendTerminalCommand(string entry)
        {
            IsTransactionInProgress = true;
            try
            {
                return HostTerminal.Send(entry).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList().AsReadOnly();
            }
            finally
            {
                IsTransactionInProgress = false;
            }
        }
    }
}
