/*
 * Adds and removes the plugin's toolbar buttons in the host UI: a status button on the current PNR
 * contextual toolbar, a button on the side command toolbar and one on the header toolbar. Each
 * Show method looks in the collection the wrapper returns for a button of its own view type. It
 * adds one bound to the given view model only when none is there, so repeated calls leave a single
 * button. Each Hide method removes the first button of its type. ChangeNdcToolbarButton works out
 * the booking status and passes it to ShowNdcToolbarButton.
 */
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
  using System.Linq;

  using Autofac;

  using Fenvato.Smartpoint.Container;
  using Fenvato.Smartpoint.Controls;
  using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Enums;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.ViewModels;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views;
  using Fenvato.TravelData;

  public class ButtonController
  {
    private readonly IPnrHelperWrapper _pnrHelperWrapper;
    private readonly IUIHelperWrapper _uiHelperWrapper;

    public ButtonController(IPnrHelperWrapper pnrHelperWrapper, IUIHelperWrapper uiCommonWrapper)
    {
      this._pnrHelperWrapper = pnrHelperWrapper;
      this._uiHelperWrapper = uiCommonWrapper;
    }

    public void ShowNdcToolbarButton(NdcToolbarButtonViewModel ndcToolbarButtonViewModel)
    {
      var ndcToolbarButtonCollection = this._pnrHelperWrapper.GetCurrentPnrContextualToolbar();

      // When a button already exists, its DataContext is left as it was, so a new view model
      // passed here does not update the status shown.
      if (!ndcToolbarButtonCollection.Any(x => x is NdcToolbarButton))
      {
        var ndcToolbarButton = new NdcToolbarButton
        {
          DataContext = ndcToolbarButtonViewModel
        };

        ndcToolbarButtonCollection.Add(ndcToolbarButton);
      }
    }

    public void HideNdcSideToolbarButton()
    {
      var sideToolbarButtonCollection = this._uiHelperWrapper.GetCommandToolbar();

      // Only the first matching button is removed. Any is checked first, so Remove is never called
      // with a null result from FirstOrDefault.
      if (sideToolbarButtonCollection.Any(a => a is NdcCommandToolbarButton))
      {
        var buttonToRemove = sideToolbarButtonCollection.FirstOrDefault(a => a is NdcCommandToolbarButton);
        sideToolbarButtonCollection.Remove(buttonToRemove);
      }
    }

    public void ShowNdcSideToolbarButton(NdcCommandToolbarButtonViewModel ndcCommandToolbarButtonViewModel)
    {
      var sideToolbarButtonCollection = this._uiHelperWrapper.GetCommandToolbar();

      if (!sideToolbarButtonCollection.Any(x => x is NdcCommandToolbarButton))
      {
        var ndcSideToolbarButton = new NdcCommandToolbarButton
        {
          DataContext = ndcCommandToolbarButtonViewModel
        };

        sideToolbarButtonCollection.Add(ndcSideToolbarButton);
      }
    }

    public void HideNdcHeaderToolbarButton()
    {
      var headerToolbarButtonCollection = this._uiHelperWrapper.GetHeaderToolbar();

      if (headerToolbarButtonCollection.Any(a => a is NdcSmartTileViewButton))
      {
        var buttonToRemove = headerToolbarButtonCollection.FirstOrDefault(a => a is NdcSmartTileViewButton);
        headerToolbarButtonCollection.Remove(buttonToRemove);
      }
    }

    public void ShowNdcHeaderToolbarButton(NdcSmartTileViewButtonViewModel ndcSmartTileViewButtonViewModel)
    {
      var headerToolbarButtonCollection = this._uiHelperWrapper.GetHeaderToolbar();

      if (!headerToolbarButtonCollection.Any(x => x is NdcSmartTileViewButton))
      {
        var ndcSmartTileViewButton = new NdcSmartTileViewButton
        {
          DataContext = ndcSmartTileViewButtonViewModel
        };

        headerToolbarButtonCollection.Add(ndcSmartTileViewButton);
      }
    }

    /// <summary>
    /// Shows the NDC toolbar button with the status of the booking
    /// when the BookingFile is an NDC booking or an NDC booking without segments
    /// </summary>
    /// <param name="bookingFile"></param>
    internal void ChangeNdcToolbarButton(BookingFile bookingFile)
    {
      // A null booking, or one that is neither kind of NDC booking, adds nothing and also removes
      // no button already shown.
      if (bookingFile is not null && (bookingFile.IsNdcBooking() || bookingFile.IsNdcBookingNoSegments()))
      {
        var ndcToolbarButtonViewModel = new NdcToolbarButtonViewModel();

        // No segments takes precedence. Otherwise the status is Invalid unless IsValidNdcBooking
        // reports at least AllContainedInNdc, in which case the ticketing check supplies it. This
        // comparison relies on the declared numeric order of NdcSegmentStatus.
        if (bookingFile.IsNdcBookingNoSegments())
        {
          ndcToolbarButtonViewModel.Status = NdcBookingStatus.NoSegments;
        }
        else
        {
          var ndcSegmentStatus = bookingFile.IsValidNdcBooking();
          ndcToolbarButtonViewModel.Status = ndcSegmentStatus >= NdcSegmentStatus.AllContainedInNdc
              ? bookingFile.IsNdcBookingTicketed()
              : NdcBookingStatus.Invalid;
        }

        // The button is added through the container-resolved ButtonController rather than through
        // this instance.
        SmartpointContainer.Instance.Resolve<ButtonController>().ShowNdcToolbarButton(ndcToolbarButtonViewModel);
      }
    }
  }
}
