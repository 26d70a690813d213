// Stand-in for the host application's user settings.
namespace Fenvato.Smartpoint.Properties
{
    public class Settings
    {
        public static Settings Default { get; internal set; } = new Settings();

        /// <summary>The host books through its shared services instead of terminal entries.</summary>
        public bool UseSharedServices { get; set; }

        /// <summary>Fare shopping goes through the shared services too.</summary>
        public bool UseSharedServicesForFareShop { get; set; }
    }
}
