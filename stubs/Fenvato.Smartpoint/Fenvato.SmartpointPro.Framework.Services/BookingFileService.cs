// Stand-in for the host's booking file, travel data, ticket and PNR edition services: they hold the PNR and
// connection that the example or a test set up, and talk to the stand-in terminal.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.PNRBuilderCustomModel;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace Fenvato.SmartpointPro.Framework.Services
{
    public class BookingFileService : IBookingFileService
    {
        public BookingFile CurrentBookingFile { get; set; } = new BookingFile();
        public IEnumerable<Segment> AirSegments => Of(SegmentType.Air);
        public IEnumerable<Segment> HotelSegments => Of(SegmentType.Hotel);
        public IEnumerable<Segment> CarSegments => Of(SegmentType.Car);
        public IEnumerable<Segment> TurSegments => Of(SegmentType.Tur);
        public IEnumerable<Segment> SurSegments => Of(SegmentType.Sur);
        public int Refreshes { get; private set; }

        public void RefreshCurrentBookingFile() => Refreshes++;

        /// <summary>Reads the booking open in the host again (the one the example or a test set, if any).</summary>
        public void RetrieveCurrentBookingFile() => CurrentBookingFile = PnrHelper.Instance.CurrentBookingFile ?? CurrentBookingFile;

        /// <summary>The booking's entries that match the pattern: its text literally, each [VARIABLE] standing for any text.</summary>
        public Dictionary<int, string> GetEntriesFromPattern(string pattern)
        {
            var regex = new Regex("^" + string.Join(".*", Regex.Split(pattern ?? string.Empty, @"\[[^\[\]]*\]").Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase);
            return CurrentBookingFile.Entries.Where(e => regex.IsMatch(e.Value)).ToDictionary(e => e.Key, e => e.Value);
        }

        public string GetSnapshot(string command) => HostTerminal.Send(command);

        public string GetTextFromCompositeMarking(string marking, BookingFile bookingFile) =>
            bookingFile.Entries.Values.FirstOrDefault(e => e.StartsWith(marking ?? string.Empty, StringComparison.OrdinalIgnoreCase))?.Substring(marking?.Length ?? 0);

        private IEnumerable<Segment> Of(SegmentType type) => CurrentBookingFile.Segments.Where(s => s.SegmentType == type).ToList();
    }

    public class TraveldataService : ITraveldataService
    {
        public Gds CurrentGds { get; set; }
        public object CurrentFactory { get; } = new CommunicationFactory();

        public ReadOnlyCollection<string> SendTerminalCommand(string entry) =>
            HostTerminal.Send(entry).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList().AsReadOnly();

        public ReadOnlyCollection<string> SendTerminalCommandAndGetCompleteResponse(string entry) => SendTerminalCommand(entry);
    }

    public class TicketService : ITicketService
    {
        public List<TicketInfo> Tickets { get; } = new List<TicketInfo>();

        public List<TicketInfo> GetCurrentPnrTicketInfo() => new List<TicketInfo>(Tickets);
    }

    /// <summary>Builds the host's change entry for a booking line: "line@new text".</summary>
    public class PnrEditionService : IPnrEditionService
    {
        public string EditCommandInCurrentBookingFile(string existingEntry, string newEntry, int lineNumber) => $"{lineNumber}@{newEntry}";

        /// <summary>The host's delete entries for booking elements, as the example or a test configured them by element text.</summary>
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
