// Stand-in for the host's hybrid (web) plug-in module: how the browser window takes its title.
namespace Fenvato.Smartpoint.HybridCommonModule.Enums
{
    public enum BrowserTitleMode
    {
        BrowserTitle,
    }
}
