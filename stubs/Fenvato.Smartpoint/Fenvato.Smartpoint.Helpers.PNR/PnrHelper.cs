// Stand-in for the host's booking helper: the booking file the booking viewer shows (set by the host part),
// its contextual toolbar and the booking-displayed event.
using System;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.PNR
{
    public class PnrHelper
    {
        public static PnrHelper Instance { get; internal set; } = new PnrHelper();

        public event EventHandler<BookingFileDisplayedEventArgs> OnBookingFileDisplayed;

        public BookingFile CurrentBookingFile { get; set; } = new BookingFile { BookingFileContainsNoData = true };

        public string LastRecordLocator { get; set; }

        /// <summary>The buttons of the booking viewer's toolbar; typed dynamic so that no WPF type is named here.</summary>
        public ObservableCollection<dynamic> ContextualToolbar { get; } = new ObservableCollection<dynamic>();

        /// <summary>Reads the booking again from the host: the stand-in's booking is the one the host part set.</summary>
        public void RefreshCurrentBookingFile()
        {
        }
    }
}
