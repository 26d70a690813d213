// Stand-in for the host's card issuer codes.
namespace Fenvato.TravelData.Helpers
{
    public static class CreditCardIssuerHelper
    {
        public static string ToCode(this CreditCardIssuer issuer)
        {
            switch (issuer)
            {
                case CreditCardIssuer.Visa: return "VI";
                case CreditCardIssuer.MasterCard: return "CA";
                case CreditCardIssuer.AmericanExpress: return "AX";
                default: return string.Empty;
            }
        }
    }
}
