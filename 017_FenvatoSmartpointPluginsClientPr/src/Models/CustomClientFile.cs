namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Fenvato.TravelData;

    /// <summary>
    /// Custom client file object that keeps definition for changed client file object base on original profile
    /// that will be stored after commit
    /// </summary>
    public class CustomClientFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomClientFile"/> class
        /// </summary>
        /// <param name="originalClientFile">Original client file</param>
        /// <param name="pcc">Current pcc</param>
        public CustomClientFile(ClientFile originalClientFile, string pcc)
        {
            this.OriginalClientFile = originalClientFile;
            this.LinesToMove = originalClientFile.Lines.Where(x => x.LineNumber >= 0).ToList();
            this.Pcc = pcc;
        }

        /// <summary>
        /// Gets or sets OriginalClientFile
        /// </summary>
        public ClientFile OriginalClientFile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsMoved
        /// </summary>
        public bool IsMoved
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a list of lines to move
        /// </summary>
        public List<ClientFileLine> LinesToMove
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Pcc
        /// </summary>
        public string Pcc
        {
            get;
            set;
        }
    }
}
