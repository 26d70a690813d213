// Stand-in for the policy highlighting settings of the agency (set by the example or a test).
namespace Fenvato.Smartpoint.Enterprise.Highlighting.Properties
{
    public class Settings
    {
        public static Settings Default { get; internal set; } = new Settings();

        public string AgencyName { get; set; } = string.Empty;

        public string ProviderCode { get; set; } = string.Empty;
    }
}
