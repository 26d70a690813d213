/*
 * Pairs a payment type code with its accepted payment cards, within NdcCarrier configuration.
 */
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models
{
    public class PaymentType
    {
        public string PaymentTypeCode { get; set; }
        public string[] PaymentCards { get; set; }
    }
}
