// Stand-in for the host's hybrid (web) plug-in module: makes one plug-in's wrappers around the host's helpers.
using Fenvato.Smartpoint.HybridCommonModule.Enums;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;

namespace Fenvato.Smartpoint.HybridCommonModule.Implementations
{
    public class HybridPluginFactory : IHybridPluginFactory
    {
        private readonly UIHelperWrapper uiHelperWrapper = new UIHelperWrapper();

        private HybridPluginFactory(string browserId)
        {
            BrowserId = browserId;
        }

        public string BrowserId { get; }

        public static IHybridPluginFactory Create(BrowserTitleMode titleMode, string browserId) => new HybridPluginFactory(browserId);

        public IBrowserHelperWrapper BrowserHelperWrapper() => new BrowserHelperWrapper(uiHelperWrapper);

        public IPnrHelperWrapper PnrHelperWrapper() => new PnrHelperWrapper();

        public IUIHelperWrapper UIHelperWrapper() => uiHelperWrapper;

        public IEnvHelperWrapper EnvHelperWrapper() => new EnvHelperWrapper();
    }
}
