// Stand-in for the policy highlighting texts: the trace texts and the levels of the three policy targets.
namespace Fenvato.Smartpoint.Enterprise.Highlighting.Properties
{
    public static class NonLocalizableResources
    {
        public static string TRACING_HEADER => "[{0}] [0] [Highlighting] - {1}";
        public static string INFO_NO_TARGET_FOUND => "No {0} policy for vendor {1}";
        public static string ERROR_NO_HEADER_PLACEMENT => "No place for the policy headers";
        public static string POLICY_CLIENT_TARGET => "1";
        public static string POLICY_AGENCY_TARGET => "2";
        public static string POLICY_TRAVELLER_TARGET => "3";
    }
}
