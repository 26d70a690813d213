// Stand-in for the host's hybrid (web) plug-in module: the factory of a hybrid plug-in's wrappers.
namespace Fenvato.Smartpoint.HybridCommonModule.Interfaces
{
    public interface IHybridPluginFactory
    {
        IBrowserHelperWrapper BrowserHelperWrapper();

        IPnrHelperWrapper PnrHelperWrapper();

        IUIHelperWrapper UIHelperWrapper();

        IEnvHelperWrapper EnvHelperWrapper();
    }
}
