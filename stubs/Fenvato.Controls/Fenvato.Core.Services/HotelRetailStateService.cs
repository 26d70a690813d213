// Stand-in for the Hotel Retail library's persisted state: a small file in the user's local application data.
using System;
using System.IO;
using Fenvato.Core.Domain;
using Fenvato.Core.Services.Interfaces;

namespace Fenvato.Core.Services
{
    public class HotelRetailStateService : IHotelRetailStateService
    {
        private static readonly string StateFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fenvato", "HotelRetail", "state.txt");

        public HotelRetailStateService()
        {
            if (File.Exists(StateFile) && bool.TryParse(File.ReadAllText(StateFile).Trim(), out bool enabled))
            {
                PersistentState.HotelRetailEnabled = enabled;
            }
        }

        public HotelRetailPersistentState PersistentState { get; } = new HotelRetailPersistentState();

        public void SavePersistentState()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
            File.WriteAllText(StateFile, PersistentState.HotelRetailEnabled.ToString());
        }
    }
}
