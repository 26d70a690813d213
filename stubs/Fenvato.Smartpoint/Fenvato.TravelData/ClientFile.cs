// Stand-in for the host's client files (business BARs and personal PARs), their lines and types, the host's replies
// to client file requests.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fenvato.TravelData
{
    public class ClientFile
    {
        public string BusinessTitle { get; set; }
        public string PersonalTitle { get; set; }
        public ReadOnlyCollection<ClientFileLine> Lines { get; set; } = new List<ClientFileLine>().AsReadOnly();
    }

    public class ClientFileLine
    {
        public int LineNumber { get; set; }
        public string Text { get; set; }
        public ClientFileMoveIndicator MoveIndicator { get; set; }
    }

    public enum ClientFileMoveIndicator
    {
        Active,
        Optional,
        Passive
    }

    public enum ClientFileType
    {
        BarEntry,
        PAR,
        Business,
        Personal,
        BusinessIdentity,
        PersonalName
    }

    public class ClientFileResponse
    {
        public ClientFile BusinessFile { get; set; }
        public ClientFile PersonalFile { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
    }

    /// <summary>A further page of client file names.</summary>
    public class ClientFileListResponse
    {
        public ReadOnlyCollection<string> ClientFileNames { get; set; } = new List<string>().AsReadOnly();
    }
}
