// Stand-in for the host's booking-file (PNR) viewer helper.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.PNR
{
    public class PnrHelper
    {
        public static PnrHelper Instance { get; internal set; } = new PnrHelper();

        public PnrViewerControl CurrentPnrViewerControl { get; set; } = new PnrViewerControl();

        /// <summary>The booking file open in the current terminal (none until the example or a test sets one).</summary>
        public BookingFile CurrentBookingFile { get; set; }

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
