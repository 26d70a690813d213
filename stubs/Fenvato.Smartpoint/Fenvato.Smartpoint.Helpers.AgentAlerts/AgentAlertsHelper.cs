// Stand-in for the host's agent alerts panel: the messages that plug-ins push to the agent.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Fenvato.Smartpoint.Helpers.AgentAlerts
{
    public enum MessageContentTypeEnum
    {
        Text,
        Image
    }

    public class AgentAlertMessage
    {
        private object image;

        public ImageSource Image
        {
            get { return (ImageSource)image; }
            set { image = value; }
        }

        public string AdRcbCarrier { get; set; }
        public string AdRcbButtonText { get; set; }
        public string ExtUrl { get; set; }
        public Action RcbAction { get; set; }
        public Action Action { get; set; }
        public CommonLibrary.Interfaces.MessageContentTypeEnum ContentType { get; set; }
        public string Source { get; set; }
        public string Category { get; set; }
        public string Message { get; set; }
    }

    public class AgentAlertsHelper
    {
        public static AgentAlertsHelper Instance { get; internal set; } = new AgentAlertsHelper();

        public ObservableCollection<AgentAlertMessage> MessagesCollection { get; } = new ObservableCollection<AgentAlertMessage>();

        public void PushMessage(AgentAlertMessage message, bool highlight, bool showPopup) => MessagesCollection.Add(message);

        public bool HasMessages() => MessagesCollection.Any();

        public void DeleteMessageFromList(AgentAlertMessage message) => MessagesCollection.Remove(message);

        public void RefreshAllWindows()
        {
        }

        /// <summary>Removes the messages a plug-in pushed under that source.</summary>
        public void DeleteMessageFromPlugin(string source)
        {
            foreach (var message in MessagesCollection.Where(m => m.Source == source).ToList())
            {
                MessagesCollection.Remove(message);
            }
        }
    }
}
