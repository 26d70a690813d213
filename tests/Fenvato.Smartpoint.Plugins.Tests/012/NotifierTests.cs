/*
 * Drives the NOTIFYEVENT command of the plug-in assembly that holds Plugin through the host, and
 * checks the XML history file that the command writes. The constructor resets the host and points
 * the local app-data folder at a new temporary folder, so each test starts with no history file.
 * StartNotifier must run before any command, and it optionally grants the product first. Notify
 * builds the four-key parameter set that the command reads, and Saved loads the stored Source
 * elements back for the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part012
{
    public class NotifierTests
    {
        /// <summary>
        /// Full path of Notifiers.xml in this test's own folder; the plug-in writes there because
        /// LocalAppDataFolder is set to that folder.
        /// </summary>
        private readonly string historyFile;

        public NotifierTests()
        {
            StandInHost.Reset();
            // A GUID-named folder per test keeps tests from reading a history file left by another
            // test.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "notifier-" + Guid.NewGuid().ToString("N")));
            UIHelper.Instance.LocalAppDataFolder = folder;
            historyFile = Path.Combine(folder.FullName, "Notifiers.xml");
        }

        private void StartNotifier(bool authorized)
        {
            // Without this product entry nothing is kept, as
            // NotifyEventKeepsNothingWhenNoProductIsAuthorized expects.
            if (authorized) TenantHelper.Instance.AuthorizedProducts.Add("SmartpointPro");
            StandInHost.LoadPlugins(new[] { typeof(Plugin).Assembly });
            StandInHost.Start();
        }

        /// <summary>
        /// TimeStamp has a default in one text format; the first test passes a second format as
        /// well, to show that both are accepted.
        /// </summary>
        private static Dictionary<string, object> Notify(string message, string timeStamp = "2024-03-05T14:30:00") =>
            new Dictionary<string, object> { { "Source", "Pricing" }, { "Message", message }, { "Type", "WARNING" }, { "TimeStamp", timeStamp } };

        /// <summary>
        /// XDocument.Load throws when the file is missing, so the test that expects no file checks
        /// File.Exists instead of calling Saved.
        /// </summary>
        private XElement[] Saved() => XDocument.Load(historyFile).Root.Elements("Source").ToArray();

        [Fact]
        public void NotifyEventAppendsEachNotificationToTheHistoryFile()
        {
            StartNotifier(authorized: true);

            CoreHelper.Instance.InvokePluginCommand("NOTIFYEVENT", Notify("fare changed"));
            CoreHelper.Instance.InvokePluginCommand("NOTIFYEVENT", Notify("seat lost", "03/05/2024 15:00"));

            var saved = Saved();
            Assert.Equal(new[] { "fare changed", "seat lost" }, saved.Select(s => s.Element("Message").Value));
            Assert.Equal("Pricing", saved[0].Attribute("Name").Value);
            Assert.Equal("WARNING", saved[0].Element("Type").Value);
            // The stored timestamp parses back to the same moment, even though it was given in a
            // different text format from the first entry.
            Assert.Equal(new DateTime(2024, 3, 5, 15, 0, 0), DateTime.Parse(saved[1].Element("TimeStamp").Value));
        }

        [Fact]
        public void NotifyEventKeepsNothingWhenNoProductIsAuthorized()
        {
            StartNotifier(authorized: false);

            CoreHelper.Instance.InvokePluginCommand("NOTIFYEVENT", Notify("fare changed"));

            Assert.False(File.Exists(historyFile));
        }

        [Theory]
        [InlineData("Source")]
        [InlineData("Message")]
        [InlineData("Type")]
        [InlineData("TimeStamp")]
        public void NotifyEventNeedsAllFourKeys(string missing)
        {
            StartNotifier(authorized: true);
            var parameters = Notify("fare changed");
            parameters.Remove(missing);

            // The handler's KeyNotFoundException arrives wrapped in a TargetInvocationException,
            // so the inner exception is what names the failure.
            var error = Assert.Throws<TargetInvocationException>(() => CoreHelper.Instance.InvokePluginCommand("NOTIFYEVENT", parameters));

            Assert.IsType<KeyNotFoundException>(error.InnerException);
            // Saved succeeds here, so a history file exists, but the failed call added no Source
            // entry to it.
            Assert.Empty(Saved());
        }

        [Fact]
        public void NotificationWithCharactersXmlCannotHoldIsNotSaved()
        {
            StartNotifier(authorized: true);

            // U+0001 is a control character that XML 1.0 cannot hold; the entry is dropped, yet
            // Saved below still finds a history file.
            CoreHelper.Instance.InvokePluginCommand("NOTIFYEVENT", Notify("fare\u0001changed"));

            Assert.Empty(Saved());
        }

        [Fact]
        public void HistoryFileRestartsWhenItReachesMaxFileSize()
        {
            StartNotifier(authorized: true);
            // Seeds a history of 5000 × 1024 = 5,120,000 'x' characters, so the next notification
            // finds the file at or past its maximum size.
            new XDocument(new XElement("Notify", new XElement("Source", new XAttribute("Name", "Old"), new string('x', 5000 * 1024)))).Save(historyFile);

            CoreHelper.Instance.InvokePluginCommand("NOTIFYEVENT", Notify("fare changed"));

            // Only the new entry is left: the seeded Old source is gone instead of being kept
            // beside it.
            Assert.Equal(new[] { "fare changed" }, Saved().Select(s => s.Element("Message").Value));
        }
    }
}
