// Stand-in for the host's plug-in switch: a disabled plug-in gets no more host events.
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Helpers
{
    public class PluginDisablerHelper
    {
        public static PluginDisablerHelper Instance { get; } = new PluginDisablerHelper();

        public void EnablePlugin(HostPlugin plugin) => plugin.IsEnabled = true;

        public void DisablePlugin(HostPlugin plugin) => plugin.IsEnabled = false;
    }
}
