/*
 * Sends terminal entries through the PnrAssist pre-send hook in the authorized Apollo session and
 * checks where each one ends up: kept from the host and turned into an activity, passed on to the
 * host terminal, or reported as output or as a failure. Trigger registers an entry text with a GDS
 * and an activity name in the activity service, and StandInHost.Enter then plays the agent typing
 * that entry. Outcomes are read from the host terminal's sent entries and output, the core
 * service's messages and the host's failure log.
 */
using Autofac;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Managers;
using Fenvato.SmartpointPro.Business.Services;
using Fenvato.SmartpointPro.Container;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part008
{
    // Entries pass through DynamicFormsCore.TerminalPreSend. The add-to-booking, quality check, global values and
    // BAR forms are WPF views, so the tests take the activities whose outcome needs none.
    public class TriggerDispatchTests : PnrAssistSession
    {
        /// <summary>
        /// Each call appends one tuple of trigger, GDS and activity; the GDS parameter lets a test
        /// register the entry for a system other than the session's Apollo.
        /// </summary>
        private static Activity Trigger(string entry, string activityName, Gds gds = Gds.Apollo)
        {
            var activity = new Activity { ActivityName = activityName };
            PnrAssistHost.ActivityService.Triggers.Add((new ActivityTrigger { Command = entry }, gds, activity));
            return activity;
        }

        [Fact]
        public void TriggerEntryIsTakenOffTheTerminalAndOpensItsActivity()
        {
            Trigger("#PAR", "PAR CREATION");

            var args = StandInHost.Enter("#PAR");

            // Handled together with nothing sent means the plug-in kept #PAR from the host; the
            // message is the same one the no-booking test gets.
            Assert.True(args.Handled);
            Assert.Empty(HostTerminal.SentEntries);
            Assert.Equal(new[] { Resources.CreatePAR_MoveBARFirst }, StandInHost.CoreService.Messages);
        }

        [Fact]
        public void ParTriggerWithoutABookingAsksToMoveTheBarFirst()
        {
            Trigger("#PAR", "PAR CREATION");
            // A null current booking covers the no-booking path, which ends in that same
            // move-the-BAR message.
            PnrAssistHost.BookingFileService.CurrentBookingFile = null;

            StandInHost.Enter("#PAR");

            Assert.Equal(new[] { Resources.CreatePAR_MoveBARFirst }, StandInHost.CoreService.Messages);
        }

        [Theory]
        [InlineData(false, Gds.Apollo)]
        [InlineData(true, Gds.Galileo)]
        public void EntryGoesToTheHostWhenNotAuthorizedOrNotATriggerOfTheCurrentGds(bool authorized, Gds triggerGds)
        {
            ((PnrAssistCoreService)PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>()).IsAuthorizedPNRAssit = authorized;
            // Row one keeps the Apollo trigger but turns authorization off; row two keeps
            // authorization but registers the trigger for Galileo while the session runs Apollo.
            // In both rows the entry must reach the host unchanged and no message must appear.
            Trigger("#PAR", "PAR CREATION", triggerGds);

            StandInHost.Enter("#PAR");

            Assert.Equal(new[] { "#PAR" }, HostTerminal.SentEntries);
            Assert.Empty(StandInHost.CoreService.Messages);
        }

        [Fact]
        public void NoFormOpensWhileAFormIsMinimized()
        {
            Trigger("#PAR", "PAR CREATION");
            // With Active false the plug-in treats a form as already open but minimized: the entry
            // is kept from the host and the upper-cased error is written to the terminal output
            // instead.
            PnrAssistContainer.Instance.Resolve<PnrAssistStatusManager>().Active = false;

            StandInHost.Enter("#PAR");

            Assert.Equal(new[] { Resources.FormAlreadyOpenMinimizedError.ToUpper() }, HostTerminal.Output);
            Assert.Empty(HostTerminal.SentEntries);
        }

        [Fact]
        public void ActivityMissingFromTheFlowIsReportedInTheTerminal()
        {
            Trigger("#QC", "QUALITY CONTROL");
            // The flow's account name fills the second placeholder of the upper-cased warning; the
            // failure check shows the missing activity is reported without an exception escaping
            // TerminalPreSend.
            PnrAssistHost.FlowService.CurrentFlow.AccountName = "ACME";

            StandInHost.Enter("#QC");

            Assert.Equal(new[] { string.Format(Resources.Activity_not_found_for_flow_warning.ToUpper(), "QUALITY CONTROL", "ACME") }, HostTerminal.Output);
            Assert.DoesNotContain(StandInHost.Failures, f => f.Contains("TerminalPreSend"));
        }

        [Fact]
        public void UnknownActivityNameFailsAndTheEntryIsConsumed()
        {
            // An activity name the plug-in does not know leads to InvalidOperationException
            // carrying Activity_NotSupported, yet the entry is still emptied, so nothing reaches
            // the host.
            Trigger("#XX", "SOMETHING ELSE");

            var args = StandInHost.Enter("#XX");

            Assert.Equal(string.Empty, args.TerminalEntry);
            Assert.Empty(HostTerminal.SentEntries);
            Assert.Contains(StandInHost.Failures, f => f.Contains("InvalidOperationException") && f.Contains(Resources.Activity_NotSupported));
        }
    }
}
