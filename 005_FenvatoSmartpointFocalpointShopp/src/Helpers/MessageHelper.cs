/*
 * Deletes every agent alert message whose Category equals the given category. The deletions run on
 * the dispatcher of the current TE control.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers
{
    public static class MessageHelper
    {
        public static void ClearAgentAlertsMessage(string category)
        {
            // ToList takes a snapshot of the matches, so removing items from MessagesCollection
            // cannot disturb the enumeration. Invoke is synchronous, so the method returns only
            // after every match has been deleted.
            var listMessageToDelete =
                AgentAlertsHelper.Instance.MessagesCollection.Where(m => m.Category == category).ToList();

            if (listMessageToDelete.Any())
            {
                UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        listMessageToDelete.ForEach(m =>
                        {
                            AgentAlertsHelper.Instance.DeleteMessageFromList(m);
                        });
                    }));
            }
        }
    }
}
