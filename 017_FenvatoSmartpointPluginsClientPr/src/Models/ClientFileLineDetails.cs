namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Models
{
    using Fenvato.TravelData;

    /// <summary>
    /// Client file line details
    /// </summary>
    internal class ClientFileLineDetails
    {
        /// <summary>
        /// Gets or sets ClientFileLine
        /// </summary>
        public ClientFileLine ClientFileLine { get; set; }

        /// <summary>
        /// Gets or sets ClientFileType
        /// </summary>
        public ClientFileType ClientFileType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientFileLineDetails" /> class
        /// </summary>
        /// <param name="clientFileLine">Client file line</param>
        /// <param name="clientFileType">Client file type</param>
        public ClientFileLineDetails(ClientFileLine clientFileLine, ClientFileType clientFileType)
        {
            // Pairs a client file line with the type of file it came from. Both values are stored
            // as given, with no null check.
            this.ClientFileLine = clientFileLine;
            this.ClientFileType = clientFileType;
        }
    }
}
