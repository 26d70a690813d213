// Stand-in for the host's titles of the fare rule categories (the industry's category numbers).
namespace Fenvato.Smartpoint.CommonLibrary.Properties
{
    public static class NonLocalizableResources
    {
        public static string RULE_0 => "RULE APPLICATION";
        public static string RULE_1 => "ELIGIBILITY";
        public static string RULE_2 => "DAY/TIME";
        public static string RULE_3 => "SEASONALITY";
        public static string RULE_4 => "FLIGHT APPLICATION";
        public static string RULE_5 => "ADVANCE RESERVATIONS/TICKETING";
        public static string RULE_6 => "MINIMUM STAY";
        public static string RULE_7 => "MAXIMUM STAY";
        public static string RULE_8 => "STOPOVERS";
        public static string RULE_9 => "TRANSFERS";
        public static string RULE_10 => "COMBINATIONS";
        public static string RULE_11 => "BLACKOUT DATES";
        public static string RULE_12 => "SURCHARGES";
        public static string RULE_13 => "ACCOMPANIED TRAVEL";
        public static string RULE_14 => "TRAVEL RESTRICTIONS";
        public static string RULE_15 => "SALES RESTRICTIONS";
        public static string RULE_16 => "PENALTIES";
        public static string RULE_17 => "HIGHER INTERMEDIATE POINT/MILEAGE EXCEPTIONS";
        public static string RULE_18 => "TICKET ENDORSEMENTS";
        public static string RULE_19 => "CHILDREN DISCOUNTS";
        public static string RULE_21 => "AGENT DISCOUNTS";
        public static string RULE_22 => "ALL OTHER DISCOUNTS";
        public static string RULE_23 => "MISCELLANEOUS PROVISIONS";
        public static string RULE_25 => "FARE BY RULE";
        public static string RULE_26 => "GROUPS";
        public static string RULE_27 => "TOURS";
        public static string RULE_28 => "VISIT ANOTHER COUNTRY";
        public static string RULE_29 => "DEPOSITS";
        public static string RULE_31 => "VOLUNTARY CHANGES";
        public static string RULE_32 => "VOLUNTARY REFUNDS";
        public static string RULE_33 => "AUTOMATED REFUNDS";
        public static string RULE_34 => "RESERVED";
        public static string RULE_35 => "NEGOTIATED FARES";
        public static string RULE_90 => "OTHER CONDITIONS";
    }
}
