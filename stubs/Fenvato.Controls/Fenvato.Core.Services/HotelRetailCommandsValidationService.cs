// Stand-in for the Hotel Retail library's control command parser: "HRI" followed by ON/OFF, LOG ON/OFF [SEQ]
// or TEST with SAVE/LOAD/LOADADS.
using System;
using System.Linq;
using Fenvato.Core.Domain.HotelRetailCommands;
using Fenvato.Core.Services.Interfaces;

namespace Fenvato.Core.Services
{
    public class HotelRetailCommandsValidationService : IHotelRetailCommandsValidationService
    {
        private const string Usage = "INVALID HOTEL RETAIL COMMAND - USE HRI ON/OFF, HRI LOG ON/OFF [SEQ] OR HRI TEST SAVE/LOAD/LOADADS";

        public IHotelRetailCommand ParseCommand(string terminalEntry)
        {
            var words = (terminalEntry ?? string.Empty).ToUpperInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0] != "HRI")
            {
                return null;
            }

            var command = new HotelRetailCommand { IsHotelRetailCommand = true, Command = string.Join(" ", words), Message = Usage };
            var rest = words.Skip(1).ToList();
            string first = rest.FirstOrDefault();
            if (first == "ON" || first == "OFF")
            {
                command.CommandType = HotelRetailCommandType.Toggle;
                command.State = first == "ON" ? HotelRetailCommandState.On : HotelRetailCommandState.Off;
                command.IsValidCommand = rest.Count == 1;
                if (command.IsValidCommand) command.Message = $"HOTEL RETAIL INTERFACE {(first == "ON" ? "ENABLED" : "DISABLED")}";
            }
            else if (first == "LOG" && rest.Count > 1 && (rest[1] == "ON" || rest[1] == "OFF"))
            {
                command.CommandType = HotelRetailCommandType.Logging;
                command.State = rest[1] == "ON" ? HotelRetailCommandState.On : HotelRetailCommandState.Off;
                bool seq = rest.Count == 3 && rest[2] == "SEQ" && command.State == HotelRetailCommandState.On;
                if (seq) command.Modifiers.Add(HotelRetailCommandModifier.SeqLoggingModifier);
                command.IsValidCommand = rest.Count == 2 || seq;
                if (command.IsValidCommand) command.Message = $"HOTEL RETAIL LOGGING {rest[1]}{(seq ? " SEQ" : "")}";
            }
            else if (first == "TEST" && rest.Count > 1)
            {
                command.CommandType = HotelRetailCommandType.TestProvider;
                foreach (string word in rest.Skip(1))
                {
                    if (word == "SAVE") command.Modifiers.Add(HotelRetailCommandModifier.TestProviderSaveModifier);
                    else if (word == "LOAD") command.Modifiers.Add(HotelRetailCommandModifier.TestProviderLoadModifier);
                    else if (word == "LOADADS") command.Modifiers.Add(HotelRetailCommandModifier.TestProviderLoadAdvertisementsModifier);
                }
                command.IsValidCommand = command.Modifiers.Count == rest.Count - 1;
                if (command.IsValidCommand) command.Message = $"HOTEL RETAIL TEST PROVIDER {string.Join(" ", rest.Skip(1))}";
            }
            return command;
        }
    }
}
