// Stand-in for the host's booking file (PNR) helper: it answers with the booking file the example or a test set.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.PNR
{
    public class PnrHelper
    {
        public static PnrHelper Instance { get; internal set; } = new PnrHelper();

        /// <summary>The booking file open in the host; null when none is open.</summary>
        public BookingFile CurrentBookingFile { get; set; }

        /// <summary>The host retrieves the booking file again from the host system; here the one set is current.</summary>
        public BookingFile RefreshCurrentBookingFile() => CurrentBookingFile;

        public BookingFile RetrieveCurrentBookingFileInfo() => CurrentBookingFile;
    }
}
