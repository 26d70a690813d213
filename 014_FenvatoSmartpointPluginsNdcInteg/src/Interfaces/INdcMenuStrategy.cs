using Fenvato.Smartpoint.Controls;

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
