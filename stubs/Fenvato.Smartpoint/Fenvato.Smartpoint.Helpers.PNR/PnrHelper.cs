// Stand-in for the host's booking-file (PNR) helper: its viewer, and the booking file the example or a test set.
using Fenvato.Smartpoint.Common;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.PNR
{
    public class PnrHelper
    {
        public static PnrHelper Instance { get; internal set; } = new PnrHelper();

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
