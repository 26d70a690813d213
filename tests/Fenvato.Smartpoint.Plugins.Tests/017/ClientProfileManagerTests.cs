using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Fenvato.ClientProfileViewer.Models;
using Fenvato.ClientProfileViewer.ViewModels;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.ClientProfileManager.Models;
using Fenvato.Smartpoint.Plugins.ClientProfileManager.ViewModels;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Container;
using Fenvato.SmartpointPro.Utils.Views;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part017
{
    // The #CPM dialog, the toolbar buttons and the move's conflict dialog are WPF, which does not run here. These
    // tests drive the view model that the plug-in registers through the functions it hands to the host's search
    // control, and the move's conflict and command rules (MoveClientFile itself names the WPF conflict dialog).
    public class ClientProfileManagerTests
    {
        /// <summary>
        /// Held as object and used by reflection, since its type is looked up by name.
        /// </summary>
        private readonly object viewModel;
        private readonly ClientProfileSearchControlViewModel search;
        /// <summary>
        /// Set by SetUpAcmeWithItsFlow and compared by reference with the FORM parameter the create
        /// buttons pass.
        /// </summary>
        private AccountActivity form;

        public ClientProfileManagerTests()
        {
            StandInHost.Reset();
            // Part 008's plug-in registers the host's PnrAssist core service and answers SHOWPARCREATION.
            StandInHost.LoadPlugins(new[] { typeof(PnrAssist.PnrCreation.Plugin).Assembly, typeof(ClientProfileManager.Plugin).Assembly });
            StandInHost.Start();
            PnrAssistHost.TenantService.CurrentTenant = new Tenant { Name = "FENVATO TRAVEL" };
            // The type name is ConflictViewModel's namespace followed by
            // ClientProfileManagerViewModel.
            viewModel = PnrAssistContainer.Instance.Resolve(typeof(ClientProfileManager.Plugin).Assembly.GetType(typeof(ConflictViewModel).Namespace + ".ClientProfileManagerViewModel"));
            search = (ClientProfileSearchControlViewModel)viewModel.GetType().GetProperty("ChildDataContext").GetValue(viewModel);
        }

        [Fact]
        public void SearchListsTheMatchingBusinessFilesWithTheirPccOrTheNotFoundRow()
        {
            AddFile("1ab", "ACME", null);
            AddFile("2CD", "ACME TRAVEL", null);
            AddFile("1AB", "OTHER", null);

            search.CompanyName = "acme";
            search.RefreshProfilesTree();
            // The search acme finds both ACME files but not OTHER, and the lower-case PCC 1ab
            // shows as 1AB.
            Assert.Equal(new[] { "ACME/1AB", "ACME TRAVEL/2CD" }, search.BARClientFiles.Select(c => c.Name + "/" + c.AditionalInfo));

            search.CompanyName = "NONE";
            search.RefreshProfilesTree();
            Assert.Equal(new[] { "No client files found" }, search.BARClientFiles.Select(c => c.Name));
        }

        /// <summary>
        /// A full page of 500 asks for the next queued page, and a shorter page ends the list. A
        /// first page of 3 stops at once, 500+500+120 gives 1120, and ten pages of 500 stop at the
        /// 4000 cap.
        /// </summary>
        [Theory]
        [InlineData(3, new[] { 500 }, 3)]
        [InlineData(500, new[] { 500, 120 }, 1120)]
        [InlineData(500, new[] { 500, 500, 500, 500, 500, 500, 500, 500, 500 }, 4000)]
        public void ExpandingACompanyListsItsPersonalFilesPageByPageUpTo4000(int firstPage, int[] morePages, int expected)
        {
            var factory = new GalileoFactory();
            // The expand's further page requests go through this factory, which hands out the
            // queued pages.
            UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory = factory;
            for (int i = 0; i < firstPage; i++)
            {
                AddFile("1AB", "ACME", "P" + i);
            }
            foreach (int size in morePages)
            {
                factory.MoreClientFilePages.Enqueue(Enumerable.Range(0, size).Select(i => "Q" + i).ToList());
            }
            var company = new Company("ACME", new List<string> { string.Empty }, "1AB");

            search.Expand(company);

            Assert.Equal(expected, company.PersonCollection.Count);
        }

        [Fact]
        public void SelectingACompanyPreviewsItsLinesItsOptionalLinesAndTheButtonsOfItsFlow()
        {
            search.SelectedTreeItem = SetUpAcmeWithItsFlow();

            Assert.Equal(new[] { "DI.FT-ACME01 False", "NP.OPTIONAL True", "R.PASSIVE True" },
                search.PreviewLines[TypeLine.CompanySearch].Select(l => l.Line + " " + l.IsOptional));
            Assert.Equal(new[] { "ACME NP.OPTIONAL 2" }, search.OptionalClientFiles.Select(o => $"{o.FileName} {o.Content} {o.LineNumber}"));
            Assert.Equal(new[] { "CREATE PNR", "CREATE PAR" }, search.AdditionalButtonsList.Select(b => b.ButtonName));
        }

        [Theory]
        [InlineData("CREATE PAR", false)]
        [InlineData("CREATE PNR", true)]
        public void CreateButtonsInvokeParCreationForTheSelectedBusinessFile(string button, bool pnrCreation)
        {
            search.SelectedTreeItem = SetUpAcmeWithItsFlow();
            Dictionary<string, object> parameters = null;
            // Captures the parameters of the plug-in command the button invokes.
            CoreHelper.Instance.OnInvokePluginCommand += (sender, e) => parameters = e.Parameters;

            search.AdditionalButtonsList.Single(b => b.ButtonName == button).ButtonActionFunc(null);

            Assert.Equal(new[] { "SHOWPARCREATION" }, CoreHelper.Instance.InvokedCommands);
            Assert.Same(form, parameters["FORM"]);
            // PNRCREATION is true only for CREATE PNR; the company's name and PCC go along as the
            // parent BAR.
            Assert.Equal(pnrCreation, parameters["PNRCREATION"]);
            Assert.Equal("ACME", parameters["PARENTBAR"]);
            Assert.Equal("1AB", parameters["PARENTBARPCC"]);
        }

        [Fact]
        public void MoveResolvesConflictsWithTheBookingAndBuildsItsDeleteAndMoveRequests()
        {
            AddFile("1AB", "OLDCO", null, Line(1, "R.OLD"), Line(2, "T.TAU/01JAN"));
            AddFile("1AB", "ACME", null, Line(1, "R.ACME"), Line(2, "NP.ACME"), Line(3, "W.SAME ADDRESS"), Line(4, "T.TAU/05JAN"),
                Line(5, "NP.PASSIVE", ClientFileMoveIndicator.Passive), Line(6, "NP.OPTIONAL", ClientFileMoveIndicator.Optional));
            // This personal file under ACME repeats W.SAME ADDRESS from its business file.
            AddFile("1AB", "ACME", "SMITH", Line(1, "R.SMITH"), Line(2, "W.SAME ADDRESS"), Line(3, "NP.SMITH"));
            BookingFile booking = PnrAssistHost.BookingFileService.CurrentBookingFile;
            booking.ClientFileAssociations.Add(new ClientFileAssociation { FileType = ClientFileType.Business, AgencyTitle = "1AB", BusinessTitle = "OLDCO" });
            booking.Entries[2] = "T.TAU/01JAN";
            booking.Entries[5] = "R.OLD";
            PnrAssistHost.PnrEditionService.RemoveCommands["T.TAU/01JAN"] = "T.2@";
            PnrAssistHost.PnrEditionService.RemoveCommands["R.OLD"] = "R.5@";
            // The optional line is unticked, so it stays out of the move.
            search.OptionalClientFiles.Add(new GridClientFileLine { FileName = "ACME", Content = "NP.OPTIONAL", LineNumber = 6, Move = false });

            object files = Call("GetAllClientFiles", "1AB", "ACME", "SMITH");
            object conflicts = Call("GetConflicts", files, "ACME");
            object falseConflicts = Call("ExcludeFalseConflicts", conflicts, files);
            var selector = (ConflictSelectorViewModel)Call("CreateConflictSelectorViewModel", conflicts);
            // The selector lists a prompt first, then each conflicting file's name.
            Assert.Equal(new[] { "-- SELECT --", "OLDCO", "ACME", "SMITH" }, selector.ClientFileNames);
            // The choice is given in lower case; ACME's R line is kept and OLDCO's is removed.
            selector.SelectedProfile = "acme";
            var commands = new List<KeyValuePair<int, string>>();
            Call("RemoveConflics", selector.ConflictViewModels, files, commands);
            Call("RemoveFalseConflics", falseConflicts, files, commands);
            Call("SendRemoveCommands", commands);
            Call("HandleOptionals", files);
            Call("MoveClientFiles", files);

            Assert.Equal(new[] { "R.5@", "T.2@" }, HostTerminal.SentEntries);
            Assert.Equal(new[] { "ACME/: 1 2 3 4", "ACME/SMITH: 3" },
                PnrAssistHost.ClientFileService.Moves.Select(m => $"{m.BusinessFile}/{m.PersonalFile}: {string.Join(" ", m.LineNumbers)}"));
            Assert.Equal(new[] { "Client profile move: The client file was moved to the booking." }, HostTerminal.Output);
        }

        [Fact]
        public void MoveTakesTheMovedCompanysFileAfterAnotherCompanyWasPreviewed()
        {
            search.SelectedTreeItem = SetUpAcmeWithItsFlow();
            AddFile("1AB", "OTHER", null, Line(1, "R.OTHER"));

            // The files come from the company asked for, not from ACME, whose preview is still
            // selected.
            var files = (List<CustomClientFile>)Call("GetAllClientFiles", "1AB", "OTHER", null);

            Assert.Equal(new[] { "OTHER" }, files.Select(f => f.OriginalClientFile.BusinessTitle));
        }

        /// <summary>
        /// On Galileo, remark 3 comes back with &amp;gt; as &gt; and ~ as ·, and category *B is
        /// written as B* before the text. Remark 5, PLAIN~, holds no entity and is not entered
        /// again. Apollo enters nothing.
        /// </summary>
        [Theory]
        [InlineData(Gds.Galileo, new[] { "DI.3@A-TO X>Y·Z", "NP.4@B*P>Q·R" })]
        [InlineData(Gds.Apollo, new string[0])]
        public void AfterTheMoveRemarksWithEscapedCharactersAreEnteredAgain(Gds gds, string[] expected)
        {
            PnrAssistHost.TraveldataService.CurrentGds = gds;
            BookingFile booking = PnrAssistHost.BookingFileService.CurrentBookingFile;
            booking.InvoiceRemarks.Add(new BookingFileRemark { Number = 3, Category = "A", Text = "TO X&gt;Y~Z" });
            booking.InvoiceRemarks.Add(new BookingFileRemark { Number = 5, Category = "A", Text = "PLAIN~" });
            booking.Remarks.Add(new BookingFileRemark { Number = 4, Category = "*B", Text = "P&gt;Q~R" });

            Call("HandleDotCommands");

            Assert.Equal(expected, HostTerminal.SentEntries);
        }

        /// <summary>
        /// Registers a flow for ACME01 and a PAR CREATION activity, triggered by #CPAR on Galileo,
        /// with its form. Adds an ACME business file with an active, an optional and a passive
        /// line, then searches for ACME and returns the single company found.
        /// </summary>
        private Company SetUpAcmeWithItsFlow()
        {
            var flow = new CorporateAccount { AccountName = "ACME CORP", BarIdentifier = "ACME01", AllowParCreation = true, AllowNonProfileTraveller = true };
            PnrAssistHost.FlowService.Flows.Add(flow);
            var activity = new Activity { ActivityName = "PAR CREATION" };
            PnrAssistHost.ActivityService.Triggers.Add((new ActivityTrigger { Command = "#CPAR" }, Gds.Galileo, activity));
            form = new AccountActivity { Activity = activity };
            PnrAssistHost.ActivityService.FlowActivities.Add((activity, flow, form));
            AddFile("1AB", "ACME", null, Line(1, "DI.FT-ACME01"), Line(2, "NP.OPTIONAL", ClientFileMoveIndicator.Optional), Line(3, "R.PASSIVE", ClientFileMoveIndicator.Passive));
            search.CompanyName = "ACME";
            search.RefreshProfilesTree();
            return search.BARClientFiles.Single();
        }

        // The host displays another booking: the plug-in refreshes the tenant's trips button on the PNR toolbar, or, for a
        // booking from a queue, only resets the container area.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnotherBookingRefreshesTheTenantsTripsButtonUnlessItComesFromAQueue(bool fromQueue)
        {
            // The tenant gets a recent trip provider before the booking is shown.
            PnrAssistHost.TenantService.CurrentTenant.RecentTripProvider = new ProviderConfiguration();

            StandInHost.DisplayBooking(new BookingFile { RecordLocator = "CPM111", IsFromQueue = fromQueue, Segments = { new AirSegment { SegmentNumber = 1 } } });

            // The trips button shows only for a booking not from a queue, and the default
            // container content is restored only for a booking from a queue.
            Assert.Equal(!fromQueue, UIHelper.Instance.CurrentSmartTerminalWindow.PnrCustomToolbar.OfType<TripsStatsToolbarButtonView>().Any());
            Assert.Equal(fromQueue, CoreHelper.Instance.InvokedCommands.Contains("SMARTCONTAINERAREA_RACTIVATE_DEFAULTCONTENT"));
        }

        /// <summary>
        /// A null personal title makes a business file; the file is stored with its PCC.
        /// </summary>
        private static void AddFile(string pcc, string business, string personal, params ClientFileLine[] lines) =>
            PnrAssistHost.ClientFileService.Files.Add((pcc, new ClientFile { BusinessTitle = business, PersonalTitle = personal, Lines = lines.ToList().AsReadOnly() }));

        /// <summary>
        /// Lines are active unless an indicator is given.
        /// </summary>
        private static ClientFileLine Line(int number, string text, ClientFileMoveIndicator indicator = ClientFileMoveIndicator.Active) =>
            new ClientFileLine { LineNumber = number, Text = text, MoveIndicator = indicator };

        /// <summary>
        /// Looks up a non-public instance method by name alone, so an overloaded name would throw
        /// AmbiguousMatchException. A step's return value comes back as object.
        /// </summary>
        private object Call(string method, params object[] args) =>
            viewModel.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, args);
    }
}
