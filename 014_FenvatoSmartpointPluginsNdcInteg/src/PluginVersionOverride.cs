using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin
{
  internal static class PluginVersionOverride
  {
    public static string PluginVersion { get; set; }

    /// <summary>
    /// Desktop does not update Version when loading assembly.
    /// Updates the version based on the assembly metadata.
    /// </summary>
    internal static void UpdateWithAssemblyVersion(HostPlugin plugin)
    {
      // The version read from the assembly metadata is pushed into the plugin and cached for later
      // use by the companion parameters.
      string thisAssemblyVersion = plugin.GetType().GetAssemblyVersion();

      Update(plugin, thisAssemblyVersion);

      PluginVersion = thisAssemblyVersion;
    }

    internal static void Update(HostPlugin plugin, string version)
    {
      // Reflection is used because the Version property is set through its own setter on the
      // runtime type, not through a member this class can assign directly.
      plugin.GetType().GetProperty(nameof(plugin.Version)).SetValue(plugin, version);
    }
  }
}
