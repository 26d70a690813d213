// Stand-in for the host's terminal connection: entries go to the stand-in terminal; the agent's sign-on settings.
using System;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Common
{
    public class Connection
    {
        public ConnectionType ConnectionType { get; set; } = new ConnectionType();

        public SessionedCommunicationFactory CommunicationFactory { get; set; } = new SessionedCommunicationFactory();

        public HostUserSettings HostUserSettings { get; set; } = new HostUserSettings();

        /// <summary>Sends the entry to the host and returns the reply's lines.</summary>
        public ReadOnlyCollection<string> SendEntry(string entry) =>
            Array.AsReadOnly(HostTerminal.Send(entry).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
    }

    public class ConnectionType
    {
        public Gds Gds { get; set; } = Gds.Galileo;
    }

    /// <summary>The signed-on agent's settings.</summary>
    public class HostUserSettings
    {
        public string CurrentPcc { get; set; }

        public AgencyInformation CurrentAgencyInformation { get; set; } = new AgencyInformation();

        public IataLocation LocalCity { get; set; }

        /// <summary>The host re-reads the PCC from the host system; here the PCC set is the current one.</summary>
        public void RefreshCurrentPcc()
        {
        }
        public DirectConnectCarrierSource DirectConnectSource { get; set; }

        public HostSession CurrentSession { get; set; } = new HostSession();
    }

    /// <summary>The agent's host session and its active work area.</summary>
    public class HostSession
    {
        public WorkArea ActiveArea { get; set; } = new WorkArea();
    }

    public class WorkArea
    {
        public string SignOnIdentifier { get; set; }
    }
}
