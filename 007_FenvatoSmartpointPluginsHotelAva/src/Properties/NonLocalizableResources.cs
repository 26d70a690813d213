namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.Properties
{
    /// <summary>
    /// The module's texts that are not translated: its name and the header of its trace lines.
    /// </summary>
    public static class NonLocalizableResources
    {
        public static string MODULE => "Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting";

        /// <summary>{0} the agency, {1} the message.</summary>
        public static string TRACING_HEADER => "[{0}] [0] [HotelAvailability.Module.HighlightingTemplate] - {1}";
    }
}
