// Stand-in for the host's booking-file (PNR) helper: the booking file open in the host (as the example or a test set it) and its viewer.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.PNR
{
    public class PnrHelper
    {
        public static PnrHelper Instance { get; internal set; } = new PnrHelper();

        public PnrViewerControl CurrentPnrViewerControl { get; set; } = new PnrViewerControl();

        public BookingFile CurrentBookingFile { get; set; } = new BookingFile();

        public BookingFile RefreshCurrentBookingFile() => CurrentBookingFile;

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
