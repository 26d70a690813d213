using SmartButtons.Models;

namespace SmartButtons.Classes
{
    /// <summary>
    /// The settings read from ApplicationConfig.xml, shared by every view.
    /// </summary>
    public static class SettingsStaticStorage
    {
        public static ButtonsConfigClass AllButtonsConfig { get; set; }

        /// <summary>The quick command that imports a shared script; {0} is the record id.</summary>
        public static string ShareDeepLinkFormat => "SBIMPORT:{0}";
    }
}
