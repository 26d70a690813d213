/*
 * Tests of the installer's file actions, run against the temporary folder from CustomActionTest.
 * They cover marker files naming the installed programs, quick-command merging with relay
 * commands, removal of WebView2 files named in an unzip summary, and removal of each user's core
 * folder found through the registry's profiles directory. Each test builds its inputs as files
 * plus Session properties or CustomActionData, runs the action, and checks the result code and the
 * files left.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenvato.Smartpoint.WiX.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part003
{
    public class InstallFilesTests : CustomActionTest
    {
        private static readonly string[] Markers = { "SmartpointFolder", "SmartpointSplashFolder", "SmartpointPipeClient" };

        [Fact]
        public void MarkerFilesHoldTheInstalledExesAndPreviewFilesSitBesideReleaseOnes()
        {
            // Both paths end with a separator, so the expected marker contents are plain
            // concatenations such as install + 'Fenvato.Smartpoint.Startup.exe'.
            string swdir = Dir("swdir") + Path.DirectorySeparatorChar, install = Dir("install") + Path.DirectorySeparatorChar;
            var release = new Session { ["SWDIR"] = swdir, ["INSTALLLOCATION"] = install };
            var preview = new Session { ["SWDIR"] = swdir, ["INSTALLLOCATION"] = install, ["IsPreview"] = "True" };

            Assert.Equal(ActionResult.Success, CreateFilesInSWDir.CreateFilesSWDIR(release));
            Assert.Equal(ActionResult.Success, CreateFilesInSWDir.CreateFilesSWDIR(preview));
            // Removing with the preview session must take only the preview files, so the three
            // release markers written first are what the folder is expected to hold.
            Assert.Equal(ActionResult.Success, CreateFilesInSWDir.RemoveFilesSWDIR(preview));

            Assert.Equal(Markers.Select(m => m + ".txt").OrderBy(f => f), Directory.GetFiles(swdir).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(install + "Fenvato.Smartpoint.Startup.exe", File.ReadAllText(swdir + "SmartpointFolder.txt").TrimEnd());
            Assert.Equal(install + "Fenvato.SmartPointSplashMessage.exe", File.ReadAllText(swdir + "SmartpointSplashFolder.txt").TrimEnd());
            Assert.Equal(install + "Fenvato.Smartpoint.PipeClient.exe", File.ReadAllText(swdir + "SmartpointPipeClient.txt").TrimEnd());
        }

        [Theory]
        [InlineData("1", new[] { "Help", "Relay Queues", "Relay PNR", "Relay Ticket Exchange", "Relay Ticket Exchange", "My Command" })]
        [InlineData("2", new[] { "Help", "Relay Queues", "Relay BF", "My Command" })]
        public void RelaysAreAddedAndTheUsersBackedUpCommandsMergedBack(string relayType, string[] expected)
        {
            string previous = Dir("previous"), install = Dir("install") + Path.DirectorySeparatorChar;
            // The backup holds a user command and a 'Relay Queues' with its own pattern; the
            // installed file has only Help.
            Commands(Path.Combine(previous, "QuickCommandsTriggers.xml"), ("My Command", "#MINE"), ("Relay Queues", "#OLD"));
            Commands(install + "QuickCommandsTriggers.xml", ("Help", "#HELP"));
            var session = new Session { ["SPPATH"] = previous + Path.DirectorySeparatorChar };
            // Five relay flags are empty and three are '1'. The expected lists show that
            // SELECTEDRELAYTYPE '1' yields 'Relay PNR' and 'Relay Ticket Exchange' twice, where
            // '2' yields 'Relay BF'.
            foreach (var flag in new[] { "ISITINERARYCAPTURERELAY", "ISPROFILEEDITORRELAY", "ISPRINTRECOVERYRELAY", "ISCUSTOMCHECKRELAY", "ISESTATUSRELAY" })
            {
                session.CustomActionData[flag] = string.Empty;
            }
            foreach (var flag in new[] { "ISQUEUEMANAGERRELAY", "ISPNRTOPROFILERELAY", "ISTICKETEXCHANGERELAY" })
            {
                session.CustomActionData[flag] = "1";
            }
            session.CustomActionData["INSTALLLOCATION"] = install;
            session.CustomActionData["SELECTEDRELAYTYPE"] = relayType;

            // Backup runs first, so AddQuickCommands can merge the saved commands back; they end
            // up after Help and the relays.
            Assert.Equal(ActionResult.Success, QuickCommandsAction.BackupUserQuickCommands(session));
            Assert.Equal(ActionResult.Success, QuickCommandsAction.AddQuickCommands(session));

            var commands = XDocument.Load(install + "QuickCommandsTriggers.xml").Root.Elements("Command").ToList();
            Assert.Equal(expected, commands.Select(c => (string)c.Attribute("Name")));
            // The installed 'Relay Queues' keeps the new pattern, and the backup's copy with
            // '#OLD' is not added a second time.
            Assert.Equal("#QUEUES", commands.Single(c => (string)c.Attribute("Name") == "Relay Queues").Element("RegExp").Value);
            // No temporary copy may be left behind in the temp folder.
            Assert.False(File.Exists(Path.GetTempPath() + "QuickCommandsTriggers.xml.temp"));
        }

        [Fact]
        public void WebView2FilesListedInTheUnzipSummaryAreRemoved()
        {
            string location = Dir("install"), runtimes = Dir("install", "runtimes");
            File.WriteAllText(Path.Combine(runtimes, "loader.dll"), "");
            File.WriteAllText(Path.Combine(location, "WebView2.dll"), "");
            File.WriteAllText(Path.Combine(location, "Fenvato.Smartpoint.App.exe"), "");
            // The summary lists a file, a folder and a path that does not exist; its name is
            // WEBVIEWSDKZIP plus '.txt'.
            File.WriteAllLines(location + "/sdk.zip.txt", new[] { Path.Combine(location, "WebView2.dll"), runtimes, Path.Combine(location, "gone.dll") });
            var session = new Session();
            session.CustomActionData["LOCATION"] = location;
            session.CustomActionData["WEBVIEWSDKZIP"] = "sdk.zip";
            session.CustomActionData["WEBVIEWRUNTIMELOADERZIP"] = "loader.zip";

            Assert.Equal(ActionResult.Success, RemoveWebView2FilesAction.RemoveWebView2Files(session));

            // Only the app remains: the listed file, the listed folder with its contents and the
            // summary itself are gone, and the missing entry did not fail the action.
            Assert.Equal(new[] { Path.Combine(location, "Fenvato.Smartpoint.App.exe") }, Directory.GetFileSystemEntries(location));
        }

        [Fact]
        public void ARecordedCorePathNamingTheProfileItselfLeavesTheProfileInPlace()
        {
            // The core folder lies inside ann's profile, and the recorded CoreDir names the
            // profile folder itself.
            string profile = Dir("Users", "ann"), core = Dir("Users", "ann", "AppData", "Roaming", "Fenvato", "Smartpoint", "Core");
            File.WriteAllText(Path.Combine(profile, "keep.txt"), "");
            new XElement("InstallationData", new XElement("CoreDir", new XAttribute("value", profile + Path.DirectorySeparatorChar))).Save(Path.Combine(core, "InstallationData.xml"));

            Assert.Equal(ActionResult.Success, RemoveAllUserInstancesAction.RemoveAllUserInstances(new Session()));

            // The profile's own files survive although CoreDir points at it; only the core folder
            // is deleted.
            Assert.True(File.Exists(Path.Combine(profile, "keep.txt")));
            Assert.False(Directory.Exists(core));
        }

        private static void Commands(string file, params (string Name, string RegExp)[] commands)
        {
            // Writes QuickCommands XML: one Command per pair, with a Name attribute, Connection
            // 'Both' and the RegExp text.
            new XElement("QuickCommands", commands.Select(c => new XElement("Command", new XAttribute("Name", c.Name),
                new XElement("Connection", "Both"), new XElement("RegExp", c.RegExp)))).Save(file);
        }
    }
}
