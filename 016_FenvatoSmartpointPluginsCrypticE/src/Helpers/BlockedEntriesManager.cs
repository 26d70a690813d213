/*
 * Keeps an in-memory list of blocked-entry rules and cancels terminal entries that match one of
 * them. The list is filled only when the tenant-changed event fires, so until then it is empty and
 * nothing is blocked. Before each terminal entry is sent, if the PNR-assist user is authorized,
 * the entry is tested against the rules in list order. When blocking is also enabled, the first
 * matching rule's message, or a default text, is shown upper-cased, and the entry is cleared. A
 * status-changed event sets the enabled flag, which starts as true.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.CrypticEntryBlocker.Properties;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils;
using Fenvato.SmartpointPro.Utils.Events;

namespace Fenvato.Smartpoint.Plugins.CrypticEntryBlocker.Helpers
{
    public class BlockedEntriesManager
    {
        private List<Models.CrypticEntryBlocker> bannedEntriesList;
        private IEntriesBlockerService entriesBlockerService;
        private ISmartpointCoreService smartpointCoreService;
        private IPnrAssistCoreService pnrAssistCoreService;
        private bool isBlockedEntriesEnabled;

        public BlockedEntriesManager(IEntriesBlockerService entriesBlockerService, ISmartpointCoreService smartpointCoreService, IPnrAssistCoreService pnrAssistCoreService)
        {
            this.entriesBlockerService = entriesBlockerService;
            this.smartpointCoreService = smartpointCoreService;
            this.pnrAssistCoreService = pnrAssistCoreService;
            bannedEntriesList = new List<Models.CrypticEntryBlocker>();

            this.smartpointCoreService.OnTerminalPreSend += OnTerminalPreSend;
            this.pnrAssistCoreService.OnTenantChanged += (sender, args) => SetUpBlockedEntries();

            isBlockedEntriesEnabled = true;
            this.smartpointCoreService.OnEntriesBlockerStatusChanged += (sender, args) => isBlockedEntriesEnabled = args.IsEnabled;
        }

        private void SetUpBlockedEntries()
        {
            List<HostEntryBlocker> blockedEntries = entriesBlockerService.GetBlockedEntries();
            // The service is queried before the list is cleared, so if that call throws, the
            // previous tenant's rules stay in place. Otherwise old rules are dropped before the
            // new ones are added.
            bannedEntriesList.Clear();

            foreach (var blockedEntry in blockedEntries)
            {
                // Each host record is wrapped in the model type so that it gains Matches.
                bannedEntriesList.Add(new Models.CrypticEntryBlocker(blockedEntry));
            }
        }

        private void OnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            if (pnrAssistCoreService.IsAuthorizedPNRAssit)
            {
                string issued_command = e.TerminalEntry;
                Models.CrypticEntryBlocker bannedCode = GetCommandBanned(issued_command);

                // The lookup above runs even while blocking is disabled. In that case its result
                // is simply ignored.
                if (bannedCode != null && isBlockedEntriesEnabled == true)
                {
                    // A null or empty rule message falls back to the resource text. A custom
                    // message is upper-cased with the invariant culture.
                    smartpointCoreService.SetMessageInCurrentTerminal(
                        string.IsNullOrEmpty(bannedCode.Message) ? Resources.RESTRICTED.ToUpper() : bannedCode.Message.ToUpper(CultureInfo.InvariantCulture)
                    );

                    // The event is marked handled and the entry text is set to empty, so handlers
                    // that run after this one see no command.
                    e.Handled = true;
                    e.TerminalEntry = string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the first rule in list order whose Matches is true, or null when no rule matches
        /// or the list is empty.
        /// </summary>
        public Models.CrypticEntryBlocker GetCommandBanned(string command)
        {
            return bannedEntriesList.FirstOrDefault(c => c.Matches(command));
        }
    }
}
