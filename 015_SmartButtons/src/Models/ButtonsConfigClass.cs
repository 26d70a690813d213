/*
 * Holds the plugin's button settings: config file paths, colors, editor font size, column count,
 * login and remote-call details, and the triggers switch. The constructor fills in defaults and
 * takes both file paths from Plugin's static defaults. ShareSecurityCode stays null and
 * IsTriggersDisable stays false.
 */
namespace SmartButtons.Models
{
    public class ButtonsConfigClass
    {
        public string PersonalButtonsConfigFilePath { get; set; }
        public int EditorFontSize { get; set; }
        public string OfficeButtonColor { get; set; }
        public string PersonalButtonColor { get; set; }
        public string FontButtonColor { get; set; }
        public int ColumnNumbers { get; set; }
        public string Url { get; set; }
        public string Password { get; set; }
        public string Login { get; set; }
        public bool IsPasswordRequired { get; set; }
        public string TriggerConfigFilePath { get; set; }
        public bool IsTriggersDisable { get; set; }
        public string LatestVersionUrl { get; set; }
        public string AzureFunctionBaseUrl { get; set; }
        public string AzureFunctionAuthKey { get; set; }
        public string ShareSecurityCode { get; set; }
        public ButtonsConfigClass()
        {
            PersonalButtonsConfigFilePath = Plugin.DefaultPersonalConfigFilePath;
            TriggerConfigFilePath = Plugin.DefaultTriggersConfigFilePath;
            LatestVersionUrl = "";
            ColumnNumbers = 1;
            // Colors are kept as text. The office and personal defaults are hex strings, but the
            // font default is a named color, so any code that converts these values must accept
            // both forms.
            OfficeButtonColor = "#FF0D7A29";
            PersonalButtonColor = "#FF134F78";
            FontButtonColor = "AntiqueWhite";
            Url = string.Empty;
            Password = string.Empty;
            Login = string.Empty;
            IsPasswordRequired = false;
            EditorFontSize = 10;
            AzureFunctionBaseUrl = "";
            AzureFunctionAuthKey = "<AZURE_FUNCTION_AUTH_KEY>";
        }
    }
}
