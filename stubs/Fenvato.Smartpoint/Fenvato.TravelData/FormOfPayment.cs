// Stand-in for the host's form-of-payment model.
using System;

namespace Fenvato.TravelData
{
    public enum TypeOfPayment
    {
        Unknown,
        Cash,
        CreditCard,
        Invoice,
        NonRefundable
    }

    public enum CreditCardIssuer
    {
        Unknown,
        Visa,
        MasterCard,
        AmericanExpress
    }

    public class FormOfPayment
    {
        public TypeOfPayment TypeOfPayment { get; set; }
        public string CreditCardCardholder { get; set; }
        public string CreditCardNumber { get; set; }
        public DateTime CreditCardExpirationDate { get; set; }
        public CreditCardIssuer Issuer { get; set; }
        public string FreeTextRemark { get; set; }
        public string InvoiceNumber { get; set; }
    }
}
