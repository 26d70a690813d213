// Stand-in for the host's booking-file-displayed and record-locator-changed event arguments.
using System;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Utils.Events
{
    public class BookingFileDisplayedEventArgs : EventArgs
    {
        public BookingFile BookingFile { get; set; }
    }

    public class RecordLocatorEventArgs : EventArgs
    {
        public string RecordLocator { get; set; }
    }
}
