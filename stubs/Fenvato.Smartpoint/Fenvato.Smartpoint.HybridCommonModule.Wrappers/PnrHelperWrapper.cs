// Stand-in for the host's hybrid (web) plug-in module: the booking viewer, through the host's booking helper.
using System;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.HybridCommonModule.Wrappers
{
    public class PnrHelperWrapper : IPnrHelperWrapper
    {
        public void SubscribeOnBookingFileDisplayed(EventHandler<BookingFileDisplayedEventArgs> handler) => PnrHelper.Instance.OnBookingFileDisplayed += handler;

        public ObservableCollection<dynamic> GetCurrentPnrContextualToolbar() => PnrHelper.Instance.ContextualToolbar;

        public BookingFile GetCurrentBookingFile() => PnrHelper.Instance.CurrentBookingFile;

        public string GetCurrentRecordLocator() => PnrHelper.Instance.CurrentBookingFile?.RecordLocator;

        public void ResetLastPnrLocator() => PnrHelper.Instance.LastRecordLocator = null;

        public void RefreshPnrViewer() => PnrHelper.Instance.RefreshCurrentBookingFile();
    }
}
