// Stand-in for the Hotel Retail library's service contracts used by the plug-in.
using Fenvato.Core.Domain;
using Fenvato.Core.Domain.HotelRetailCommands;

namespace Fenvato.Core.Services.Interfaces
{
    public interface IHotelRetailCommandsValidationService
    {
        /// <summary>Null when the entry is no Hotel Retail control command.</summary>
        IHotelRetailCommand ParseCommand(string terminalEntry);
    }

    public interface IHotelRetailStateService
    {
        HotelRetailPersistentState PersistentState { get; }

        void SavePersistentState();
    }

    public interface IZTokenService
    {
        /// <summary>The signed-on agent's token for the Hotel Retail services.</summary>
        string GetZToken();
    }
}
