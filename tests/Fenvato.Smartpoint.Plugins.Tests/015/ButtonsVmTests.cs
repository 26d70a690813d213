using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Fenvato.Logging;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part015
{
    // The plug-in as the host starts it for a window, then its quick commands and triggers. Its start stops at its WPF
    // settings window, so each test does the rest of the toolbar button's set-up for the window's view model
    // (AddSmartCommandToolbarButton) and puts the agent's buttons in itself: loading them from the config colours each
    // one with WPF's ColorConverter. A button's steps do not run here (before each step the script lets the WPF
    // application's dispatcher work, which Mono's WindowsBase does not give), so the buttons hold no steps and a run
    // shows as its "Smart Button Clicked" telemetry event.
    public class ButtonsVmTests : IDisposable
    {
        private const string Clicked = "Event: Smart Button Clicked";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sb-" + Guid.NewGuid().ToString("N"));
        private readonly string _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public ButtonsVmTests()
        {
            StandInHost.Reset();
            TelemetryHelper.LoggedEvents.Clear();
            Directory.CreateDirectory(_folder);
            // The plug-in keeps its files in the agent's application data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
        }

        public void Dispose() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);

        /// <summary>The host loads the plug-in and opens a window; returns the window's view model.</summary>
        private static ButtonsVm OpenWindow()
        {
            var window = new SmartpointWindow();
            var context = new WindowsContext();
            typeof(WindowsContext).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, context);
            StandInHost.RunApplication();
            StandInHost.LoadPlugins(new[] { typeof(Helper).Assembly });
            UIHelper.Instance.RaiseCreateSmartpointWindow(window);
            return ((Dictionary<ISmartpointWindow, ButtonsVm>)typeof(WindowsContext).GetField("windowsButtonMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context))[window];
        }

        private ButtonsVm Start(string triggersJson = null, bool triggersDisabled = false)
        {
            ButtonsVm vm = OpenWindow();
            string triggersPath = Path.Combine(_folder, "TriggersConfig.json");
            if (triggersJson != null)
            {
                File.WriteAllText(triggersPath, triggersJson);
            }

            SettingsStaticStorage.AllButtonsConfig = new ButtonsConfigClass
            {
                TriggerConfigFilePath = triggersPath,
                IsTriggersDisable = triggersDisabled,
                PersonalButtonsConfigFilePath = Path.Combine(_folder, "SmartButtonsConfig.xml")
            };
            vm.SmartButtonContext = new SmartCommandToolbarButton();
            vm.AllPersonalConfigs = new[] { "<ButtonConf ButtonName=\"Queue\" QuickCommand=\"#Q\" />", "<ButtonConf ButtonName=\"Remarks\" />" }
                .Select(b => Helper.GenerateButtonsConfig(XElement.Parse(b))).ToList();
            vm.AllOfficeConfigs = new List<ButtonConfig>();
            foreach (ButtonConfig config in vm.AllPersonalConfigs)
            {
                vm.PersonalButtonsCollection.Add(new MagicButton { ButtonConfig = config, labelText = config.ButtonName });
            }

            vm.ShareImportFactory = new ShareImportFactory(vm);
            vm.InitializeTriggerMechanism();
            vm.IsSbReady = true;
            return vm;
        }

        private static string Trigger(string type, string match, string command, string handle, bool after = false, bool enabled = true) =>
            "[{\"ButtonName\":\"Remarks\",\"IsOfficeButton\":false,\"IsEnabled\":" + enabled.ToString().ToLower() + ",\"Triggers\":[{\"SelectedTriggerType\":\"" + type +
            "\",\"SelectedMatchType\":\"" + match + "\",\"TerminalCommand\":\"" + command + "\",\"SelectedHandleActionType\":\"" + handle + "\",\"PostAction\":" + after.ToString().ToLower() + "}]}]";

        [Fact]
        public void PluginSetsUpItsFilesWhenTheHostOpensAWindow()
        {
            OpenWindow();

            string folder = Path.Combine(_folder, "Fenvato\\SmartButtons");
            Assert.True(File.Exists(Path.Combine(folder, "ApplicationConfig.xml")));
            Assert.True(File.Exists(Path.Combine(folder, "XmlPossibleElements.xml")));
            Assert.Equal(Path.Combine(folder, "TriggersConfig.json"), SmartButtons.Plugin.DefaultTriggersConfigFilePath);
            Assert.Contains("SmartButtons.Plugin.Instance_OnCreateSmartpointWindow", Assert.Single(StandInHost.Failures));
        }

        [Fact]
        public void EntryEqualToAQuickCommandRunsItsButton()
        {
            Start();

            StandInHost.Enter("#q");

            Assert.Empty(HostTerminal.SentEntries);
            Assert.Equal(new[] { Clicked }, TelemetryHelper.LoggedEvents);
        }

        [Fact]
        public void ImportEntryAddsTheScriptFileToTheAgentsButtons()
        {
            Start();
            string script = Path.Combine(_folder, "Fares.xml");
            File.WriteAllText(script, "<ButtonConf ButtonName=\"Fares\"><RunCommand>FQ</RunCommand></ButtonConf>");

            StandInHost.Enter("SBIMPORT:" + script);

            Assert.Empty(HostTerminal.SentEntries);
            Assert.Equal("Fares", XDocument.Load(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath).Root.Element("ButtonConf").Attribute("ButtonName").Value);
        }

        // "Show hidden" puts the agent's hidden buttons back in the popup; moving one then saves the order, and a hidden
        // button stays hidden.
        [Fact]
        public void HiddenButtonStaysHiddenWhenTheOrderIsSavedWhileShown()
        {
            ButtonsVm vm = Start();
            vm.PersonalButtonsCollection[0].IsButtonEnabled = true;
            vm.ShowHideCheckBox = false;
            vm.ShowHideCheckBox = true;

            vm.MoveTopCommand.Execute(vm.PersonalButtonsCollection[1]);

            Assert.Equal(new[] { "Remarks False", "Queue True" },
                new ButtonsOrdinal(SmartButtons.Plugin.OrdinalConfigFilepath).Kolejnosc.Select(o => o.ButtonName + " " + o.IsEnabled));
        }

        [Fact]
        public void TerminalCommandTriggerRunsItsButtonAndInterceptsTheEntry()
        {
            Start(Trigger("TerminalCommand", "StartsWith", "*R", "HandleAlways"));

            StandInHost.Enter("*R");

            Assert.Empty(HostTerminal.SentEntries);
            Assert.Equal(new[] { Clicked }, TelemetryHelper.LoggedEvents);
        }
    
        // Which entries the plug-in takes (quick commands, imports, trigger tracking) and which go on to the host.
        [Theory]
        [InlineData("#Q", false, true, null)]
        [InlineData("#Q1", true, false, null)]
        [InlineData("#SBTRIGGERSTRACKON", false, false, null)]
        [InlineData("#SBTRIGGERSTRACKOFF", false, false, null)]
        [InlineData("#SBTRIGGERSTRACK", true, false, null)]
        [InlineData("SBIMPORT:/no/such/script.xml", false, false, "INVALID FILE NAME OR LOCATION")]
        public void EntryIsTakenByThePluginOrSent(string entry, bool sent, bool ran, string output)
        {
            Start();

            StandInHost.Enter(entry);

            Assert.Equal(sent, HostTerminal.SentEntries.Contains(entry));
            Assert.Equal(ran, TelemetryHelper.LoggedEvents.Contains(Clicked));
            if (output != null)
            {
                Assert.Contains(output, HostTerminal.Output);
            }
        }

        // A trigger runs its button when its type, moment (before/after) and match fit the entry or the reply; its
        // handling decides whether the entry still goes to the host.
        [Theory]
        [InlineData("TerminalCommand", "EndsWith", "/AB", "DontHandle", false, true, "*ABC/AB", true, true)]
        [InlineData("TerminalCommand", "Contains", "ABC", "HandleAlways", false, true, "*XABCX", false, true)]
        [InlineData("TerminalCommand", "Equal", "*r", "HandleAlways", false, true, "*R", false, true)]
        [InlineData("TerminalCommand", "Equal", "*R", "HandleAlways", false, true, "*R1", true, false)]
        [InlineData("TerminalCommand", "RegEx", "^[*][A-Z]{6}$", "HandleAlways", false, true, "*ABCDEF", false, true)]
        [InlineData("TerminalCommand", "StartsWith", "*R", "HandleConditionally", false, true, "*R", true, true)]
        [InlineData("TerminalCommand", "StartsWith", "*R", "HandleAlways", true, true, "*R", true, false)]
        [InlineData("TerminalCommand", "StartsWith", "*R", "HandleAlways", false, false, "*R", true, false)]
        [InlineData("TerminalResponse", "Contains", "NO PNR", "HandleAlways", true, true, "*R", true, true)]
        [InlineData("TerminalResponse", "StartsWith", "PNR", "HandleAlways", true, true, "*R", true, false)]
        public void TriggerRunsItsButtonWhenItMatches(string type, string match, string command, string handle, bool after, bool enabled, string entry, bool sent, bool ran)
        {
            HostTerminal.Responses["*R"] = "  NO PNR";
            Start(Trigger(type, match, command, handle, after, enabled));

            StandInHost.Enter(entry);

            Assert.Equal(sent, HostTerminal.SentEntries.Contains(entry));
            Assert.Equal(ran, TelemetryHelper.LoggedEvents.Contains(Clicked));
        }
    }
}
