// Stand-in for the host's core helper: the host's events, raised by the host (example or test), and the
// dispatch of plug-in commands to the [PluginInvokedMethod] methods of the loaded plug-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.StandIn;

namespace Fenvato.Smartpoint.Helpers.Core
{
    public class CoreHelperEventArgs : EventArgs
    {
    }

    /// <summary>The host's terminal events: an entry before it is sent, and the reply after.</summary>
    public class TerminalCommunication
    {
        public event EventHandler<TerminalEventArgs> OnTerminalPreSend;

        public event EventHandler<TerminalEventArgs> OnTerminalResponse;

        public void RaiseTerminalPreSend(TerminalEventArgs args) => StandInHost.Raise(OnTerminalPreSend, this, args);

        public void RaiseTerminalResponse(TerminalEventArgs args) => StandInHost.Raise(OnTerminalResponse, this, args);
    }

    public class CoreHelper
    {
        private readonly Dictionary<object, object> generalStorage = new Dictionary<object, object>();

        public static CoreHelper Instance { get; internal set; } = new CoreHelper();

        /// <summary>The last entry sent to the host.</summary>
        public static string LastTerminalCommand { get; set; }

        /// <summary>The host's main window (none here unless the host made one).</summary>
        public static ISmartpointWindow CurrentSmartpointWindow { get; set; }

        /// <summary>The host's start-of-message mark and tab stop.</summary>
        public string SOM { get; } = ">";

        public string TabStopCharacter { get; } = "\u00BB";

        public TerminalCommunication TerminalCommunication { get; } = new TerminalCommunication();

        public event EventHandler<CoreHelperEventArgs> OnReceiveResponseInTE;

        /// <summary>The plug-in files the host loaded.</summary>
        public List<string> CachedPluginReferences { get; } = new List<string>();

        public bool RestartRequested { get; private set; }

        public static void Log(string message) => Console.Error.WriteLine(message);

        /// <summary>
        /// Sends an entry to the host through the terminal control's connection and shows the reply on its screen
        /// (cleared first unless told to keep it), then raises the host's reply events.
        /// </summary>
        public void SendHostCommand(string command, TEControl teControl, bool clearScreen = false, bool waitForResponse = false)
        {
            LastTerminalCommand = command;
            var lines = teControl.Connection.SendEntry(command);
            if (clearScreen) teControl.ScreenLines.Clear();
            teControl.ScreenLines.AddRange(lines);
            StandInHost.Raise(OnReceiveResponseInTE, this, new CoreHelperEventArgs());
            TerminalCommunication.RaiseTerminalResponse(new TerminalEventArgs { TerminalEntry = command, TerminalResponse = lines, TEControl = teControl });
        }

        public void DoEvents()
        {
        }

        public void RestartSmartpoint() => RestartRequested = true;

        public void StoreValueInGeneralStorage(object key, object value) => generalStorage[key] = value;

        public object GetObjectFromGeneralStorage(object key) => generalStorage.TryGetValue(key, out object value) ? value : null;

        public List<object> GetAllKeysFromGeneralStorage() => generalStorage.Keys.ToList();

        public event EventHandler<CoreHelperEventArgs> OnPluginsLoaded;

        public event EventHandler<CoreHelperEventArgs> OnSmartpointReady;

        /// <summary>The plug-ins the host loaded, in load order.</summary>
        public List<HostPlugin> Plugins { get; } = new List<HostPlugin>();

        /// <summary>Every plug-in command invoked, in order.</summary>
        public List<string> InvokedCommands { get; } = new List<string>();

        public void RaisePluginsLoaded() => StandInHost.Raise(OnPluginsLoaded, this, new CoreHelperEventArgs());

        public void RaiseSmartpointReady() => StandInHost.Raise(OnSmartpointReady, this, new CoreHelperEventArgs());

        public Dictionary<string, object> InvokePluginCommand(string command, Dictionary<string, object> parameters = null, IPlugin sender = null)
        {
            InvokedCommands.Add(command);
            foreach (HostPlugin plugin in Plugins.ToList())
            {
                foreach (MethodInfo method in plugin.GetType().GetMethods())
                {
                    var attribute = method.GetCustomAttribute<PluginInvokedMethodAttribute>();
                    if (attribute != null && string.Equals(attribute.Command, command, StringComparison.OrdinalIgnoreCase))
                    {
                        return method.Invoke(plugin, new object[] { sender, parameters }) as Dictionary<string, object>;
                    }
                }
            }
            return null;
        }
    }
}
