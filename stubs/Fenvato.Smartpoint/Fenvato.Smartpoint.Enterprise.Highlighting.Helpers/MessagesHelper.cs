// Stand-in for the host's policy message helper: policy messages go to the agent alerts under the agency's
// name, and the message box shows an error.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Fenvato.PolicyGateway.Models;
using Fenvato.Smartpoint.Enterprise.Highlighting.Properties;
using Fenvato.Smartpoint.Helpers.AgentAlerts;

namespace Fenvato.Smartpoint.Enterprise.Highlighting.Helpers
{
    public static class MessagesHelper
    {
        /// <summary>Adds the messages to the agent alerts; with <paramref name="replace"/> the agency's earlier ones go first.</summary>
        public static void SendPolicyMessages(this List<PolicyMessageModel> messages, bool replace = false)
        {
            if (replace)
            {
                RemoveMessages(Settings.Default.AgencyName);
            }
            foreach (PolicyMessageModel message in messages)
            {
                AgentAlertsHelper.Instance.MessagesCollection.Add(new AgentAlertMessage { Category = Settings.Default.AgencyName, Message = message.Message });
            }
        }

        public static void RemoveMessages(string category)
        {
            foreach (AgentAlertMessage message in AgentAlertsHelper.Instance.MessagesCollection.Where(m => m.Category == category).ToList())
            {
                AgentAlertsHelper.Instance.MessagesCollection.Remove(message);
            }
        }

        public static void ShowMessageBoxWrapper(string message, MessageBoxButton button, MessageBoxImage image)
        {
            MessageBox.Show(message, string.Empty, button, image);
        }
    }
}
