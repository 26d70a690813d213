// Stand-in for the shared-services shopping module's texts of fare filing.
namespace Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices.Properties
{
    public static class Resources
    {
        public static string PROMPT_FOR_MULTI_PTC_FARE_FILING_1 => "The fares quoted need separate fare filings.";
        public static string PROMPT_FOR_MULTI_PTC_FARE_FILING_2 => "Do you want to file them separately?";
    }

    public static class NonLocalizableResources
    {
        public static string UNABLE_TO_FILE => "UNABLE TO FILE - ";
        public static string CANNOT_MATCH_PTC => "CANNOT MATCH PTC";
        public static string QUOTE_PTC => "QUOTE EACH PTC SEPARATELY";
    }
}
