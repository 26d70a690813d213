namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin {
    
    /// <summary>
    ///Represents a strongly typed application settings class.
    ///</summary>
    internal sealed partial class PluginSettings {
    }
}
