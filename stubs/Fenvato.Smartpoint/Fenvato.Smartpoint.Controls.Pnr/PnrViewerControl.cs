// Stand-in for the host's PNR viewer: the booking file it shows, and the event raised when one is displayed.
using System;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Controls.Pnr
{
    public class BookingFileDisplayedEventArgs : EventArgs
    {
        public BookingFile BookingFile { get; set; }
    }

    public class PnrViewerControl
    {
        public BookingFile BookingFile { get; set; }
    }
}
