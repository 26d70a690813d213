/*
 * Fixed text strings kept in one place so every caller shares the same spelling. Most name an area
 * or a failure: script import, sharing, share key validation, invalid file path, XML config
 * update, and share API requests. SmartButtons is the one entry that holds only the bare program
 * name.
 */
namespace SmartButtonsCommon
{
    public static class Constants
    {
        public const string SmartButtonCaution = "Fenvato Smart Buttons message";
        public const string SmartButtonPluginCaution = "Smart Buttons plugin";
        public const string SmartButtonScriptImportCaution = "Fenvato Smart Buttons - script import";
        public const string SmartButtonShareActionError = "Fenvato Smart Buttons - share action error";
        public const string SmartButtonShareKeyValidation = "Fenvato Smart Buttons - share key validation";
        public const string SmartButtonTextBoxCreationHelper = "Smart Buttons - TextBox creation helper";
        public const string SmartButtons = "Smart Buttons";
        public const string SmartButtonSharingError = "Fenvato Smart Buttons - sharing error";
        public const string SmartButtonInvalidFilePath = "Fenvato Smart Buttons - Invalid file path";
        public const string SmartButtonXmlButtonConfigUpdateFailed = "Fenvato Smart Buttons - XML buttons config update failed";
        public const string SmartButtonShareApiRequestFailed = "Fenvato Smart Buttons - share API request failed";
    }
}
