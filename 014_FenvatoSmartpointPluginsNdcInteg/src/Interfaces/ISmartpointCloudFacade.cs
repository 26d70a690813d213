using System.Collections.Generic;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Feature checks, banners and launches of the cloud web app for a launch source.
  /// </summary>
  public interface ISmartpointCloudFacade
  {
    bool IsFeatureEnabled(Dictionary<string, object> parameters);

    Dictionary<string, object> TryLaunch(Dictionary<string, object> parameters);

    Dictionary<string, object> TryAddBanner(Dictionary<string, object> parameters);
  }
}
