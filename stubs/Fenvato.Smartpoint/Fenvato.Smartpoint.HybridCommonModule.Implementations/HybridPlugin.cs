// Stand-in for the host's hybrid (web) plug-in module: fetches a hybrid plug-in's web content before its
// window opens; the plain host has no web content to fetch.
using Fenvato.Smartpoint.Helpers;

namespace Fenvato.Smartpoint.HybridCommonModule.Implementations
{
    public class HybridPlugin
    {
        public static HybridPlugin Create() => new HybridPlugin();

        public void Download() => Tracing.LogInformation("hybrid plug-in content: nothing to download");
    }
}
