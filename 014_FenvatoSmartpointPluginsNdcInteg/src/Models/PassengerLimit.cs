/*
 * Part of NdcCarrier's configuration: passenger entries and a total maximum count.
 */
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models
{
    public class PassengerLimit
    {
        public PaymentType[] PassengerTypes { get; set; }
        public int TotalMaxCount { get; set; }
    }
}
