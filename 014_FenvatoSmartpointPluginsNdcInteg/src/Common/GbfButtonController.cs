/*
 * Adds a single GBF button, bound to a fresh view model, to the current PNR contextual toolbar
 * when a suitable booking is loaded.
 */
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
  using System.Linq;

  using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.ViewModels;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views;
  using Fenvato.TravelData;

  public class GbfButtonController
  {
    private readonly IPnrHelperWrapper _pnrHelperWrapper;

    public GbfButtonController(IPnrHelperWrapper pnrHelperWrapper, IUIHelperWrapper uiCommonWrapper)
    {
      this._pnrHelperWrapper = pnrHelperWrapper;
    }

    internal void ShowGbfToolbarButton()
    {
      var gbfToolbarButtonCollection = this._pnrHelperWrapper.GetCurrentPnrContextualToolbar();

      var gbfToolbarButtonViewModel = new GbfToolbarButtonViewModel();

      // Adds the button only if no GbfToolbarButton is already present, so repeated calls keep one
      // button.
      if (!gbfToolbarButtonCollection.Any(x => x is GbfToolbarButton))
      {
        var gbfToolbarButton = new GbfToolbarButton
        {
          DataContext = gbfToolbarButtonViewModel
        };

        gbfToolbarButtonCollection.Add(gbfToolbarButton);
      }
    }

    internal void ShowToolbarButton(BookingFile bookingFile)
    {
      // The button is shown for NDC bookings, NDC bookings without segments and GDS bookings; a
      // null booking or any other kind shows nothing.
      if (bookingFile is not null && ((bookingFile.IsNdcBooking() || bookingFile.IsNdcBookingNoSegments()) || bookingFile.IsGdsBooking()))
        this.ShowGbfToolbarButton();
    }
  }
}
