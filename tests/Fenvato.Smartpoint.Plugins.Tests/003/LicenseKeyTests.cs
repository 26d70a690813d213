/*
 * Tests of the license-key custom action. The key comes from the LICENSEKEY property if set, else
 * from a key saved in the user's user.config, else from the previous install's key, else from the
 * encrypted global key. The chosen key is written back to LICENSEKEY. With no key at all, the
 * action fails with one error message and sets no key.
 */
using System;
using System.IO;
using Fenvato.Smartpoint.WiX.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part003
{
    public class LicenseKeyTests : CustomActionTest
    {
        [Theory]
        [InlineData("CMD-KEY", "PREV-KEY", null, "CMD-KEY")]
        [InlineData("", "PREV-KEY", null, "PREV-KEY")]
        [InlineData("", "PREV-KEY", "USER-KEY", "USER-KEY")]
        [InlineData("", "GLOBAL-KEY", null, "GLOBAL-KEY")]
        [InlineData("", "", null, "GLOBAL-KEY")]
        public void CommandLineKeyWinsThenTheUsersPreviousKeyThenTheGlobalKey(string licenseKey, string previousKey, string userConfigKey, string expected)
        {
            // This is where the code under test looks for the saved user key; ApplicationData
            // points into the test folder.
            string userConfig = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenvato\\Fenvato.Smartpoint.Enterprise\\user.config");
            if (userConfigKey != null)
            {
                // On Windows one file. Under Mono the backslashes stay in the name for File.Exists and Save,
                // while XmlDocument.Load reads the path as a URI with slashes: the file is put at both.
                string content = UserConfig("Fenvato.Smartpoint.Enterprise.Properties.Settings", ("OverridedLicenseKey", userConfigKey));
                File.WriteAllText(Path.Combine(Dir("appdata", "Fenvato", "Fenvato.Smartpoint.Enterprise"), "user.config"), content);
                File.WriteAllText(userConfig, content);
            }
            // The global key is stored encrypted and expected back in plain text, so the action
            // decrypts it.
            var session = new Session { ["LICENSEKEY"] = licenseKey, ["PREVIOUSLICENSEKEY"] = previousKey, ["GLOBALLICENSEKEY"] = CryptoHelper.EncryptPlainTextToCipherText("GLOBAL-KEY") };

            Assert.Equal(ActionResult.Success, LicenseKeyChecker.ValidateLicenseKey(session));

            Assert.Equal(expected, session["LICENSEKEY"]);
            // Once used, the saved user key is cleared to an empty value.
            Assert.True(userConfigKey == null || Setting(userConfig, "OverridedLicenseKey") == string.Empty);
        }

        [Fact]
        public void WithoutAnyKeyTheActionFailsAndSetsNone()
        {
            var session = new Session();

            Assert.Equal(ActionResult.Failure, LicenseKeyChecker.ValidateLicenseKey(session));

            Assert.False(session.Properties.ContainsKey("LICENSEKEY"));
            Assert.Equal(InstallMessage.Error, Assert.Single(session.Messages).Key);
        }
    }
}
