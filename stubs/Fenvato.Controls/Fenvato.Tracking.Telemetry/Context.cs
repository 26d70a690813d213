// Stand-in for the Hotel Retail library's telemetry context: what every tracked item is stamped with.
namespace Fenvato.Tracking.Telemetry
{
    public static class Context
    {
        public static string CurrentPcc { get; set; }

        public static string Gtid { get; set; }

        public static string SessionId { get; set; }

        public static string StartedFrom { get; set; }
    }
}
