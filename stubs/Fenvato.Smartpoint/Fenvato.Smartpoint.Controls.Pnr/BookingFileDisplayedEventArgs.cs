// Stand-in for the host's event arguments of a booking file shown in the booking viewer.
using System;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Controls.Pnr
{
    public class BookingFileDisplayedEventArgs : EventArgs
    {
        public BookingFile BookingFile { get; set; }
    }
}
