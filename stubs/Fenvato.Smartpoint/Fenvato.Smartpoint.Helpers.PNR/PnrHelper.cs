// Stand-in for the host's PNR helper: the booking file currently open in the host, as the example or a test set it.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.PNR
{
    public class PnrHelper
    {
        public static PnrHelper Instance { get; internal set; } = new PnrHelper();

        public BookingFile CurrentBookingFile { get; set; } = new BookingFile();

        public BookingFile RefreshCurrentBookingFile() => CurrentBookingFile;

        public BookingFile RetrieveCurrentBookingFileInfo() => CurrentBookingFile;
    }
}
