using System.Collections.ObjectModel;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Turns terminal entries and ad requests into searches.
  /// </summary>
  public interface IConversionHelperWrapper
  {
    Collection<AirAvailabilitySearch> GetRoutingObject(string command);

    Collection<AirAvailabilitySearch> GetRoutingObjectForAd(string request);
  }
}
