namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models
{
    /// <summary>
    /// NdcCarrier is used for deserialization to read NDC Config
    /// </summary>
    public class NdcCarrier
    {
        /// <summary>
        /// NdcCarrier Default constructor
        /// </summary>
        public NdcCarrier()
        {
            // Default constructor
        }

        /// <summary>
        /// Populated by JSON deserialization of the carrier config. Any property absent from the
        /// config stays null, or 0 for numbers.
        /// </summary>
        public string Code { get; set; }
        public string Name { get; set; }
        public PaymentType[] PaymentTypes { get; set; }
        public string[] Currencies { get; set; }
        public string[] Functions { get; set; }
        public PassengerLimit PassengerLimit { get; set; }
        public string[] MandatoryFields { get; set; }
    }
}
