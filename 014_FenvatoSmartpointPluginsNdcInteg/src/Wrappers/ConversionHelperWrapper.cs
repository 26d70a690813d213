using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Autofac;
using Logging = Fenvato.Logging;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using CrypticConverter = Fenvato.CrypticConverter;
using Helpers = Fenvato.Smartpoint.Helpers;
using TravelData = Fenvato.TravelData;
using TravelDataSearch = Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Wrappers
{
  /// <summary>
  /// Helpers for conversion functions.
  /// </summary>
  public class ConversionHelperWrapper : IConversionHelperWrapper
  {
    /// <summary>
    /// PNR helper wrapper to get current booking file segments.
    /// </summary>
    private readonly IPnrHelperWrapper _pnrHelperWrapper;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConversionHelperWrapper" /> class.
    /// </summary>
    /// <param name="pnrHelperWrapper">PNR helper wrapper to get current booking file segments.</param>
    public ConversionHelperWrapper(IPnrHelperWrapper pnrHelperWrapper)
    {
      _pnrHelperWrapper = pnrHelperWrapper;
    }

    /// <summary>
    /// Shop, Air and Price.
    /// </summary>
    /// <param name="command">User command.</param>
    /// <returns>Collection of air availability searches.</returns>
    public Collection<TravelDataSearch.AirAvailabilitySearch> GetRoutingObject(string command)
    {
      Collection<TravelDataSearch.AirAvailabilitySearch> airAvailabilitySearches = new Collection<TravelDataSearch.AirAvailabilitySearch>();
      CrypticConverter::ConversionFactory factory = new CrypticConverter::GalileoFactory();

      // Routing is only extracted while the terminal is in fare shop mode; otherwise an empty
      // collection is returned.
      if (Container.SmartpointContainer.Instance.Resolve<IUIHelperWrapper>().IsFareShop())
      {
        try
        {
          Collection<TravelData::AirSegment> airSegments;
          // The current booking file is passed so the converter can resolve the shop entry against
          // existing segments.
          TravelDataSearch::LowCostFareSearch lowCostFareSearch = factory.GetLowFareSearch(command, this._pnrHelperWrapper.GetCurrentBookingFile(), out airSegments);

          // A parsed search with no routing leaves the empty collection in place, so callers never
          // receive null.
          if (lowCostFareSearch != null && lowCostFareSearch.Routing.Any())
          {
            airAvailabilitySearches = lowCostFareSearch.Routing;
          }
        }
        catch (System.Exception ex)
        {
          // Parse failures are logged and sent to telemetry, and the method then returns the empty
          // collection instead of throwing.
          Helpers::Tracing.LogError(ex, "Error parsing fare shop command for routing object.");

          ApplicationsInsightsTraceListenerWrapper.TraceErrorEvent(
            "An error occurred while parsing the fare shop command.",
            Logging::TraceCustomEvent.EventType.Error,
            NonLocalizableTelemetryResources.NdcFlightSearchTelemetry,
            Settings.Default.BrowserId,
            ex.Message);
        }
      }

      return airAvailabilitySearches;
    }

    /// <summary>
    /// Returns parsed AD string.
    /// </summary>
    /// <param name="request">User request.</param>
    /// <returns>Collection of air availability searches.</returns>
    public Collection<TravelDataSearch.AirAvailabilitySearch> GetRoutingObjectForAd(string request)
    {
      // Each slash-separated part is one leg, for example "AB12JUNLHRJFK/AB20JUNJFKLHR" gives two
      // searches.
      var routings = request.Split('/');
      var ret = new Collection<TravelDataSearch.AirAvailabilitySearch>();

      foreach (var routing in routings)
      {
        // A leg must be exactly two letters, two digits, three letters, then two three-letter
        // codes; anything else is skipped without error.
        var pattern = @"^(?<Airline>[A-Z]{2})(?<Date>\d{2})(?<Month>[A-Z]{3})(?<Origin>[A-Z]{3})(?<Destination>[A-Z]{3})$";
        var regex = new Regex(pattern);
        var match = regex.Match(routing);

        if (match.Success)
        {
          var airline = match.Groups["Airline"].Value;
          // Day and month are joined, as in "12JUN", and parsed with the invariant culture; a date
          // already past this year moves to next year.
          var dateMonth = match.Groups["Date"].Value + match.Groups["Month"].Value;
          var destination = match.Groups["Destination"].Value;
          var origin = match.Groups["Origin"].Value;

          // ParseExact throws a FormatException for a day that does not exist in that
          // month, which is not caught here.
          var date = System.DateTime.ParseExact(dateMonth, "ddMMM", System.Globalization.CultureInfo.InvariantCulture);
          if (date < System.DateTime.Today)
          {
            date = date.AddYears(1);
          }

          var airavail = new TravelDataSearch.AirAvailabilitySearch(origin, destination, date)
          {
            SpecificAirline = new TravelData::AirVendor(airline),
          };

          ret.Add(airavail);
        }
      }

      return ret;
    }
  }
}
