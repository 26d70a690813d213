/*
 * Builds search-panel parameters from the current booking, a fare-shop routing or an ad routing
 * string, and checks fare responses for carriers on the reference-data NDC carrier list. Each
 * Populate method adds entries to the NdcParameters it receives and returns that same instance.
 * This lets calls be chained, as ReadySignal does with segments and then shop routing. The two
 * ShowMessage methods log a telemetry event before writing a fixed message to the terminal.
 */
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
  using System.Collections.ObjectModel;
  using System.Linq;

  using Autofac;

  using Fenvato.Smartpoint.Container;
  using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
  using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;
  using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;

  using Fenvato.TravelData;
  using Fenvato.TravelData.Search;
  public class NdcSegmentHelper
  {
    private readonly IPnrHelperWrapper _pnrHelperWrapper;
    private readonly IUIHelperWrapper _uiHelperWrapper;
    private readonly IReferenceDataHelperWrapper _referenceDataHelperWrapper;

    public NdcSegmentHelper(IPnrHelperWrapper pnrHelperWrapper, IReferenceDataHelperWrapper referenceDataHelperWrapper, IUIHelperWrapper uiCommonWrapper)
    {
      this._pnrHelperWrapper = pnrHelperWrapper;
      this._referenceDataHelperWrapper = referenceDataHelperWrapper;
      this._uiHelperWrapper = uiCommonWrapper;
    }

    public BookingFile GetCurrentBookingFileInfo()
    {
      return this._pnrHelperWrapper.GetCurrentBookingFile();
    }

    /// <summary>
    /// Display a message to the terminal when the agent pricing a booking with mixed NDC and GDS segments
    /// </summary>
    internal void ShowMessageOnPricing()
    {
      ApplicationsInsightsTraceListenerWrapper.TraceEvent(
        NonLocalizableTelemetryResources.NdcPricingWithMixedSegmentsTelemetry, Logging.TraceCustomEvent.EventType.Custom, NonLocalizableTelemetryResources.NdcTelemetryCategory, Settings.Default.BrowserId);

      _uiHelperWrapper.ShowMessageInTerminal(UnlocalizableResources.NdcPricingMessage);
    }

    /// <summary>
    /// We populate the data search panel with the NDC segment information of the current booking
    /// </summary>
    /// <returns>NdcParameters</returns>
    internal NdcParameters PopulateSearchFromSegments(
      NdcParameters ndcParameters)
    {
      // Assumes a booking is loaded; the result of GetCurrentBookingFile is used without a null
      // check.
      BookingFile bookingFile = this._pnrHelperWrapper.GetCurrentBookingFile();
      var ndcCarriers = this._referenceDataHelperWrapper.GetNdcCarrierList();

      // Keeps, in booking order, the air segments whose carrier code exactly equals an entry of
      // the NDC carrier list. With list [XX, YY] and segments on XX, ZZ, XX, two segments are
      // passed on.
      var ndcSegments = bookingFile.AirSegments.Where(o => ndcCarriers.Any(n => n == o.Carrier.Code)).ToList();

      ndcParameters.PopulateSearchPanelCollection(ndcSegments);

      return ndcParameters;
    }

    internal NdcParameters PopulateSearchFromShop(NdcParameters ndcParameters, Collection<AirAvailabilitySearch> routing)
    {
      // An empty routing leaves the parameters unchanged; a null routing makes Any throw.
      if (routing.Any())
      {
        ndcParameters.PopulateSearchPanelCollection(routing.ToList());
      }

      return ndcParameters;
    }

    internal NdcParameters PopulateSearchFromAdRequest(NdcParameters ndcParameters, string routing)
    {
      // A null or empty routing string skips the conversion and returns the parameters as given.
      if (!string.IsNullOrEmpty(routing))
      {
        var conversionHelper = SmartpointContainer.Instance.Resolve<IConversionHelperWrapper>();
        var routingCollection = conversionHelper.GetRoutingObjectForAd(routing);

        ndcParameters.PopulateSearchPanelCollection(routingCollection.ToList());
      }

      return ndcParameters;
    }

    /// <summary>
    /// Display a message to the terminal when the agent ticketing a booking with mixed NDC and GDS segments
    /// </summary>
    internal void ShowMessageOnTicketing()
    {
      ApplicationsInsightsTraceListenerWrapper.TraceEvent(
        NonLocalizableTelemetryResources.NdcTicketingWithMixedSegmentsTelemetry, Logging.TraceCustomEvent.EventType.Custom, NonLocalizableTelemetryResources.NdcTelemetryCategory, Settings.Default.BrowserId);

      this._uiHelperWrapper.ShowMessageInTerminal(UnlocalizableResources.NdcTicketingMessage);
    }

    /// <summary>
    /// whether ndc segments are valid
    /// </summary>
    internal bool ValidateNdcCarriers(Collection<LowCostFareResponse> lowCostFareResponse)
    {
      var ndcCarriers = this._referenceDataHelperWrapper.GetNdcCarrierList();

      // An empty carrier list yields false without looking at the responses.
      if (ndcCarriers.Any())
      {
        foreach (LowCostFareResponse fareResponse in lowCostFareResponse)
        {
          var segments = fareResponse.AllAirSegments;

          if (segments is not null)
          {
            // Returns from the first response whose AllAirSegments is not null, so later responses
            // are never examined. If that first response has no NDC carrier, the result is false
            // even when a later one does.
            return segments.Any(o => ndcCarriers.Any(n => n == o.Carrier.Code));
          }
        }
      }

      return false;
    }
  }
}
