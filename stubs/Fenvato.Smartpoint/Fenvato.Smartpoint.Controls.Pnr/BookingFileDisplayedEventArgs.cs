// Stand-in for the host's PNR viewer event: a booking file is (being) displayed.
using System;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Controls.Pnr
{
    public class BookingFileDisplayedEventArgs : EventArgs
    {
        public BookingFile BookingFile { get; set; }
    }
}
