// Stand-in for the host's hybrid (web) plug-in module: the booking viewer as hybrid plug-ins see it.
using System;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.HybridCommonModule.Interfaces
{
    public interface IPnrHelperWrapper
    {
        void SubscribeOnBookingFileDisplayed(EventHandler<BookingFileDisplayedEventArgs> handler);

        /// <summary>The booking viewer's toolbar buttons (typed dynamic so that no WPF type is named here).</summary>
        ObservableCollection<dynamic> GetCurrentPnrContextualToolbar();

        BookingFile GetCurrentBookingFile();

        string GetCurrentRecordLocator();

        void ResetLastPnrLocator();

        void RefreshPnrViewer();
    }
}
