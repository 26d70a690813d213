// Stand-in for the host's booking-file (PNR) viewer helper: the booking file the example or a test set
// (null when none is open), its contextual toolbar, the booking-displayed event and the viewer control.
using System;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.Smartpoint.Common;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.PNR
{
    public class PnrHelper
    {
        public static PnrHelper Instance { get; internal set; } = new PnrHelper();

        public event EventHandler<BookingFileDisplayedEventArgs> OnBookingFileDisplayed;

        public string LastRecordLocator { get; set; }

        /// <summary>The buttons of the booking viewer's toolbar; typed dynamic so that no WPF type is named here.</summary>
        public ObservableCollection<dynamic> ContextualToolbar { get; } = new ObservableCollection<dynamic>();

        public PnrViewerControl CurrentPnrViewerControl { get; set; } = new PnrViewerControl();

        /// <summary>The booking file open in the host; null when none is open.</summary>
        public BookingFile CurrentBookingFile { get; set; }

        /// <summary>The host retrieves the booking file again from the host system; here the one set is current.</summary>
        public BookingFile RefreshCurrentBookingFile() => CurrentBookingFile;

        public BookingFile RetrieveCurrentBookingFile() => CurrentBookingFile;

        public BookingFile RetrieveCurrentBookingFile(Connection connection) => CurrentBookingFile;

        public BookingFile RetrieveCurrentBookingFileInfo() => CurrentBookingFile;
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
