// Stand-in for the host's booking file, travel data, ticket, PNR edition and toolbar button service contracts.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.PNRBuilderCustomModel;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Framework.Interfaces
{
    public interface IBookingFileService
    {
        BookingFile CurrentBookingFile { get; }
        IEnumerable<Segment> AirSegments { get; }
        IEnumerable<Segment> HotelSegments { get; }
        IEnumerable<Segment> CarSegments { get; }
        IEnumerable<Segment> TurSegments { get; }
        IEnumerable<Segment> SurSegments { get; }
        void RefreshCurrentBookingFile();
        void RetrieveCurrentBookingFile();
        Dictionary<int, string> GetEntriesFromPattern(string pattern);
        string GetSnapshot(string command);
        string GetTextFromCompositeMarking(string marking, BookingFile bookingFile);
    }

    public interface ITraveldataService
    {
        Gds CurrentGds { get; }
        object CurrentFactory { get; }
        ReadOnlyCollection<string> SendTerminalCommand(string entry);
        ReadOnlyCollection<string> SendTerminalCommandAndGetCompleteResponse(string entry);
    }

    public interface ITicketService
    {
        List<TicketInfo> GetCurrentPnrTicketInfo();
    }

    public interface IPnrEditionService
    {
        string EditCommandInCurrentBookingFile(string existingEntry, string newEntry, int lineNumber);
        string GetRemoveRemarksCommand(string remark, BookingFile bookingFile);
    }

    public interface IToolbarButtonService
    {
        void AddToolbarButton(object button);
    }
}
