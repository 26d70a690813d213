// Stand-in for the host's telemetry event description: the kinds of custom events.
namespace Fenvato.Logging
{
    public class TraceCustomEvent
    {
        public enum EventType
        {
            Informational,
            Click,
            Custom,
            User,
            Error,
        }
    }
}
