/*
 * Sends shopping messages to the notifier through NotifyEventHelper.SendToNotifier and flattens
 * exception chains into text. Each notification carries three parts: a header built from
 * NOTIFIER_SHOP_HEADER and a vendor or provider name, the message type upper-cased, and the
 * message body. The service holds no state, and Instance lazily creates one shared object behind a
 * double-checked lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Enterprise;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.TravelData;
using Fenvato.TravelData.Domain.Common;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services
{
    using Module = Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;

    /// <summary>
    /// Notify services utilities
    /// </summary>
    public class NotifyService
    {
        private static readonly object padlock = new object();
        private static volatile NotifyService instance;

        /// <summary>
        /// Gets the single instance.
        /// </summary>      
        /// <returns>NotifyService instance</returns>
        public static NotifyService Instance
        {
            get
            {
                if (instance == null)
                {
                    // The second null check, taken under the lock, keeps concurrent first callers
                    // from creating two instances.
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new NotifyService();
                        }
                    }
                }

                return instance;
            }          
        }

        /// <summary>
        /// Gets the exception messages.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        public string GetExceptionMessages(Exception exception)
        {
            // Recurses down the InnerException chain, putting each message on a new line prefixed
            // with "  - ". For example, "A" wrapping "B" wrapping "C" gives "A\n  - B\n  - C".
            var result = exception.Message;

            if (exception.InnerException != null)
            {
                result = string.Format("{0}\n  - {1}", exception.Message, this.GetExceptionMessages(exception.InnerException));
            }

            return result;
        }

        /// <summary>
        /// Sends the response messages.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="vendorName">Name of the vendor.</param>
        public void SendResponseMessages(IEnumerable<ResultMessage> messages, string vendorName)
        {
            // Sends one notification per message, in enumeration order, all under the same vendor
            // header. Both the message type name and the message text are upper-cased.
            foreach (var responseMessage in messages)
            {
                NotifyEventHelper.SendToNotifier(string.Format(Module.NonLocalizableResources.NOTIFIER_SHOP_HEADER, vendorName), responseMessage.Type.ToString().ToUpper(), responseMessage.Value.ToUpper());
            }
        }

        /// <summary>
        /// Sends the error message.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="message">The message.</param>
        public void SendErrorMessage(string source, string message)
        {
            // The body is passed as given, not upper-cased as it is in the other send methods.
            NotifyEventHelper.SendToNotifier(source, MessageType.Error.ToString().ToUpper(), message);
        }

        /// <summary>
        /// Sends the warning messages.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="vendor">The vendor.</param>
        public void SendWarningMessages(List<string> messages, AirVendor vendor)
        {
            // A null or empty list sends nothing.
            if (messages != null && messages.Any())
            {
                // A message counts as provider-prefixed when it contains exactly one colon. For
                // example, "ABC: no fares" gives provider "ABC" and text " NO FARES", since only
                // the provider part is trimmed. If any message has this form, only such messages
                // are sent, and those with no colon or with several colons are dropped.
                if (messages.Any(m => m.Split(':').Count() == 2))
                {
                    // Grouping by provider sends each provider's messages together. Providers go
                    // out in the order they first appear, and each message carries a header with
                    // its own provider's name.
                    messages.Where(m => m.Split(':').Count() == 2)
                        .Select(m => new { Provider = m.Split(':')[0].Trim(), Message = m.Split(':')[1].ToUpper() })
                        .GroupBy(g => g.Provider).ToList()
                        .ForEach(g => g.ToList().ForEach(
                            gm => NotifyEventHelper.SendToNotifier(string.Format(Module.NonLocalizableResources.NOTIFIER_SHOP_HEADER, gm.Provider), MessageType.Warning.ToString().ToUpper(), gm.Message)));
                }
                else
                {
                    // When no message has a provider prefix, all of them share one header named
                    // after the vendor, or after RCH_VENDORNAME when vendor is null.
                    var vendorName = vendor != null ? vendor.Name : Module.NonLocalizableResources.RCH_VENDORNAME;
                    var header = string.Format(Module.NonLocalizableResources.NOTIFIER_SHOP_HEADER, vendorName);

                    messages.ForEach(
                        m => NotifyEventHelper.SendToNotifier(header, MessageType.Warning.ToString().ToUpper(), m.ToUpper()));
                }
            }
        }
    }
}
