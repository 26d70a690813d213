// Stand-in for the host's hybrid (web) plug-in module: facts about the desktop application.
namespace Fenvato.Smartpoint.HybridCommonModule.Interfaces
{
    public interface IInfoHelperWrapper
    {
        string GetSmartpointDesktopVersion();
    }
}
