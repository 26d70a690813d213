// Stand-in for the Hotel Retail library's telemetry settings: the environment comes from HOTEL_RETAIL_ENVIRONMENT.
namespace Fenvato.Core.Settings
{
    public static class TelemetrySettings
    {
        public static string Environment =>
            System.Environment.GetEnvironmentVariable("HOTEL_RETAIL_ENVIRONMENT") ?? EnvironmentConfiguration.Production.ToString();
    }
}
