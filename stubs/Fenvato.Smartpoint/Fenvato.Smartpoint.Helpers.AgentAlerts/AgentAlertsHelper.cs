// Stand-in for the host's agent alerts: the messages shown to the agent beside the terminal.
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.CommonLibrary.Interfaces;

namespace Fenvato.Smartpoint.Helpers.AgentAlerts
{
    public class AgentAlertsHelper
    {
        public static AgentAlertsHelper Instance { get; internal set; } = new AgentAlertsHelper();

        public ObservableCollection<AgentAlertMessage> MessagesCollection { get; } = new ObservableCollection<AgentAlertMessage>();

        public bool HasMessages() => MessagesCollection.Any();
    }
}
