// Stand-in for the Hotel Retail library's usage tracking: dependency kinds and the statistics service, which
// hands each event to the telemetry tracker.
using Fenvato.Core.Domain;
using Fenvato.Tracking.Telemetry;

namespace Fenvato.Core.Tracking
{
    public enum TrackingDependencyTypes
    {
        Smartpoint,
        Other
    }

    public abstract class TrackingEvent
    {
        public ProviderType ProviderType { get; set; }
    }

    public interface IStatisticTrackingService
    {
        void TrackEvent(TrackingEvent trackingEvent);
    }

    public class StatisticTrackingService : IStatisticTrackingService
    {
        public void TrackEvent(TrackingEvent trackingEvent) => Tracker.TrackEvent(trackingEvent);
    }
}
