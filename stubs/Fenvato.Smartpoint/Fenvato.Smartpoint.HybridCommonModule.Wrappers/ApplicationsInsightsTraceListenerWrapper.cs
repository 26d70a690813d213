// Stand-in for the host's telemetry: events go to the trace log.
using System;
using Fenvato.Logging;
using Fenvato.Smartpoint.Helpers;

namespace Fenvato.Smartpoint.HybridCommonModule.Wrappers
{
    public static class ApplicationsInsightsTraceListenerWrapper
    {
        private static readonly string DesktopSessionId = Guid.NewGuid().ToString();

        public static void TraceEvent(string message, TraceCustomEvent.EventType eventType, string eventCategory, string eventLabel) =>
            Tracing.LogInformation($"telemetry {eventType} {eventCategory}/{eventLabel}: {message}");

        public static void TraceErrorEvent(string message, TraceCustomEvent.EventType eventType, string eventCategory, string eventLabel, string error) =>
            Tracing.LogInformation($"telemetry {eventType} {eventCategory}/{eventLabel}: {message} ({error})");

        public static string GetDesktopSessionId() => DesktopSessionId;
    }
}
