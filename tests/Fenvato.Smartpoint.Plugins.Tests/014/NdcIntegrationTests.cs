/*
 * Tests the NDC integration plug-in through its commands, terminal entries, booking-file extension
 * methods and wrapper classes, with LocalAnswer providing the web service replies. The constructor
 * resets the host, clears both cached carrier lists, loads and starts the plug-in, then sets
 * sign-on ZZ1, PCC ABC1, environment qa1 and the reply to the agent e-mail query. The feature-flag
 * tests point the FeatureFlagApi_qa1 setting at the local service, and the carrier tests point
 * WebRequestWrapper.ApiBaseAddress there. Booking and Segment build booking files whose header,
 * segment statuses and NDC indicators decide how each booking is classified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.HybridCommonModule.Implementations;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Enums;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Wrappers;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part014
{
    public class NdcIntegrationTests
    {
        public NdcIntegrationTests()
        {
            StandInHost.Reset();
            // Both lists are static, so clearing them keeps a carrier list set or fetched in one
            // test from carrying into the next.
            NdcCarrierHelper.NdcCarrierList = null;
            ReferenceDataHelperWrapper.NdcCarrierList = null;
            StandInHost.LoadPlugins(new[] { typeof(NdcIntegrationPlugin.Plugin).Assembly });
            StandInHost.Start();
            HostSession.AgentSignOn = "ZZ1";
            UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc = "ABC1";
            // The environment name qa1 matches the FeatureFlagApi_qa1 settings key that the
            // feature tests fill with the service address.
            HostSession.Environment = "qa1";
            // The e-mail query is built from sign-on ZZ1; the // in the reply is read as @, as the
            // context check and the token entry below show.
            HostTerminal.Responses["STD/ZZ1/*EM"] = "EMAIL JOHN.SMITH//EXAMPLE.COM";
        }

        /// <summary>
        /// With LH,BA, BA is in the service list, so the whole list AA,BA comes back and not just
        /// the match; with LH alone the result is empty.
        /// </summary>
        [Theory]
        [InlineData("LH,BA", "AA,BA")]
        [InlineData("LH", "")]
        public void GetNdcCarriersGivesTheServiceListWhenARequestedCarrierIsNdc(string requested, string expected)
        {
            using (var service = new LocalAnswer("[{\"Code\":\"AA\"},{\"Code\":\"BA\"}]"))
            {
                // The carrier lookup goes to ApiBaseAddress, so the local answer decides which
                // carriers count as NDC.
                WebRequestWrapper.ApiBaseAddress = new Uri(service.Url);

                var result = CoreHelper.Instance.InvokePluginCommand("GetNdcCarriers", new Dictionary<string, object> { { "CarrierCodeList", requested.Split(',').ToList() } });

                Assert.Equal(expected.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), (List<string>)result["NdcCarrierList"]);
            }
        }

        [Fact]
        public void IsFeatureEnabledAsksTheFeatureServiceForEveryFlagOfThePcc()
        {
            using (var service = new LocalAnswer("{\"show_air_banner\":true}"))
            {
                // The request names each flag in upper case along with the PCC and e-mail, both
                // lower-cased, yet the answer's lower-case key still turns AirAvailability on.
                Settings.Default["FeatureFlagApi_qa1"] = service.Url + "featureFlags";

                var result = CoreHelper.Instance.InvokePluginCommand("IsFeatureEnabled", new Dictionary<string, object> { { "source", "AirAvailability" } });

                Assert.Equal(true, result["result"]);
                // Assert.Single shows that all the flags are fetched in one request rather than
                // one request per flag.
                string request = Assert.Single(service.Bodies);
                Assert.Contains("\"SHOW_AIR_BANNER\"", request);
                Assert.Contains("\"SHOW_NEW_NDC_ICON\"", request);
                Assert.Contains("\"context\":{\"pcc\":\"abc1\",\"email\":\"john.smith@example.com\"}", request);
            }
        }

        /// <summary>
        /// The rows show false for a source whose flag is false, for an unknown source, for another
        /// system type, and for an empty service address.
        /// </summary>
        [Theory]
        [InlineData("CarAvailability", Gds.Galileo, null)]
        [InlineData("NoSuchSource", Gds.Galileo, null)]
        [InlineData("AirAvailability", Gds.Apollo, null)]
        [InlineData("AirAvailability", Gds.Galileo, "")]
        public void IsFeatureEnabledIsOffForAnOffOrUnknownFlagAnotherSystemOrNoService(string source, Gds gds, string serviceUrl)
        {
            using (var service = new LocalAnswer("{\"SHOW_AIR_BANNER\":true,\"SHOW_CAR_BANNER\":false}"))
            {
                // A null row value means the live local service is used, so only the last row runs
                // without one.
                Settings.Default["FeatureFlagApi_qa1"] = serviceUrl ?? service.Url;
                UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds = gds;

                var result = CoreHelper.Instance.InvokePluginCommand("IsFeatureEnabled", new Dictionary<string, object> { { "source", source } });

                Assert.Equal(false, result["result"]);
            }
        }

        [Theory]
        [InlineData("N", "N", false)]
        [InlineData("N", null, true)]
        public void BookingFileFeatureIsOffForABookingOfOnlyNdcAirSegments(string firstIndicator, string secondIndicator, bool expected)
        {
            // With both flags true, a booking whose air segments all carry indicator N counts as
            // NDC-only and hides the banner; one segment without the indicator shows it again.
            using (var service = new LocalAnswer("{\"SHOW_BOOKING_FILE_BANNER\":true,\"HIDE_FOR_NDC_ONLY_BOOKING\":true}"))
            {
                Settings.Default["FeatureFlagApi_qa1"] = service.Url;
                PnrHelper.Instance.CurrentBookingFile = Booking("NDC BOOKING", Segment(1, "BA", "HK", firstIndicator), Segment(2, "LH", "HK", secondIndicator));

                var result = CoreHelper.Instance.InvokePluginCommand("IsFeatureEnabled", new Dictionary<string, object> { { "source", "HostCommandBookingFile" } });

                Assert.Equal(expected, result["result"]);
            }
        }

        [Theory]
        [InlineData("ABC123", "/trip-summary/ABC123")]
        [InlineData(null, null)]
        public void LaunchSpcOpensTheRouteOfItsSourceWhenItsFeatureIsOn(string recordLocator, string route)
        {
            using (var service = new LocalAnswer("{\"SHOW_BOOKING_FILE_BANNER\":true}"))
            {
                Settings.Default["FeatureFlagApi_qa1"] = service.Url;
                HostSession.WorkflowId = "WF1";
                // A workflow id and a terminal window are set up first;
                // OpenSpcSearchWithoutAWorkflowShowsTheEmulationMessageAndOpensNoWindow shows the
                // outcome without a workflow.
                UIHelper.Instance.SmartTerminalWindows.Add(new SmartpointWindow());
                var parameters = new Dictionary<string, object> { { "source", "HostCommandBookingFile" }, { "recordLocator", recordLocator } };

                var result = CoreHelper.Instance.InvokePluginCommand("LaunchSPC", parameters);

                // A record locator gives true and opens that locator's trip-summary route with
                // route option *R; a null locator gives false and opens nothing.
                Assert.Equal(route != null, result["result"]);
                // The browser helper is resolved by key from the container and keeps the model it
                // was last asked to open; null means no window was opened.
                var opened = ((BrowserHelperWrapper)SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper")).OpenedModel;
                Assert.Equal(route, opened?.CompanionPath);
                Assert.Equal(route == null ? null : "*R", opened?.RouteOption);
            }
        }

        /// <summary>
        /// The banner is matched regardless of case. A listed carrier with HK is Found and with TK
        /// is FoundWithScheduleChange, an unlisted carrier is NotFound, and a header without the
        /// banner makes a GDS booking.
        /// </summary>
        [Theory]
        [InlineData("** ndc booking **", "BA", "HK", true, false, NdcSegmentStatus.Found)]
        [InlineData("** NDC BOOKING **", "BA", "TK", true, false, NdcSegmentStatus.FoundWithScheduleChange)]
        [InlineData("** NDC BOOKING **", "LH", "HK", true, false, NdcSegmentStatus.NotFound)]
        [InlineData("AGENCY XYZ", "BA", "HK", false, true, NdcSegmentStatus.NotFound)]
        public void BookingIsClassifiedByBannerCarrierAndSegmentStatus(string header, string carrier, string status, bool ndc, bool gds, NdcSegmentStatus segmentStatus)
        {
            // Sets the NDC carrier list directly, with BA as the only NDC carrier.
            NdcCarrierHelper.NdcCarrierList = new List<string> { "BA" };
            BookingFile booking = Booking(header, Segment(1, carrier, status, "N"));

            Assert.Equal(ndc, booking.IsNdcBooking());
            Assert.Equal(gds, booking.IsGdsBooking());
            Assert.Equal(segmentStatus, booking.IsValidNdcBooking());
        }

        /// <summary>
        /// The rows show Ticketed only with an authorization remark and DCS MIRROR INFO ADDED as
        /// the last invoice remark. A later TICKET CANCELLED or ITINERARY MODIFIED gives
        /// NotTicketed, and an ITINERARY MODIFIED before it gives ScheduleChange.
        /// </summary>
        [Theory]
        [InlineData("AUTHORIZATION NUMBER 1234", "DCS MIRROR INFO ADDED", NdcBookingStatus.Ticketed)]
        [InlineData("AUTHORIZATION NUMBER 1234", "DCS MIRROR INFO ADDED|TICKET CANCELLED", NdcBookingStatus.NotTicketed)]
        [InlineData("", "DCS MIRROR INFO ADDED", NdcBookingStatus.NotTicketed)]
        [InlineData("AUTHORIZATION NUMBER 1234", "ITINERARY MODIFIED|DCS MIRROR INFO ADDED", NdcBookingStatus.ScheduleChange)]
        [InlineData("AUTHORIZATION NUMBER 1234", "DCS MIRROR INFO ADDED|ITINERARY MODIFIED", NdcBookingStatus.NotTicketed)]
        public void TicketingStatusComesFromTheRemarksInTheirOrder(string remark, string invoiceRemarks, NdcBookingStatus expected)
        {
            NdcCarrierHelper.NdcCarrierList = new List<string> { "BA" };
            BookingFile booking = Booking("NDC BOOKING", Segment(1, "BA", "HK", "N"));
            booking.Remarks.Add(new BookingFileRemark { Number = 1, Text = remark });
            // Invoice remarks are numbered from 1 in the order given, and the expected status
            // depends on that order.
            booking.InvoiceRemarks.AddRange(invoiceRemarks.Split('|').Select((text, i) => new BookingFileRemark { Number = i + 1, Text = text }));

            Assert.Equal(expected, booking.IsNdcBookingTicketed());
        }

        /// <summary>
        /// With SS GDS segments beside the NDC one, pricing the whole booking, a mixed range (1-2,
        /// 1.2, or 1-4 past the end) or TKPDAD is blocked. FQ*, pricing only the NDC segment or
        /// only GDS segments, TKP1, and any entry when the GDS segments are OS go through.
        /// </summary>
        [Theory]
        [InlineData("FQ", "SS", "NdcPricingMessage")]
        [InlineData("FQS1-2", "SS", "NdcPricingMessage")]
        [InlineData("FQS1.2", "SS", "NdcPricingMessage")]
        [InlineData("FQS1-4", "SS", "NdcPricingMessage")]
        [InlineData("TKPDAD", "SS", "NdcTicketingMessage")]
        [InlineData("FQ*", "SS", null)]
        [InlineData("FQS1", "SS", null)]
        [InlineData("FQS2-3", "SS", null)]
        [InlineData("TKP1", "SS", null)]
        [InlineData("FQ", "OS", null)]
        [InlineData("TKPDAD", "OS", null)]
        public void PricingAndTicketingOfABookingWithNdcAndGdsSegmentsAreBlocked(string entry, string gdsSegmentStatus, string message)
        {
            // The using declaration disposes the service when the method ends.
            using var service = new LocalAnswer("[{\"Code\":\"BA\"}]");
            WebRequestWrapper.ApiBaseAddress = new Uri(service.Url);
            PnrHelper.Instance.CurrentBookingFile = Booking("NDC BOOKING", Segment(1, "BA", "HK", "N"), Segment(2, "LH", gdsSegmentStatus, null), Segment(3, "LH", gdsSegmentStatus, null));

            var result = StandInHost.Enter(entry);

            Assert.Equal(message != null, result.Handled);
            Assert.Equal(message == null ? new[] { entry } : new string[0], HostTerminal.SentEntries);
            if (message != null)
            {
                // A blocked entry shows exactly one line, the named text from
                // UnlocalizableResources.
                Assert.Equal(new[] { UnlocalizableResources.ResourceManager.GetString(message) }, HostTerminal.Output);
            }
        }

        [Theory]
        [InlineData("#ndc", "NdcEmulationMessage")]
        [InlineData("#ENVON", "NdcSmartpointRestartPrompt")]
        public void LaunchAndEnvironmentEntriesAreTakenByThePlugin(string entry, string message)
        {
            var result = StandInHost.Enter(entry);

            Assert.True(result.Handled);
            Assert.Empty(HostTerminal.SentEntries);
            Assert.Equal(Resources.ResourceManager.GetString(message), HostTerminal.Output.First());
            // No message-box answer is queued here, so the #ENVON prompt does not lead to a
            // restart.
            Assert.False(CoreHelper.Instance.RestartRequested);
        }

        [Fact]
        public void AgentWhoAnswersYesToTheEnvironmentPromptRestartsTheHost()
        {
            // The answer is queued before the entry, so the prompt raised by #ENVON receives Yes.
            StandInHost.AnswerMessageBoxes("Yes");

            Assert.True(StandInHost.Enter("#ENVON").Handled);

            Assert.True(CoreHelper.Instance.RestartRequested);
        }

        [Fact]
        public void NdcAgentAlertOpensTheAirlineDirectWindowOnTheAdvertisedFlight()
        {
            HostSession.WorkflowId = "WF1";
            UIHelper.Instance.SmartTerminalWindows.Add(new SmartpointWindow());
            // ExtUrl carries the #NDCAPP marker followed by an ad request of carrier, date, origin
            // and destination, which RcbAction opens as a /flights search.
            var alert = new AgentAlertMessage { ExtUrl = "https://#NDCAPP-BA12JUNLHRJFK" };
            AgentAlertsHelper.Instance.MessagesCollection.Add(alert);

            alert.RcbAction();

            var parameters = Assert.IsType<NdcParameters>(((BrowserHelperWrapper)SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper")).OpenedModel);
            Assert.Equal("/flights", parameters.CompanionPath);
            // Pcc comes from the connection's current PCC, set in the constructor.
            Assert.Equal("ABC1", parameters.Pcc);
            Assert.Matches("\"from\":\"LHR\",\"to\":\"JFK\".*\"carrier\":\"BA\"", parameters.GetSearchPanelInfo());
        }

        /// <summary>
        /// The first row shows a token split across reply lines joined up to /END; the other rows,
        /// with no e-mail on file or with no sign-on, expect an empty token.
        /// </summary>
        [Theory]
        [InlineData("ZZ1", "EMAIL JOHN.SMITH//EXAMPLE.COM", ">\nTOKEN/AB12\nCD34/END", "AB12CD34")]
        [InlineData("ZZ1", "EMAIL NONE ON FILE", ">\nTOKEN/AB12CD34", "")]
        [InlineData(null, "EMAIL JOHN.SMITH//EXAMPLE.COM", ">\nTOKEN/AB12CD34", "")]
        public void SessionTokenIsReadForTheAgentsEmailAddress(string agent, string emailReply, string tokenReply, string token)
        {
            HostSession.AgentSignOn = agent;
            HostTerminal.Responses["STD/ZZ1/*EM"] = emailReply;
            // The token entry carries the e-mail read from the first reply, with // turned into @.
            HostTerminal.Responses["ZTOKENCREATESPCTAS/JOHN.SMITH@EXAMPLE.COM"] = tokenReply;
            var uiHelper = SmartpointContainer.Instance.Resolve<IUIHelperWrapper>();
            // The wrapper is built by hand rather than resolved, so the test chooses each
            // retriever it uses.
            var sessionToken = new SessionTokenWrapper(new CachedEmailRetriever(new EmailRetriever(uiHelper)), new ByPassLoginSessionTokenRetriever(uiHelper));

            Assert.Equal(token, sessionToken.GetSessionToken());
        }

        [Fact]
        public void OpenSpcSearchWithoutAWorkflowShowsTheEmulationMessageAndOpensNoWindow()
        {
            // With no workflow id set, the command returns null, prints the emulation message and
            // opens no window.
            var result = CoreHelper.Instance.InvokePluginCommand("OpenSPCSearch", new Dictionary<string, object>());

            Assert.Null(result);
            Assert.Equal(new[] { Resources.NdcEmulationMessage }, HostTerminal.Output);
            Assert.Null(((BrowserHelperWrapper)SmartpointContainer.Instance.ResolveKeyed<IBrowserHelperWrapper>("BrowserHelper")).OpenedModel);
        }

        [Fact]
        public void AdRequestFillsTheSearchPanelOfTheWindowParameters()
        {
            // (NdcParameters' URL constructor is left out: under Mono, HttpUtility swaps the process's configuration
            // for a web one, which empties the app settings that part 003's tests read.)
            var parameters = SmartpointContainer.Instance.Resolve<NdcSegmentHelper>().PopulateSearchFromAdRequest(new NdcParameters(), "BA12JUNLHRJFK/BAD/BA20JUNJFKLHR");

            // Segments of the ad request are split on /; BAD is skipped, each remaining segment
            // becomes an OnD keyed 0 and 1 in order, and their shared carrier goes into modifiers.
            Assert.Matches(
                "^{\"OnDs\":{\"0\":{\"fields\":{\"from\":\"LHR\",\"to\":\"JFK\",\"date\":\"12Jun\"}},\"1\":{\"fields\":{\"from\":\"JFK\",\"to\":\"LHR\",\"date\":\"20Jun\"}}},\"modifiers\":{\"carrier\":\"BA\"}}$",
                parameters.GetSearchPanelInfo());
        }

        /// <summary>
        /// Every booking is end-transacted with record locator ABC123 and a BA vendor locator; only
        /// the header line and the segments vary.
        /// </summary>
        private static BookingFile Booking(string header, params AirSegment[] segments) => new BookingFile
        {
            RecordLocator = "ABC123",
            HasBeenEndTransacted = true,
            HeaderLines = new List<string> { header },
            Segments = segments.Cast<Segment>().ToList(),
            VendorLocators = { new VendorLocator { Vendor = new AirVendor("BA"), RecordLocator = "XYZ789" } },
        };

        /// <summary>
        /// A null ndcIndicator leaves AirNDCInd unset, which is how these tests mark GDS segments.
        /// </summary>
        private static AirSegment Segment(int number, string carrier, string status, string ndcIndicator) => new AirSegment
        {
            SegmentNumber = number,
            Carrier = new Carrier { Code = carrier },
            SegmentStatusCode = status,
            AirNDCInd = ndcIndicator,
        };
    }
}
