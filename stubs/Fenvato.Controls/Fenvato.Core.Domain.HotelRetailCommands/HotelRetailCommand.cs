// Stand-in for the Hotel Retail library's control command model (HRI ON/OFF, HRI LOG ON/OFF [SEQ],
// HRI TEST SAVE/LOAD/LOADADS).
using System.Collections.Generic;

namespace Fenvato.Core.Domain.HotelRetailCommands
{
    public enum HotelRetailCommandType
    {
        Toggle,
        Logging,
        TestProvider
    }

    public enum HotelRetailCommandState
    {
        None,
        On,
        Off
    }

    public enum HotelRetailCommandModifier
    {
        SeqLoggingModifier,
        TestProviderSaveModifier,
        TestProviderLoadModifier,
        TestProviderLoadAdvertisementsModifier
    }

    public interface IHotelRetailCommand
    {
        bool IsHotelRetailCommand { get; }
        bool IsValidCommand { get; }
        string Message { get; }
        string Command { get; }
        HotelRetailCommandType CommandType { get; }
        HotelRetailCommandState State { get; }
        IList<HotelRetailCommandModifier> Modifiers { get; }
    }

    public class HotelRetailCommand : IHotelRetailCommand
    {
        public bool IsHotelRetailCommand { get; set; }
        public bool IsValidCommand { get; set; }
        public string Message { get; set; }
        public string Command { get; set; }
        public HotelRetailCommandType CommandType { get; set; }
        public HotelRetailCommandState State { get; set; }
        public IList<HotelRetailCommandModifier> Modifiers { get; } = new List<HotelRetailCommandModifier>();
    }
}
