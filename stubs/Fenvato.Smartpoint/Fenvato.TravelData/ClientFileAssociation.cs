// Stand-in for the host's association of a booking file with the business and personal client files.
namespace Fenvato.TravelData
{
    public class ClientFileAssociation
    {
        public ClientFileType FileType { get; set; }

        public string AgencyTitle { get; set; }

        public string BusinessTitle { get; set; }

        public string PersonalTitle { get; set; }
    }
}
