// Stand-in for the host travel-data library's display texts of the forms of payment.
namespace Fenvato.TravelData.Properties
{
    public static class Resources
    {
        public static string FormOfPayment_Card => "Card";

        public static string FormOfPayment_Debit => "Debit card";

        public static string FormOfPayment_AgencyPayment => "Agency payment";
    }
}
