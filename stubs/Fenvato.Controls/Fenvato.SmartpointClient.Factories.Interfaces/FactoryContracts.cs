// Stand-in for the Hotel Retail library's Smartpoint client contracts: terminal access and entry conversion.
using System.Collections.ObjectModel;

namespace Fenvato.SmartpointClient.Factories.Interfaces
{
    public interface IDesktopFactory
    {
        bool IsTransactionInProgress { get; }

        /// <summary>Sends an entry to the host system and returns the reply's lines.</summary>
        ReadOnlyCollection<string> SendTerminalCommand(string entry);
    }

    public interface IConversionFactory
    {
        /// <summary>Whether the hotel entry converts to a Hotel Retail search; throws when it is invalid or unsupported.</summary>
        bool ValidateTerminalCommand(string command);
    }
}
