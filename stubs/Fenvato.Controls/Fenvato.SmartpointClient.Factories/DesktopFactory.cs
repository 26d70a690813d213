// Stand-in for the Hotel Retail library's terminal access: entries go through the host's current terminal connection.
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Helpers.UI;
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
                return UIHelper.Instance.CurrentTEControl.Connection.SendEntry(entry);
            }
            finally
            {
                IsTransactionInProgress = false;
            }
        }
    }
}
