using Fenvato.Smartpoint.HybridCommonModule.Interfaces;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Finds the environment the desktop is connected to.
  /// </summary>
  public interface ITasEnvironmentRetriever
  {
    string Retrieve(IUIHelperWrapper uiHelper);
  }
}
