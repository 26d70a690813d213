// Stand-in for the host's telemetry event model: the kinds of event a plug-in logs.
namespace Fenvato.Logging
{
    public class TraceCustomEvent
    {
        public enum EventType { Blank, Info, Event, KpiEvent, Warning, Error }
    }
}
