// Stand-in for the host's booking file, travel data, PNR edition and toolbar button service contracts.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Framework.Interfaces
{
    public interface IBookingFileService
    {
        BookingFile CurrentBookingFile { get; }
        void RetrieveCurrentBookingFile();
        Dictionary<int, string> GetEntriesFromPattern(string pattern);
    }

    public interface ITraveldataService
    {
        Gds CurrentGds { get; }
        ReadOnlyCollection<string> SendTerminalCommand(string entry);
    }

    public interface IPnrEditionService
    {
        string GetRemoveRemarksCommand(string remark, BookingFile bookingFile);
    }

    public interface IToolbarButtonService
    {
        void AddToolbarButton(object button);
    }
}
