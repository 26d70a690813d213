using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces
{
  /// <summary>
  /// Builds the search menu of a terminal control.
  /// </summary>
  public interface INdcMenuStrategy
  {
    void CreateMenu(SmartpointUserControl smartpointUserControl);
  }
}
