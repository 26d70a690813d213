// Stand-in for the host's telemetry: events are kept in memory (the host sends them to its analytics service).
using System.Collections.Generic;

namespace Fenvato.Logging
{
    public static class TelemetryHelper
    {
        public static List<string> LoggedEvents { get; } = new List<string>();

        public static void LogAnalytics(string eventName, TraceCustomEvent.EventType eventType, IDictionary<string, object> properties) =>
            LoggedEvents.Add($"{eventType}: {eventName}");
    }
}
