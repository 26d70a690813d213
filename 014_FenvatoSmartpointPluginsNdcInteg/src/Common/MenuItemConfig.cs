/*
 * Holds the settable properties of one menu entry: its name, header texts, route, and separator
 * and smart-menu flags.
 */
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
  public class MenuItemConfig
  {
    public string Name { get; set; }
    public string Header { get; set; }
    public string Route { get; set; }
    public string CloneHeader { get; set; }
    public bool IsSeparator { get; set; }
    public bool IsSmartMenu { get; set; }
  }
}
