// Stand-in for the host's booking file helper: the client file associated with the current booking file.
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Enterprise.Helpers
{
    public class BookingFileHelper
    {
        public static BookingFileHelper Instance { get; internal set; } = new BookingFileHelper();

        /// <summary>The current booking file's client file, as the host holds it (none when no file is open).</summary>
        public ClientFileAssociation ClientFile { get; set; }

        public ClientFileAssociation GetClientFileFromBookingFile() => ClientFile;
    }
}
