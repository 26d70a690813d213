// Stand-in for the host's booking file, travel data, PNR edition and toolbar button services: they hold the PNR
// and settings that the example or a test set up, and talk to the stand-in terminal.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Framework.Services
{
    public class BookingFileService : IBookingFileService
    {
        public BookingFile CurrentBookingFile { get; set; } = new BookingFile();

        /// <summary>Reads the booking open in the host again (the one the example or a test set, if any).</summary>
        public void RetrieveCurrentBookingFile() => CurrentBookingFile = PnrHelper.Instance.CurrentBookingFile ?? CurrentBookingFile;

        /// <summary>The booking's entries that match the pattern: its text literally, each [VARIABLE] standing for any text.</summary>
        public Dictionary<int, string> GetEntriesFromPattern(string pattern)
        {
            var regex = new Regex("^" + string.Join(".*", Regex.Split(pattern ?? string.Empty, @"\[[^\[\]]*\]").Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase);
            return CurrentBookingFile.Entries.Where(e => regex.IsMatch(e.Value)).ToDictionary(e => e.Key, e => e.Value);
        }
    }

    public class TraveldataService : ITraveldataService
    {
        public Gds CurrentGds { get; set; }

        public ReadOnlyCollection<string> SendTerminalCommand(string entry) =>
            HostTerminal.Send(entry).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList().AsReadOnly();
    }

    /// <summary>The host's delete entries for booking elements, as the example or a test configured them by element text.</summary>
    public class PnrEditionService : IPnrEditionService
    {
        public Dictionary<string, string> RemoveCommands { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string GetRemoveRemarksCommand(string remark, BookingFile bookingFile) =>
            remark != null && RemoveCommands.TryGetValue(remark, out string command) ? command : null;
    }

    /// <summary>Adds a button to the current terminal window's PNR toolbar.</summary>
    public class ToolbarButtonService : IToolbarButtonService
    {
        public void AddToolbarButton(object button) => UIHelper.Instance.CurrentSmartTerminalWindow.PnrCustomToolbar.Add(button);
    }
}
