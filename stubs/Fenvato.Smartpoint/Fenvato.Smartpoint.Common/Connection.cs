// Stand-in for the host's terminal connection: entries go to the stand-in terminal; the agent's sign-on settings.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Common
{
    public class Connection
    {
        public ConnectionType ConnectionType { get; set; } = new ConnectionType();

        public SessionedCommunicationFactory CommunicationFactory { get; set; } = new GalileoFactory();

        public HostUserSettings HostUserSettings { get; set; } = new HostUserSettings();

        /// <summary>Sends the entry to the host and returns the reply's lines.</summary>
        public ReadOnlyCollection<string> SendEntry(string entry) => CommunicationFactory.SendTerminalCommand(entry);
    }

    public class ConnectionType
    {
        public Gds Gds { get; set; } = Gds.Galileo;
    }

    /// <summary>The signed-on agent's settings.</summary>
    public class HostUserSettings
    {
        public string CurrentPcc { get; set; }

        /// <summary>The PCC whose private fares the agent may price.</summary>
        public string PrivateFaresPcc { get; set; }

        /// <summary>The host's 12-hour clock setting (none where the host has no such setting).</summary>
        public bool? IsTwelveHoursTimeSetting { get; set; }

        /// <summary>The agency's token data that the shared services ask for.</summary>
        public object GetAgencyRelatedTokenInfoParameters() => CurrentAgencyInformation;
        public List<string> PrivateFaresPccList { get; set; } = new List<string>();

        public AgencyInformation CurrentAgencyInformation { get; set; } = new AgencyInformation();

        public IataLocation LocalCity { get; set; }

        /// <summary>The host re-reads the PCC from the host system; here the PCC set is the current one.</summary>
        public void RefreshCurrentPcc()
        {
        }
        public DirectConnectCarrierSource DirectConnectSource { get; set; }

        public UserSession CurrentSession { get; set; } = new UserSession();
    }

    /// <summary>The agent's host session and its active work area.</summary>
    public class UserSession
    {
        public WorkArea ActiveArea { get; set; } = new WorkArea();
    }

    public class WorkArea
    {
        public string SignOnIdentifier { get; set; }
    }
}
