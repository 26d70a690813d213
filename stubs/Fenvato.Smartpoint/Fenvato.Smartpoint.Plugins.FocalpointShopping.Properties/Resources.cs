// Stand-in for the Focalpoint Shopping plug-in's texts of the trip-quote and calculator actions.
namespace Fenvato.Smartpoint.Plugins.FocalpointShopping.Properties
{
    public static class NonLocalizableResources
    {
        public static string BOOK_ACTION => "Book";
        public static string REBOOK_ACTION => "Rebook";
        public static string BACK_TO_PRICING_OPTIONS_LINK => "BACK TO PRICING OPTIONS";
    }

    public static class Resources
    {
        public static string CALCULATOR_BOOK => "Book";
        public static string CALCULATOR_TRIPQUOTE => "Trip Quote";
    }
}
