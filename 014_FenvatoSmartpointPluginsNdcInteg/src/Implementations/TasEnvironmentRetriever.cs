using System;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
  /// <summary>
  /// Reads the environment the desktop is connected to (dev, qa1, prod …) from the host; blank when the host
  /// does not say or cannot be asked.
  /// </summary>
  internal class TasEnvironmentRetriever : ITasEnvironmentRetriever
  {
    public string Retrieve(IUIHelperWrapper uiHelper)
    {
      try
      {
        return uiHelper?.GetEnvironment()?.Trim() ?? string.Empty;
      }
      catch (Exception exception)
      {
        Tracing.LogError(exception, "An error occurred while retrieving the TAS environment");
        return string.Empty;
      }
    }
  }
}
