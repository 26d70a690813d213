/*
 * Drives the Hotel Retail plug-in through the host terminal, plug-in commands and the message bus,
 * and checks what it opens, tracks and keeps. Start rebuilds a first-run environment: it nulls two
 * private static fields by reflection, disposes the tracker and rewrites the agent's state file,
 * then signs on and loads the plug-in. Dispose removes the file and the GTID again. Tests read
 * their results from the library's shell, the terminal's output and sent entries, the tracker's
 * switch events and the persisted state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Caliburn.Micro;
using Fenvato.Controls.Bootstrapping;
using Fenvato.Core.Domain;
using Fenvato.Core.Plugin.Domain;
using Fenvato.Core.Services;
using Fenvato.Core.Tracking.Events;
using Fenvato.MessageExchange;
using Fenvato.MessageExchange.MessageTypes;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugin.Helpers;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.Tracking.Telemetry;
using Xunit;
using HotelRetailPlugin = Fenvato.Smartpoint.Plugin.Plugin;

namespace Fenvato.Smartpoint.Plugins.Tests.Part006
{
    // The plug-in started by the host in a new session: the host's application runs, an agent is signed on (the host's TQ
    // plug-in, which Hotel Retail depends on, is loaded), and the plug-in's static library bootstrapper is cleared as in a
    // new host process.
    public class HotelRetailPluginTests : IDisposable
    {
        /// <summary>
        /// A search that opens the window writes this text between two blank lines. Its absence
        /// shows that no window was announced.
        /// </summary>
        private const string ShownWithSearch = "VIEW RESULTS IN THE HOTEL RETAIL INTERFACE";

        /// <summary>
        /// These private statics are reached by reflection so each test can null them, forcing the
        /// plug-in to build its library again and to look for the GTID again.
        /// </summary>
        private static readonly FieldInfo LibraryField = typeof(HotelRetailPlugin).GetField("bootstrapper", BindingFlags.NonPublic | BindingFlags.Static);

        private static readonly FieldInfo GtidField = typeof(TrackingHelper).GetField("gtid", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// This is where the plug-in persists its enabled flag. When the file is still missing
        /// after a test, no switch was persisted.
        /// </summary>
        private static readonly string StateFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fenvato", "HotelRetail", "state.txt");

        private static Bootstrapper Library => (Bootstrapper)LibraryField.GetValue(null);

        /// <summary>
        /// Only plug-in switch events are selected, so an empty sequence means no switch happened.
        /// </summary>
        private static IEnumerable<PluginSwitchEventTracking> Switches => Tracker.Events.OfType<PluginSwitchEventTracking>();

        /// <summary>
        /// keptEnabled left null writes no state file, while true or false writes "True" or
        /// "False". travelQuoteLoaded false removes the Trip Quotes plug-in before loading, so the
        /// plug-in's dependency is missing.
        /// </summary>
        private HostPlugin Start(bool? keptEnabled = null, bool travelQuoteLoaded = true)
        {
            StandInHost.Reset();
            LibraryField.SetValue(null, null);
            GtidField.SetValue(null, null);
            // The tracker is disposed before loading so that the event assertions count only this
            // test's events.
            Tracker.Dispose();
            // The folder is created first because both File.Delete and File.WriteAllText throw
            // when the directory is missing, and Delete is quiet when only the file is absent.
            Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
            File.Delete(StateFile);
            if (keptEnabled.HasValue)
            {
                File.WriteAllText(StateFile, keptEnabled.ToString());
            }
            if (!travelQuoteLoaded)
            {
                CoreHelper.Instance.Plugins.RemoveAll(p => p is TripQuotesPlugin);
            }
            StandInHost.SignOn("ZZ1", "7A");
            // With one booked segment, a search with /S1 refers to a booked segment and one with
            // /S3 does not.
            PnrHelper.Instance.CurrentBookingFile = new BookingFile { Segments = { new Segment { SegmentNumber = 1 } } };
            StandInHost.RunApplication();
            // Single throws unless the assembly yields exactly one plug-in.
            return StandInHost.LoadPlugins(new[] { typeof(HotelRetailPlugin).Assembly }).Single();
        }

        // The state the plug-in keeps between sessions is the agent's (a file of the library's), the GTID the process's:
        // leave none behind.
        public void Dispose()
        {
            File.Delete(StateFile);
            GtidField.SetValue(null, null);
        }

        [Fact]
        public void HotelSearchOpensTheHotelRetailWindowInsteadOfGoingToTheHost()
        {
            Start();

            // The search is marked handled and its entry text is emptied, so the host does not run
            // it. The original text reaches the window as its launch entry instead.
            TerminalEventArgs entry = StandInHost.Enter("HOA12DECLON");
            Assert.True(entry.Handled);
            Assert.Equal("", entry.TerminalEntry);
            Assert.Equal("HOA12DECLON", Library.Shell.LaunchParameters.TerminalEntry);
            Assert.Equal(new[] { "", ShownWithSearch, "" }, HostTerminal.Output);
        }

        [Fact]
        public void ControlCommandsAreTakenFromTheTerminalAndApplied()
        {
            Start();

            // Both control commands are consumed before any window exists. The later search shows
            // that the test mode was carried into the launch parameters, while logging is read
            // straight from the IoC service.
            Assert.True(StandInHost.Enter("HRI TEST SAVE").Handled);
            Assert.True(StandInHost.Enter("HRI LOG ON").Handled);
            StandInHost.Enter("HOA12DECLON");

            Assert.Equal(TestProviderMode.Save, Library.Shell.LaunchParameters.TestProviderMode);
            Assert.True(IoC.Get<ILoggingService>().IsLoggingEnabled);
            Assert.True(StandInHost.Enter("HRI LOG OFF").Handled);
            Assert.False(IoC.Get<ILoggingService>().IsLoggingEnabled);
        }

        [Fact]
        public void HashToggleSwitchesHotelRetailOffTracksItAndKeepsIt()
        {
            HostPlugin hotelRetail = Start();

            // Hotel Retail is the host's third plug-in, after its authorized-products and Trip Quotes plug-ins.
            CoreHelper.Instance.InvokePluginCommand("#TOGGLEPLUGIN2", new Dictionary<string, object> { ["Command"] = "#TOGGLEPLUGIN 2" });

            Assert.Equal((false, PluginSwitchMethod.HashCommand), Switches.Select(s => (s.IsEnabled, s.Method)).Single());
            Assert.Equal("Off", Tracker.Events.OfType<ToggleCommandTracking>().Single().State);
            Assert.False(new HotelRetailStateService().PersistentState.HotelRetailEnabled);
            // The hash command is the host's own switch: the host, not the plug-in, changes its flag.
            Assert.True(hotelRetail.IsEnabled);
            // Even though the host flag stays true, the persisted off state lets the search pass
            // to the host.
            Assert.False(StandInHost.Enter("HOA12DECLON").Handled);
        }

        [Fact]
        public void HriOffDisablesThePluginInTheHostAndHriOnStillReachesIt()
        {
            HostPlugin hotelRetail = Start();

            // Unlike the hash toggle, HRI OFF clears the host's flag itself. HRI ON is still
            // handled while the plug-in is disabled, so the terminal can switch it back on.
            Assert.True(StandInHost.Enter("HRI OFF").Handled);
            Assert.False(hotelRetail.IsEnabled);
            Assert.False(StandInHost.Enter("HOA12DECLON").Handled);
            Assert.True(StandInHost.Enter("HRI ON").Handled);

            Assert.True(hotelRetail.IsEnabled);
            Assert.True(new HotelRetailStateService().PersistentState.HotelRetailEnabled);
            Assert.Equal(new[] { (false, PluginSwitchMethod.TerminalCommand), (true, PluginSwitchMethod.TerminalCommand) },
                Switches.Select(s => (s.IsEnabled, s.Method)));
        }

        [Fact]
        public void GalileoDesktopSwitchesHotelRetailOffInTheHost()
        {
            HostPlugin hotelRetail = Start();
            StandInHost.Start();
            // Smartpoint ready also warms the plug-in up on another thread, which first reads the GTID from the terminal.
            SpinWait.SpinUntil(() => HostTerminal.SentEntries.Contains("OP/WL"), 1000);

            // A Galileo Desktop state message arriving over the bus switches the plug-in off, the
            // same as a terminal command does, and is tracked with its own method.
            TcpSocketMessageBusFactory.GetInstance(MessageBusHost.Server, MessageBusHost.Client, null)
                .Receive(new GdHriPluginStateChanged { EnabledState = false });

            Assert.False(hotelRetail.IsEnabled);
            Assert.Equal((false, PluginSwitchMethod.GalileoDesktop), Switches.Select(s => (s.IsEnabled, s.Method)).Single());
            Assert.False(new HotelRetailStateService().PersistentState.HotelRetailEnabled);
        }

        [Fact]
        public void SearchAfterTheWarmUpIsTrackedWithTheGtidItRead()
        {
            Start();
            // The response is set before Start, so the warm-up's OP/WL read finds the GTID, and
            // the later search carries it into the tracking context.
            HostTerminal.Responses["OP/WL"] = "PRINTER GTID 5A1B2C";
            StandInHost.Start();
            // SpinUntil returns false after 1000 ms rather than throwing, so a slow warm-up shows
            // up only through the assertions that follow.
            SpinWait.SpinUntil(() => HostTerminal.SentEntries.Contains("OP/WL"), 1000);

            StandInHost.Enter("HOA12DECLON");

            Assert.Equal("5A1B2C", Context.Gtid);
            Assert.Equal("Smartpoint", Context.StartedFrom);
        }

        [Fact]
        public void StateKeptOffStartsThePluginDisabledInTheHost()
        {
            // Restoring a kept off state disables the plug-in at load without counting as a
            // switch.
            HostPlugin hotelRetail = Start(keptEnabled: false);

            Assert.False(hotelRetail.IsEnabled);
            Assert.False(StandInHost.Enter("HOA12DECLON").Handled);
            Assert.Empty(Switches);
        }

        [Theory]
        [InlineData("HRI ON")]
        [InlineData("#TOGGLEPLUGIN1")]
        [InlineData("#TOGGLEPLUGIN")]
        public void SwitchToTheCurrentStateOrAnotherPluginChangesNothing(string command)
        {
            // "HRI ON" matches the current state, "#TOGGLEPLUGIN1" names another plug-in, and a
            // bare "#TOGGLEPLUGIN" names none. In each case the plug-in stays on and nothing is
            // written.
            HostPlugin hotelRetail = Start();

            if (command.StartsWith("#"))
            {
                CoreHelper.Instance.InvokePluginCommand(command, new Dictionary<string, object> { ["Command"] = command });
            }
            else
            {
                Assert.True(StandInHost.Enter(command).Handled);
            }

            Assert.Empty(Switches);
            Assert.False(File.Exists(StateFile));
            Assert.True(hotelRetail.IsEnabled);
            Assert.True(StandInHost.Enter("HOA12DECLON").Handled);
        }

        /// <summary>
        /// When one command names several modes, Save wins over Load and Load wins over LoadAds,
        /// whatever order they are written in.
        /// </summary>
        [Theory]
        [InlineData("HRI TEST LOAD SAVE", TestProviderMode.Save)]
        [InlineData("HRI TEST LOADADS LOAD", TestProviderMode.Load)]
        [InlineData("HRI TEST LOADADS", TestProviderMode.LoadAds)]
        public void TestProviderModeTakesSaveOverLoadOverLoadAds(string command, TestProviderMode mode)
        {
            Start();

            StandInHost.Enter(command);
            StandInHost.Enter("HOA12DECLON");

            Assert.Equal(mode, Library.Shell.LaunchParameters.TestProviderMode);
        }

        /// <summary>
        /// An invalid date is consumed and its message is printed on a new line. A search on an
        /// unbooked segment or in the HOA*R form passes to the host. Neither case opens a shell.
        /// </summary>
        [Theory]
        [InlineData("HOA32DECLON/S1", true, "INVALID CHECK-IN DATE 32DEC")]
        [InlineData("HOA12DECLON/S3", false, null)]
        [InlineData("HOA*R", false, null)]
        public void SearchThatIsRejectedOrNotHotelRetailsOpensNoWindow(string entry, bool handled, string shown)
        {
            Start();

            TerminalEventArgs args = StandInHost.Enter(entry);

            Assert.Equal(handled, args.Handled);
            Assert.Null(Library.Shell);
            if (shown != null)
            {
                Assert.Contains(Environment.NewLine + shown, HostTerminal.Output);
            }
            Assert.DoesNotContain(ShownWithSearch, HostTerminal.Output);
        }

        [Fact]
        public void NextSearchBringsTheOpenWindowBackWithIt()
        {
            Start();
            StandInHost.Enter("HOA12DECLON");
            HotelRetailShell shell = Library.Shell;
            // The shell is minimized first, so the test can see the second search restore that
            // same shell rather than create a new one.
            shell.IsMinimized = true;

            StandInHost.Enter("HOA14DECPAR");

            Assert.Same(shell, Library.Shell);
            Assert.False(shell.IsMinimized);
            Assert.Equal("HOA14DECPAR", shell.LaunchParameters.TerminalEntry);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SearchWithoutTheTravelQuotePluginOpensNoWindowAndIsNotSent(bool loadedButDisabled)
        {
            // false removes Trip Quotes before loading, while true loads it and then disables it.
            // Both paths must refuse the search the same way.
            Start(travelQuoteLoaded: loadedButDisabled);
            if (loadedButDisabled)
            {
                PluginDisablerHelper.Instance.DisablePlugin(CoreHelper.Instance.Plugins.OfType<TripQuotesPlugin>().Single());
            }

            TerminalEventArgs entry = StandInHost.Enter("HOA12DECLON");

            // The search is consumed, yet nothing is sent to the host and no window opens. The
            // failure names the missing dependency instead.
            Assert.True(entry.Handled);
            Assert.Empty(HostTerminal.SentEntries);
            Assert.Null(Library.Shell);
            Assert.Contains(StandInHost.Failures, f => f.Contains("DEPENDENCIES(TQ PLUGIN) IS NOT FOUND OR DISABLED"));
        }
    }
}
