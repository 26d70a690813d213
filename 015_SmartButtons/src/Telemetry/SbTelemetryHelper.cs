/*
 * A single instance, created on first use, that reads the plugin assembly's version and a client
 * ID once. It then stamps each logged event's properties with the plugin name, version and client
 * ID before passing them to TelemetryHelper.LogAnalytics.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Fenvato.Logging;
using SmartButtons.Classes;

namespace SmartButtons.Telemetry
{
    class SbTelemetryHelper
    {
        private readonly string _clientID = string.Empty;
        readonly Version _version;
        private const string PluginName = "SmartButtons";

        static SbTelemetryHelper _sbTelemetryHelper;

        private SbTelemetryHelper()
        {
            // CodeBase is a file URI; LocalPath turns it into a file system path for
            // GetAssemblyName.
            string executingAssemblyFilePath = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            AssemblyName an = AssemblyName.GetAssemblyName(executingAssemblyFilePath);
            _version = an.Version;
            _clientID = Helper.GetClientId();
        }

        internal static SbTelemetryHelper Instance
        {
            get
            {
                if (_sbTelemetryHelper == null)
                {
                    _sbTelemetryHelper = new SbTelemetryHelper();
                }
                return _sbTelemetryHelper;
            }
        }

        /// <summary>
        /// Adds the three entries to the caller's dictionary, so reusing one that already holds
        /// these keys makes Add throw. A null dictionary logs nothing.
        /// </summary>
        internal void Log(TraceCustomEvent.EventType eventType, string eventName, IDictionary<string, object> customProperties)
        {
            if (customProperties == null)
            {
                return;
            }
            customProperties.Add("PluginName", PluginName);
            customProperties.Add("PluginVersion", _version);
            customProperties.Add("ClientID", _clientID);

            TelemetryHelper.LogAnalytics(eventName, eventType, customProperties);
        }
    }
}
