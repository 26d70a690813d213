// Stand-in for the host's hybrid (web) plug-in module: the desktop application's version.
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;

namespace Fenvato.Smartpoint.HybridCommonModule.Wrappers
{
    public class InfoHelperWrapper : IInfoHelperWrapper
    {
        public string GetSmartpointDesktopVersion() => typeof(InfoHelperWrapper).Assembly.GetName().Version.ToString();
    }
}
