/*
 * Tests of the installer actions that rewrite settings: the skin, first-run defaults, the
 * marketplace flag and the preview renaming of config files. The constructor runs after
 * CustomActionTest's. It gives alice an application user.config and an AirAvailability one under
 * the registry's profiles folder, and gives bob a profile with no settings. Actions that walk
 * every profile therefore meet both cases.
 */
using System;
using System.IO;
using System.Linq;
using Fenvato.Smartpoint.WiX.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part003
{
    public class SettingsTests : CustomActionTest
    {
        private const string Section = "Fenvato.Smartpoint.Enterprise.Properties.Settings";

        /// <summary>
        /// These paths lie under the Users folder that the registry's ProfilesDirectory names, so
        /// actions that read every profile reach alice's files.
        /// </summary>
        private string AliceConfig => Path.Combine(Folder, "Users", "alice", "AppData", "Roaming", "Fenvato", "Fenvato.Smartpoint.Enterprise", "user.config");

        private string AirConfig => Path.Combine(Folder, "Users", "alice", "AppData", "Roaming", "Fenvato", "0100.00.AirAvailability", "user.config");

        public SettingsTests()
        {
            Dir("Users", "alice", "AppData", "Roaming", "Fenvato", "Fenvato.Smartpoint.Enterprise");
            Dir("Users", "alice", "AppData", "Roaming", "Fenvato", "0100.00.AirAvailability");
            Dir("Users", "bob", "Documents");
            // FirstRun and DisplayLoginWindow start as 'False' and EnableAnalytics starts empty,
            // so each rewrite by UpdateRoaming is visible.
            File.WriteAllText(AliceConfig, UserConfig(Section, ("Skin", "Classic.dll"), ("FirstRun", "False"), ("DisplayLoginWindow", "False"), ("EnableAnalytics", "")));
            File.WriteAllText(AirConfig, UserConfig("Fenvato.Smartpoint.Plugins.AirAvailability.Properties.Settings", ("EnablePaging", "False")));
        }

        [Fact]
        public void UpdateSkinSetsTheSkinForEveryUserAndInTheInstalledConfig()
        {
            string install = Dir("install");
            File.WriteAllText(Path.Combine(install, "Fenvato.Smartpoint.config"), UserConfig(Section, ("Skin", "Classic.dll")));
            var session = new Session();
            // The skin goes both to every user's config and to the installed
            // Fenvato.Smartpoint.config under LOCATION.
            session.CustomActionData["SKINNAME"] = "Fenvato.Smartpoint.Skin.MultiWindow.dll";
            session.CustomActionData["LOCATION"] = install;

            Assert.Equal(ActionResult.Success, UpdateSkinAction.UpdateSkin(session));

            Assert.Equal("Fenvato.Smartpoint.Skin.MultiWindow.dll", Setting(AliceConfig, "Skin"));
            Assert.Equal("Fenvato.Smartpoint.Skin.MultiWindow.dll", Setting(Path.Combine(install, "Fenvato.Smartpoint.config"), "Skin"));
        }

        [Fact]
        public void UpdateSkinFailsWithoutTheInstalledConfigButStillSetsTheUsersSkin()
        {
            var session = new Session();
            session.CustomActionData["LOCATION"] = Dir("install");

            // There is no SKINNAME and no installed config. The result is Failure, yet alice's
            // skin is still set to the MultiWindow skin, so the users' configs are written despite
            // the failure.
            Assert.Equal(ActionResult.Failure, UpdateSkinAction.SetDefaultSkinAction(session));

            Assert.Equal("Fenvato.Smartpoint.Skin.MultiWindow.dll", Setting(AliceConfig, "Skin"));
        }

        [Theory]
        [InlineData("1", "true")]
        [InlineData("0", "false")]
        [InlineData("", "false")]
        public void UpdateRoamingWritesFirstRunDefaultsOnlyWhereSettingsExist(string analytics, string expected)
        {
            var session = new Session();
            // '1' gives 'true'; '0' and an empty value both give 'false'.
            session.CustomActionData["ISANALYTICSENABLED"] = analytics;

            Assert.Equal(ActionResult.Success, UpdateSettings.UpdateRoaming(session));

            Assert.Equal(expected, Setting(AliceConfig, "EnableAnalytics"));
            // FirstRun is expected as 'true' and DisplayLoginWindow as 'True'; the case of the
            // written value differs between the two.
            Assert.Equal("true", Setting(AliceConfig, "FirstRun"));
            Assert.Equal("True", Setting(AliceConfig, "DisplayLoginWindow"));
            // A setting absent from the file is not added.
            Assert.Null(Setting(AliceConfig, "UseManagedCommunications"));
            // Other applications' configs in the same roaming folder are rewritten too, here
            // EnablePaging to 'true'.
            Assert.Equal("true", Setting(AirConfig, "EnablePaging"));
        }

        [Theory]
        [InlineData(true, "<setting name=\"MarketplaceEnabled\"><value>False</value></setting>", "False")]
        [InlineData(true, "<setting name=\"Other\"><value>True</value></setting>", null)]
        [InlineData(false, "<setting name=\"MarketplaceEnabled\"><value>False</value></setting>", null)]
        public void MarketplaceFlagIsTakenFromThePreviousInstallation(bool previousFound, string settingXml, string expected)
        {
            string previous = Dir("previous");
            File.WriteAllText(Path.Combine(previous, "Fenvato.Smartpoint.config"), $"<configuration><userSettings><{Section}>{settingXml}</{Section}></userSettings></configuration>");
            // An empty SPPATH stands for no previous installation found.
            var session = new Session { ["SPPATH"] = previousFound ? previous : string.Empty };

            Assert.Equal(ActionResult.Success, SetDefaultMarketplaceEnableAction.SetMarketplaceEnableProperty(session));

            // MARKETPLACEENABLED is set only when a previous install was found and its config has
            // a MarketplaceEnabled setting; otherwise the property stays absent and the expected
            // value is null.
            Assert.Equal(expected, session.Properties.TryGetValue("MARKETPLACEENABLED", out var value) ? value : null);
        }

        [Theory]
        [InlineData("True", new[] { "Fenvato.Smartpoint.config", "Other.exe.config", "Plugin.config" })]
        [InlineData("False", new[] { "Fenvato.Smartpoint.Preview.config", "Other.exe.config", "Plugin.Preview.config" })]
        public void ConfigFilesWithUserSettingsAreRenamedToPreviewAndRestoredOnUninstall(string uninstall, string[] expected)
        {
            string install = Dir("install");
            File.WriteAllText(Path.Combine(install, "Fenvato.Smartpoint.config"), UserConfig(Section, ("Skin", "Classic.dll")));
            File.WriteAllText(Path.Combine(install, "Plugin.Preview.config"), UserConfig(Section, ("Skin", "Classic.dll")));
            // This file has no userSettings section, so it is never renamed.
            File.WriteAllText(Path.Combine(install, "Other.exe.config"), "<configuration><appSettings /></configuration>");
            var session = new Session();
            session.CustomActionData["LOCATION"] = install;
            session.CustomActionData["UNINSTALL"] = uninstall;

            Assert.Equal(ActionResult.Success, RenameConfigFilesAction.RenameAllConfigFiles(session));
            // After renaming, the main config gains '.Preview', the file already named Preview is
            // kept, and Other.exe.config is left as it is.
            Assert.Equal(new[] { "Fenvato.Smartpoint.Preview.config", "Other.exe.config", "Plugin.Preview.config" }, Files(install));
            Assert.Equal(ActionResult.Success, RenameConfigFilesAction.RestoreAllRenamedFiles(session));
            // With UNINSTALL 'True', restoring drops '.Preview' from both files, including
            // Plugin.Preview.config, which had that name from the start. With 'False', the preview
            // names stay.
            Assert.Equal(expected, Files(install));
        }

        private static string[] Files(string folder)
        {
            // Ordinal order keeps the expected arrays independent of the current culture.
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }
    }
}
