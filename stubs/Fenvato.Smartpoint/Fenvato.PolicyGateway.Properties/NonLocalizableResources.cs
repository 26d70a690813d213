// Stand-in for the Policy Gateway's trace texts.
namespace Fenvato.PolicyGateway.Properties
{
    public static class NonLocalizableResources
    {
        public static string INFO_SEARCH => "Search started in {0}";
        public static string INFO_GET_POLICIES => "Getting policies for {0}";
        public static string INFO_POLICIES_FOUND => "Policies found for {0}-{1}";
        public static string INFO_NO_POLICIES => "No policies found";
        public static string INFO_RISKS_FOUND => "Risks found for {0}-{1}";
        public static string INFO_NO_RISKS => "No risks found";
        public static string INFO_MESSAGES_FOUND => "Policy messages found";
        public static string INFO_MESSAGES_FOUND2 => INFO_MESSAGES_FOUND;
        public static string INFO_NO_MESSAGES => "No policy messages";
        public static string INFO_NO_MESSAGES2 => INFO_NO_MESSAGES;
        public static string INFO_POLICIES_FOR_CARRIER => "{0} policies for carrier {1}";
        public static string INFO_POLICIES_FOR_VENDOR => "{0} policies for vendor {1}";
        public static string INFO_RISKS_FOR_SEGMENT => "{0} risks for {1}-{2}";
        public static string INFO_RISKS_FOR_PROPERTY => "{0} risks for {1}";
        public static string ERROR_GET_POLICIES_FAIL => "Getting policies failed";
    }
}
