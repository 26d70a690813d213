// Stand-in for the host's booking-file (PNR) viewer helper: the booking file the viewer shows (set by the host
// part), its contextual toolbar, the booking-displayed event and the viewer control.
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

        public PnrViewerControl CurrentPnrViewerControl { get; set; } = new PnrViewerControl();

        /// <summary>Reads the booking again from the host: the stand-in's booking is the one the host part set.</summary>
        public void RefreshCurrentBookingFile()
        {
        }
    }

    /// <summary>The booking-file viewer beside the terminal, with its agent alerts panel.</summary>
    public class PnrViewerControl
    {
        public bool AgentAlertControlIsChecked { get; set; }

        public AgentAlertsPanel AgentAlerts { get; } = new AgentAlertsPanel();
    }

    public class AgentAlertsPanel
    {
        public object DataContext { get; set; }
    }
}
