// Stand-in for the Hotel Retail library's telemetry tracker (its telemetry server is remote): it times the
// tracked calls and keeps the tracked items until the session is disposed.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Fenvato.Tracking.Telemetry
{
    public static class Tracker
    {
        public static List<object> Events { get; } = new List<object>();

        /// <summary>Tracked calls: kind, name, duration and whether they succeeded.</summary>
        public static List<string> Dependencies { get; } = new List<string>();

        public static void TrackEvent(object trackingEvent) => Events.Add(trackingEvent);

        public static T TrackDependency<T>(string type, string name, Func<T> call)
        {
            var watch = Stopwatch.StartNew();
            bool success = false;
            try
            {
                T result = call();
                success = true;
                return result;
            }
            finally
            {
                Dependencies.Add($"{type} {name} {watch.ElapsedMilliseconds} ms {(success ? "ok" : "failed")}");
            }
        }

        public static void TrackDependency(string type, string name, Action call) => TrackDependency(type, name, () => { call(); return true; });

        /// <summary>Ends the tracking session: what it tracked is handed over and forgotten.</summary>
        public static void Dispose()
        {
            Events.Clear();
            Dependencies.Clear();
        }
    }
}
