/*
 * Tests client-file creation in PnrAssist. Profile forms built from activity groups become BAR or
 * PAR records through ClientFileManager, or become terminal entries when the PAR form is for PNR
 * creation. The constructor adds two TID formats and a PCC. The helpers build a one-group profile
 * whose NAME box holds SMITH, plus lines tagged with a host. Each test then reads what the
 * client-file service recorded and what the host printed or sent.
 */
using System;
using System.Linq;
using Autofac;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Container;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part008
{
    // ClientFileManager builds BAR/PAR lines from the groups' client file lines and the host's TID table. The BAR
    // form's button also closes its window through the host's WPF RoutedCommand, so the BAR test calls the
    // manager as that button does.
    public class ClientFileTests : PnrAssistSession
    {
        public ClientFileTests()
        {
            // The TIDs are matched as prefixes, and the last match wins. "NP.JONES" matches only
            // "NP.", which gives TID 1 and the data "JONES". "NP.SMITH" matches both "NP." and
            // "NP.S", so it gets TID 2, and removing "NP.S" leaves "MITH".
            PnrAssistHost.TidParametersService.TidParameters.Add(new TidParameter { TID = 1, ApolloFormat = "NP.", GalileoFormat = "N." });
            PnrAssistHost.TidParametersService.TidParameters.Add(new TidParameter { TID = 2, ApolloFormat = "NP.S", GalileoFormat = "N.S" });
            // A BAR takes this session PCC, while a PAR takes the PCC passed to its form.
            StandInHost.CoreService.CurrentTEControl.Connection.HostUserSettings.CurrentPcc = "9XY";
        }

        private static AccountActivity Profile(string name, params GroupClientFileLine[] lines)
        {
            var profile = new AccountActivity { Activity = new Activity { ActivityName = name } };
            // ClientFileLine 5 and MoveIndicator "Y" are copied onto each created line, as the BAR
            // test checks.
            profile.AccountActivityGroup.Add(new AccountActivityGroup
            {
                Type = eGroupType.Controls, UniqueName = "G", ClientFileLine = 5, MoveIndicator = "Y",
                Controls = { TextBox("NAME", "SMITH") }, GroupClientFileLine = lines.ToList()
            });
            return profile;
        }

        /// <summary>
        /// The host defaults to 0. The tests pair host 0 with Apollo formats and host 1 with
        /// Galileo formats.
        /// </summary>
        private static GroupClientFileLine Line(string command, int host = 0) => new GroupClientFileLine { Command = command, Host = host };

        [Fact]
        public void BarIsCreatedFromTheFormsClientFileLines()
        {
            var form = (ProfileCreationFormViewModel)Activities.CreateBarViewModel(Profile("BAR CREATION", Line("NP.JONES")));
            form.ClientFileName = "ACME";

            PnrAssistContainer.Instance.Resolve<IClientFileManager>().CreateBar(form);

            var created = PnrAssistHost.ClientFileService.Created.Single();
            // A BAR has no parent and carries the session PCC "9XY".
            Assert.Equal(("ACME", true, "9XY", (string)null), (created.Name, created.IsBar, created.Pcc, created.ParentBar));
            var line = created.Lines.Single();
            Assert.Equal((5, "Y", "JONES", 1), (line.LineNumber, line.MoveIndicator, line.Data, line.Tid));
        }

        [Fact]
        public void ParIsCreatedUnderItsBarWhenTheFormIsSubmitted()
        {
            // The arguments give the parent BAR, the PCC and a flag. false here creates a PAR
            // record, while true, in the PNR test, sends entries instead.
            var form = (ProfileCreationFormViewModel)Activities.CreateParViewModel(Profile("PAR CREATION", Line("NP.JONES")), "ACME", "1AB2", false);
            form.ClientFileName = "SMITHPAR";

            Submit(form);

            var created = PnrAssistHost.ClientFileService.Created.Single();
            Assert.Equal(("SMITHPAR", false, "1AB2", "ACME"), (created.Name, created.IsBar, created.Pcc, created.ParentBar));
            Assert.Equal("JONES", created.Lines.Single().Data);
            Assert.Equal(new[] { Resources.ParCreatedWithSuccess }, HostTerminal.Output);
        }

        [Fact]
        public void ParFormWithoutAFileNameIsNotSubmitted()
        {
            // The file name is left unset, so submitting creates nothing.
            Submit(Activities.CreateParViewModel(Profile("PAR CREATION", Line("NP.JONES")), "ACME", "1AB2", false));

            Assert.Empty(PnrAssistHost.ClientFileService.Created);
        }

        [Fact]
        public void PnrCreationSendsTheClientFileLinesAsEntries()
        {
            // Only the host-0 line is sent, with [NAME] replaced by SMITH. No client file is
            // created, and PNR auto-refresh ends up enabled.
            Submit(Activities.CreateParViewModel(Profile("PAR CREATION", Line("NP.[NAME]"), Line("N.GALILEO", 1)), "ACME", "1AB2", true));

            Assert.Equal(new[] { "NP.SMITH" }, HostTerminal.SentEntries);
            Assert.Empty(PnrAssistHost.ClientFileService.Created);
            Assert.True(StandInHost.CoreService.PnrAutoRefreshEnabled);
        }

        /// <summary>
        /// A line tagged for the other host gives no line at all, as Apollo with host 1 shows.
        /// [CITY] points at a box with no value and also gives none. Each empty result also posts
        /// the message about no configured lines.
        /// </summary>
        [Theory]
        [InlineData(Gds.Apollo, 0, "NP.JONES", "JONES", 1)]
        [InlineData(Gds.Apollo, 0, "NP.[NAME]", "MITH", 2)]
        [InlineData(Gds.Galileo, 1, "N.[NAME]", "MITH", 2)]
        [InlineData(Gds.Apollo, 1, "NP.JONES", null, 0)]
        [InlineData(Gds.Apollo, 0, "[CITY]", null, 0)]
        public void LineTakesTheLastMatchingTidOfTheCurrentHost(Gds gds, int host, string command, string data, int tid)
        {
            PnrAssistHost.TraveldataService.CurrentGds = gds;
            var profile = Profile("BAR CREATION", Line(command, host));
            profile.AccountActivityGroup[0].Controls.Add(TextBox("CITY"));
            var form = (ProfileCreationFormViewModel)Activities.CreateBarViewModel(profile);

            PnrAssistContainer.Instance.Resolve<IClientFileManager>().CreateBar(form);

            var lines = PnrAssistHost.ClientFileService.Created.Single().Lines;
            Assert.Equal(data == null ? new (string, int)[0] : new[] { (data, tid) }, lines.Select(l => (l.Data, l.Tid)));
            Assert.Equal(data == null, StandInHost.CoreService.Messages.Contains(Resources.No_configured_client_file_lines));
        }

        [Fact]
        public void LineWithoutATidStopsTheBar()
        {
            // "RM.X" matches neither TID. The exception stops the whole BAR, so the valid first
            // line is not saved either.
            var form = (ProfileCreationFormViewModel)Activities.CreateBarViewModel(Profile("BAR CREATION", Line("NP.JONES"), Line("RM.X")));

            var error = Assert.Throws<ArgumentException>(() => PnrAssistContainer.Instance.Resolve<IClientFileManager>().CreateBar(form));

            Assert.Equal(string.Format(Resources.Client_file_line_not_supported_warning, "RM.X"), error.Message);
            Assert.Empty(PnrAssistHost.ClientFileService.Created);
        }

        [Fact]
        public void BarNeedsAnEmptyBooking()
        {
            // A record locator makes the booking non-empty, so the BAR form is refused and the
            // host shows the message to end the PNR first.
            Booking.RecordLocator = "ABC123";

            Assert.Null(Activities.CreateBarViewModel(Profile("BAR CREATION", Line("NP.JONES"))));
            Assert.Equal(new[] { Resources.Error_MustEndPnrBeforeCreateParBar }, StandInHost.CoreService.Messages);
        }
    }
}
