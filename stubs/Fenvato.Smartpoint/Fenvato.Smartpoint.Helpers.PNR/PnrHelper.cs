// Stand-in for the host's PNR helper: the booking file the host has open (given by the example or a test),
// read through the terminal connection, and the events raised when the host displays one.
using System;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Helpers.PNR
{
    public class PnrCore
    {
        public BookingFile CurrentPnr => UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.CurrentBookingFile;
    }

    public class PnrHelper
    {
        public static PnrHelper Instance { get; internal set; } = new PnrHelper();

        public event EventHandler<BookingFileDisplayedEventArgs> OnBookingFileDisplayed;

        public event EventHandler<BookingFileDisplayedEventArgs> OnBookingFileDisplaying;

        public PnrCore Core { get; } = new PnrCore();

        public PnrViewerControl CurrentPnrViewerControl => UIHelper.Instance.CurrentPnrViewerControl;

        public BookingFile RetrieveCurrentBookingFileInfo() => UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.RetrieveCurrentBookingFile();

        public BookingFile RetrieveCurrentBookingFile(TerminalConnection connection) => connection.CommunicationFactory.RetrieveCurrentBookingFile();

        public BookingFile GetCurrentBookingFile(TerminalConnection connection) => connection.CommunicationFactory.CurrentBookingFile;

        public BookingFile RefreshCurrentBookingFile(TerminalConnection connection) => RetrieveCurrentBookingFile(connection);

        /// <summary>The host displays a booking file: it is the current one from now on.</summary>
        public void RaiseBookingFileDisplayed(BookingFile bookingFile)
        {
            var args = new BookingFileDisplayedEventArgs { BookingFile = bookingFile };
            StandInHost.Raise(OnBookingFileDisplaying, this, args);
            UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.CurrentBookingFile = bookingFile;
            StandInHost.Raise(OnBookingFileDisplayed, this, args);
        }
    }
}
