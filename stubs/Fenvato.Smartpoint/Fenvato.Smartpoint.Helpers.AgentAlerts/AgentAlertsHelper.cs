// Stand-in for the host's agent alerts: the alert messages shown to the agent and their click actions.
using System;
using System.Collections.ObjectModel;

namespace Fenvato.Smartpoint.Helpers.AgentAlerts
{
    public class AgentAlertsHelper
    {
        public static AgentAlertsHelper Instance { get; internal set; } = new AgentAlertsHelper();

        public ObservableCollection<AgentAlertMessage> MessagesCollection { get; } = new ObservableCollection<AgentAlertMessage>();
    }

    public class AgentAlertMessage
    {
        public string ExtUrl { get; set; }

        public Action Action { get; set; }

        public Action RcbAction { get; set; }
    }
}
