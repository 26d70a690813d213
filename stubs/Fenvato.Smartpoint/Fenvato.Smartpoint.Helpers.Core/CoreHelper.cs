// Stand-in for the host's core helper: the host's events, raised by the host (example or test), and the
// dispatch of plug-in commands to the [PluginInvokedMethod] methods of the loaded plug-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Framework.Services;

namespace Fenvato.Smartpoint.Helpers.Core
{
    public class CoreHelperEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class GtidInformation
    {
        public string Gtid { get; set; }
    }

    public class CoreHelper
    {
        public static CoreHelper Instance { get; internal set; } = new CoreHelper();

        public event EventHandler<CoreHelperEventArgs> OnPluginsLoaded;

        public event EventHandler<CoreHelperEventArgs> OnSmartpointReady;

        public event EventHandler<CoreHelperEventArgs> OnUserSignedOn;

        /// <summary>Set when a plug-in asked the host to restart.</summary>
        public bool RestartRequested { get; private set; }

        /// <summary>A reply was shown in a terminal window (the sender).</summary>
        public event EventHandler<CoreHelperEventArgs> OnReceiveResponseInTE;
        public event EventHandler<CoreHelperEventArgs> OnUserEmulated;

        public event EventHandler<CoreHelperEventArgs> OnSignOnWindowOpening;

        public event EventHandler<InvokePluginCommandEventArgs> OnInvokePluginCommand;

        /// <summary>The agent's latest terminal entry.</summary>
        public static string LastTerminalCommand { get; internal set; }

        /// <summary>The plug-ins the host loaded, in load order (its own built-in plug-ins first).</summary>
        public List<HostPlugin> Plugins { get; } = new List<HostPlugin> { new AuthorizedProductsPlugin(), new TripQuotesPlugin() };

        /// <summary>Every plug-in command invoked, in order.</summary>
        public List<string> InvokedCommands { get; } = new List<string>();

        /// <summary>The host's build version.</summary>
        public static string SmartpoinBuildVersion => typeof(CoreHelper).Assembly.GetName().Version.ToString();

        /// <summary>The host's terminal events.</summary>
        public TerminalCommunication TerminalCommunication { get; } = new TerminalCommunication();

        private readonly Dictionary<string, object> generalStorage = new Dictionary<string, object>();

        public void StoreValueInGeneralStorage(string key, object value) => generalStorage[key] = value;

        public IEnumerable<string> GetAllKeysFromGeneralStorage() => generalStorage.Keys.ToList();

        /// <summary>The host's main window (none here unless the host made one).</summary>
        public static ISmartpointWindow CurrentSmartpointWindow { get; set; }

        /// <summary>The plug-in files the host loaded.</summary>
        public List<string> CachedPluginReferences { get; } = new List<string>();

        public object GetObjectFromGeneralStorage(string key) => generalStorage.TryGetValue(key, out object value) ? value : null;

        public void RemoveGeneralStorageFor(string key) => generalStorage.Remove(key);

        /// <summary>Runs an entry in the terminal as if the agent had typed it.</summary>
        public void SendHostCommand(string entry, TEControl control, bool showInTerminal = true, bool waitForOutput = false) => StandInHost.Enter(entry);

        /// <summary>The terminal's GTID as the host read it at sign-on (none until the example or a test sets it).</summary>
        public GtidInformation GetGtidInformation(TEControl control) => Gtid == null ? null : new GtidInformation { Gtid = Gtid };

        public string Gtid { get; set; }

        /// <summary>The host's debug output: standard error here.</summary>
        public void DebugWrite(string message) => Console.Error.WriteLine(message);
        /// <summary>The host's start-of-message and tab-stop characters in terminal output.</summary>
        public string SOM => ">";

        public string TabStopCharacter => "\u00B7";

        public static void Log(string message) => System.Diagnostics.Trace.WriteLine(message);

        /// <summary>The host processes pending UI work; there is none here.</summary>
        public void DoEvents()
        {
        }

        public void RaisePluginsLoaded() => StandInHost.Raise(OnPluginsLoaded, this, new CoreHelperEventArgs());

        public void RaiseSmartpointReady() => StandInHost.Raise(OnSmartpointReady, this, new CoreHelperEventArgs());

        public void RestartSmartpoint() => RestartRequested = true;

        public void RaiseReceiveResponseInTE(TEControl terminal) => StandInHost.Raise(OnReceiveResponseInTE, terminal, new CoreHelperEventArgs());

        public Dictionary<string, object> InvokePluginCommand(string command, Dictionary<string, object> parameters = null, IPlugin sender = null)
        {
            InvokedCommands.Add(command);
            StandInHost.Raise(OnInvokePluginCommand, this, new InvokePluginCommandEventArgs { Parameters = parameters });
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
