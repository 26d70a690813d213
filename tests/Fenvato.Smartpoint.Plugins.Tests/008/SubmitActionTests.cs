using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Autofac;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Container;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part008
{
    // FormActionManager → SubmitActionExecution → the actions, and HostEntrySession sending what they queued.
    // Action "O" (open another form) builds its WPF view in the same method, so it does not run here.
    public class SubmitActionTests : PnrAssistSession
    {
        /// <summary>A web service action whose service answers with one AMOUNT row per amount.</summary>
        private static AccountActivityAction Call(ExternalConnection connection, params string[] amounts)
        {
            // The table has one AMOUNT column and one row per amount, in argument order, so
            // Call(connection, "120", "999") answers "120" then "999".
            var rows = new DataTable();
            rows.Columns.Add("AMOUNT");
            foreach (string amount in amounts)
            {
                rows.Rows.Add(amount);
            }
            PnrAssistHost.WebServiceService.Responses[connection] = rows;
            var call = Action("W");
            call.ExternalConnection = connection;
            return call;
        }

        [Fact]
        public void SubmittedFormSendsItsEntriesToTheHost()
        {
            // The TextBox default is the field's value when the form opens, so "[NAME]" resolves
            // to SMITH.
            var form = Open(Form(new[] { TextBox("NAME", "SMITH") }, Entries("NP.[NAME]")));

            Submit(form);

            Assert.Equal(new[] { "NP.SMITH" }, HostTerminal.SentEntries);
            Assert.Equal(new[] { "NP.SMITH" }, StandInHost.CoreService.History);
            // After the submit, the host's PNR auto-refresh and its blocker for blocked commands
            // are both expected to be enabled.
            Assert.True(StandInHost.CoreService.PnrAutoRefreshEnabled && StandInHost.CoreService.BlockerForBlockedCommandsEnabled);
        }

        [Fact]
        public void ButtonLabelActionRenamesTheSubmitButtonThatLaterEntriesRead()
        {
            var label = Action("S");
            label.Description = "done";
            // The label action comes first, so %SUBMIT.LABEL% in the later entry reads the new
            // name, upper-cased from "done" to "DONE".
            var form = Open(Form(new Control[0], label, Entries("NP.%SUBMIT.LABEL%")));

            Submit(form);

            Assert.Equal("DONE", form.Buttons[0].Name);
            Assert.Equal(new[] { "NP.DONE" }, HostTerminal.SentEntries);
        }

        [Fact]
        public void StopActionEndsTheListAfterSendingWhatWasQueued()
        {
            // NP.1 was queued before ST and is still sent, but NP.2, which comes after ST, is not.
            Submit(Open(Form(new Control[0], Entries("NP.1"), Action("ST"), Entries("NP.2"))));

            Assert.Equal(new[] { "NP.1" }, HostTerminal.SentEntries);
        }

        [Fact]
        public void CloseActionClosesTheFormWindow()
        {
            // The window has the same name as the activity that Form creates.
            var window = new SmartpointWindow { Name = "ADD TO BOOKING" };
            StandInHost.CoreService.Windows.Add(window);

            Submit(Open(Form(new Control[0], Action("C"))));

            Assert.True(window.IsClosed);
        }

        [Fact]
        public void WebServiceActionFillsFieldsFromTheFirstRowThatLaterEntriesUse()
        {
            var connection = new ExternalConnection();
            // The input parameter passes the NAME field's value to the service, and the output
            // parameter below writes the answer into FARE.
            connection.ExternalConnectionParameter.Add(new ExternalConnectionParameter { ParameterName = "Name", ParameterType = "Input", ParameterValue = "[NAME]" });
            connection.ExternalConnectionParameter.Add(new ExternalConnectionParameter { ParameterName = "Amount", ParameterType = "Output", ParameterValue = "[FARE]" });

            // The answer has two rows ("120", "999"). Only the first fills FARE, so the entry
            // becomes FT.120.
            Submit(Open(Form(new[] { TextBox("NAME", "SMITH"), TextBox("FARE") }, Call(connection, "120", "999"), Entries("FT.[FARE]"))));

            Assert.Equal("SMITH", PnrAssistHost.WebServiceService.Calls.Single()["[NAME]"]);
            Assert.Equal(new[] { "FT.120" }, HostTerminal.SentEntries);
        }

        [Fact]
        public void RefreshActionResetsTheFormToItsConfiguredValues()
        {
            var form = Open(Form(new[] { TextBox("NAME", "SMITH") }, Action("F"), Entries("NP.[NAME]")));
            // The agent's edit is undone by the refresh action "F", which runs before the entries,
            // so SMITH is sent rather than JONES.
            Field(form, "NAME").Value = "JONES";

            Submit(form);

            Assert.Equal(new[] { "NP.SMITH" }, HostTerminal.SentEntries);
        }

        /// <summary>A web service that answers only when two calls are in flight at once, each with CITY = PARIS.</summary>
        private class TwoCallsAtOnceWebService : IWebServiceService
        {
            /// <summary>
            /// Two participants: each call waits up to ten seconds for a second call, so the calls
            /// meet only when they run at once.
            /// </summary>
            private readonly Barrier bothCalls = new Barrier(2);

            public DataTable GetWebServiceData(ExternalConnection externalConnection, Dictionary<string, string> parameters)
            {
                bothCalls.SignalAndWait(TimeSpan.FromSeconds(10));
                var rows = new DataTable();
                rows.Columns.Add("CITY");
                rows.Rows.Add("PARIS");
                return rows;
            }
        }

        [Fact]
        public void FieldsOfSeveralWebServicesAreFilledOnTheFormsThread()
        {
            // Each field gets its own ExternalConnection, so the form has two separate web
            // services, each filling its field from the CITY column.
            Control City(string name)
            {
                Control city = TextBox(name);
                city.AutoPopulateSource = new AutoPopulateSource { ExternalConnectionParameter = new ExternalConnectionParameter { ParameterName = "CITY", ExternalConnection = new ExternalConnection() } };
                return city;
            }
            var form = Open(Form(new[] { City("FROM"), City("TO") }));
            var writers = new List<int>();
            // Records the managed thread id of every property change on any field. The lock is
            // needed because a change could come from a worker thread.
            form.GroupViewModels.SelectMany(g => g.Controls).ToList().ForEach(c => c.PropertyChanged += (s, e) => { lock (writers) writers.Add(Thread.CurrentThread.ManagedThreadId); });

            // A child scope swaps in the barrier service and builds an AutoPopupulateManager on
            // it, leaving the shared container untouched for other tests.
            using (var scope = PnrAssistContainer.Instance.BeginLifetimeScope(b =>
            {
                b.RegisterInstance(new TwoCallsAtOnceWebService()).As<IWebServiceService>();
                b.RegisterType<AutoPopupulateManager>().As<IAutoPopupulateManager>();
            }))
            {
                scope.Resolve<IAutoPopupulateManager>().PopulateWebServices(form);
            }

            Assert.Equal(("PARIS", "PARIS"), (Field(form, "FROM").Value, Field(form, "TO").Value));
            // Every change must have come on the test's own thread, which here stands for the
            // form's thread.
            Assert.All(writers, thread => Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread));
        }

        [Theory]
        [InlineData("RS")]
        [InlineData("RS1")]
        public void CodeSnippetThatCannotRunDoesNotStopTheList(string code)
        {
            var snippet = Action(code);
            // Whether or not the snippet runs, the NP entry after it must still be sent.
            snippet.CodeSnippet = new CodeSnippet { Snippet = "return [NAME];" };

            Submit(Open(Form(new[] { TextBox("NAME", "SMITH") }, snippet, Entries("NP.[NAME]"))));

            Assert.Equal(new[] { "NP.SMITH" }, HostTerminal.SentEntries);
        }

        /// <summary>
        /// Field values are substituted before the condition is evaluated, so the first case
        /// compares 'SMITH' = 'SMITH'.
        /// </summary>
        [Theory]
        [InlineData("'[NAME]' = 'SMITH'", true)]
        [InlineData("'[NAME]' = 'JONES'", false)]
        public void ActionRunsOnlyWhenItsConditionHolds(string condition, bool sent)
        {
            var entry = Entries("NP.[NAME]");
            entry.Condition = condition;

            Submit(Open(Form(new[] { TextBox("NAME", "SMITH") }, entry)));

            Assert.Equal(sent, HostTerminal.SentEntries.Contains("NP.SMITH"));
        }

        [Fact]
        public void ParentFormActionsRunBeforeTheFormsOwn()
        {
            var form = Form(new Control[0], Entries("NP.CHILD"));
            // The parent's actions run first, so NP.PARENT is sent before NP.CHILD.
            form.ParentAccountActivity = new AccountActivity { AccountActivityAction = { Entries("NP.PARENT") } };

            Submit(Open(form));

            Assert.Equal(new[] { "NP.PARENT", "NP.CHILD" }, HostTerminal.SentEntries);
        }

        [Fact]
        public void ActionWithSegmentVariablesRunsOncePerMatchingSegment()
        {
            Booking.Segments.Add(new Segment { SegmentType = SegmentType.Air, SegmentNumber = 1, Status = "HK", Vendor = "UA" });
            Booking.Segments.Add(new Segment { SegmentType = SegmentType.Air, SegmentNumber = 2, Status = "UN", Vendor = "BA" });
            // The %PNR.AIR.…% and [SEG.…] variables make the action repeat per air segment. The
            // condition keeps segment 1 (HK) and drops segment 2 (UN), giving only SI.S1/UA.
            var entry = Entries("SI.S%PNR.AIR.SEGMENTNUMBER%/[SEG.VENDOR]");
            entry.Condition = "'%PNR.AIR.STATUS%' = 'HK'";

            Submit(Open(Form(new Control[0], entry)));

            Assert.Equal(new[] { "SI.S1/UA" }, HostTerminal.SentEntries);
        }

        [Fact]
        public void TriggerAmongTheEntriesFlushesTheQueueThenIsEnteredInTheTerminal()
        {
            // #PAR is a trigger for Apollo that starts the PAR CREATION activity.
            PnrAssistHost.ActivityService.Triggers.Add((new ActivityTrigger { Command = "#PAR" }, Gds.Apollo, new Activity { ActivityName = "PAR CREATION" }));

            Submit(Open(Form(new Control[0], Entries("NP.A", "#PAR"))));

            Assert.Equal(new[] { "NP.A" }, HostTerminal.SentEntries);
            // The trigger is not sent. It ends up showing the PAR creation resource message
            // instead.
            Assert.Equal(new[] { Resources.CreatePAR_MoveBARFirst }, StandInHost.CoreService.Messages);
        }

        [Fact]
        public void UnknownActionCodeFailsTheSubmitAndSendsNothing()
        {
            var form = Open(Form(new Control[0], Entries("NP.A"), Action("Q")));

            // The unknown code "Q" throws, and NP.A, which was queued before it, is never sent.
            Assert.Throws<ArgumentOutOfRangeException>(() => Submit(form));
            Assert.Empty(HostTerminal.SentEntries);
        }

        [Fact]
        public void DefinitionErrorIsShownAsAPopup()
        {
            // A list connection with a target control and an output value without brackets is an
            // activity definition error. It is reported in the terminal output rather than thrown.
            var connection = new ExternalConnection { IsList = true, Control = new Control { UniqueName = "FARE" } };
            connection.ExternalConnectionParameter.Add(new ExternalConnectionParameter { ParameterName = "Amount", ParameterType = "Output", ParameterValue = "AMOUNT" });

            Submit(Open(Form(new[] { TextBox("FARE") }, Call(connection, "120"))));

            Assert.Equal(new[] { "ERROR: THERE IS AN ERROR ON THE ACTIVITY DEFINITION." }, HostTerminal.Output);
        }

        /// <summary>
        /// Booking entry 3 holds bookingEntry. Repeatable always sends. Editable sends an edit of
        /// item 3 ("3@...") when an NP entry there differs, nothing when it is equal, and a new
        /// entry when the prefix differs. ExistingNotEditable sends nothing when an NP entry
        /// exists.
        /// </summary>
        [Theory]
        [InlineData(eEditable.Repeatable, "NP.SMITH", "NP.SMITH")]
        [InlineData(eEditable.Editable, "NP.JONES", "3@NP.SMITH")]
        [InlineData(eEditable.Editable, "NP.SMITH", null)]
        [InlineData(eEditable.Editable, "RM.OTHER", "NP.SMITH")]
        [InlineData(eEditable.ExistingNotEditable, "NP.JONES", null)]
        [InlineData(eEditable.ExistingNotEditable, "RM.OTHER", "NP.SMITH")]
        public void EntryKindDecidesHowAnExistingBookingEntryIsTreated(eEditable kind, string bookingEntry, string sent)
        {
            Booking.Entries[3] = bookingEntry;

            Submit(Open(Form(new[] { TextBox("NAME", "SMITH") }, Action("A", Command("NP.[NAME]", kind)))));

            Assert.Equal(sent == null ? new string[0] : new[] { sent }, HostTerminal.SentEntries);
        }

        [Fact]
        public void EchoMarkersAndDoubleSemicolonDecideWhichEntriesShowInTheTerminal()
        {
            foreach (string entry in new[] { "NP.A", "NP.B", "NP.C" })
            {
                // Each entry gets a reply, so each one could be echoed.
                HostTerminal.Responses[entry] = entry + " OK";
            }

            // #ECHOOFF hides NP.B's reply. #ECHOON turns echo back on, but the trailing ";;" hides
            // NP.C's reply. The markers are not sent, and ";;" is stripped from the sent entry.
            Submit(Open(Form(new Control[0], Entries("NP.A", "#ECHOOFF", "NP.B", "#ECHOON", "NP.C;;"))));

            Assert.Equal(new[] { "NP.A", "NP.B", "NP.C" }, HostTerminal.SentEntries);
            Assert.Equal(new[] { "NP.A", "NP.B", "NP.C" }, StandInHost.CoreService.History);
            // Only NP.A's reply reaches the terminal.
            Assert.Equal(new[] { "NP.A OK" }, HostTerminal.Output);
        }
    }
}
