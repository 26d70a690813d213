// Stand-in for the Hotel Retail library's domain values: test-provider modes, plug-in switch methods, providers.
namespace Fenvato.Core.Domain
{
    public enum TestProviderMode
    {
        Save,
        Load,
        LoadAds
    }

    public enum PluginSwitchMethod
    {
        TerminalCommand,
        HashCommand,
        SmartpointButton,
        GalileoDesktop
    }

    public enum ProviderType
    {
        HotelRetail
    }
}
