using Autofac;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Services;
using Fenvato.SmartpointPro.Container;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part016
{
    public class CrypticEntryBlockerTests
    {
        private readonly PnrAssistCoreService pnrAssist;

        public CrypticEntryBlockerTests()
        {
            StandInHost.Reset();
            // Part 008's plug-in registers the host's PnrAssist core service that this plug-in resolves.
            StandInHost.LoadPlugins(new[] { typeof(PnrAssist.PnrCreation.Plugin).Assembly, typeof(CrypticEntryBlocker.Plugin).Assembly });
            StandInHost.Start();
            pnrAssist = (PnrAssistCoreService)PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>();
            StandInHost.EntriesBlockerService.Rules.Add(new HostEntryBlocker { Command = "TKPDAD", Pattern = "BeginsWith", Message = "ticketing is not allowed" });
            StandInHost.EntriesBlockerService.Rules.Add(new HostEntryBlocker { Command = "xi", Pattern = "Equals" });
            StandInHost.EntriesBlockerService.Rules.Add(new HostEntryBlocker { Command = "fop", Pattern = "Contains" });
            StandInHost.EntriesBlockerService.Rules.Add(new HostEntryBlocker { Command = "*ALL", Pattern = "EndsWith" });
            // This rule's pattern is in lower case, and A10JUNLONNYC is expected to pass below, so
            // the rule blocks nothing there.
            StandInHost.EntriesBlockerService.Rules.Add(new HostEntryBlocker { Command = "A10JUN", Pattern = "beginswith" });
            pnrAssist.RaiseTenantChanged(null);
        }

        /// <summary>
        /// Rules match without regard to case: tkpdad/ccvi begins with TKPDAD, F-FOP and f-fop
        /// contain fop, and r.p*all ends with *ALL. A rule's message is shown in upper case, and a
        /// rule without one shows RESTRICTED ENTRY.
        /// </summary>
        [Theory]
        [InlineData("tkpdad/ccvi", "TICKETING IS NOT ALLOWED")]
        [InlineData("XI", "RESTRICTED ENTRY")]
        [InlineData("F-FOP", "RESTRICTED ENTRY")]
        [InlineData("f-fop", "RESTRICTED ENTRY")]
        [InlineData("r.p*all", "RESTRICTED ENTRY")]
        public void MatchingEntryIsBlockedWhenAuthorized(string entry, string message)
        {
            pnrAssist.IsAuthorizedPNRAssit = true;

            var result = StandInHost.Enter(entry);

            // A blocked entry is handled, its text is emptied, only the message is written and
            // nothing is sent.
            Assert.True(result.Handled);
            Assert.Equal(string.Empty, result.TerminalEntry);
            Assert.Equal(new[] { message }, HostTerminal.Output);
            Assert.Empty(HostTerminal.SentEntries);
        }

        /// <summary>
        /// Each case lacks one condition for blocking: not authorized, blocker switched off, XIA
        /// not equal to xi, or the lower-case beginswith rule.
        /// </summary>
        [Theory]
        [InlineData(false, true, "XI")]
        [InlineData(true, false, "XI")]
        [InlineData(true, true, "XIA")]
        [InlineData(true, true, "A10JUNLONNYC")]
        public void EntryPassesWhenUnauthorizedSwitchedOffOrUnmatched(bool authorized, bool enabled, string entry)
        {
            pnrAssist.IsAuthorizedPNRAssit = authorized;
            StandInHost.CoreService.RaiseEntriesBlockerStatusChanged(enabled);

            var result = StandInHost.Enter(entry);

            Assert.False(result.Handled);
            Assert.Equal(new[] { entry }, HostTerminal.SentEntries);
        }
    }
}
