/*
 * Exercises TerminalEntryValidator and the GTID reader directly, without loading the plug-in. The
 * constructor resets the host, starts the library's bootstrapper so that IoC can resolve its
 * services, and books two segments for the checks on segment modifiers.
 */
using Caliburn.Micro;
using Fenvato.Controls.Bootstrapping;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Plugin;
using Fenvato.Smartpoint.Plugin.Helpers;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointClient.Factories.Interfaces;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part006
{
    // The entry rules of the hotel search hand-off on their own (the started plug-in: HotelRetailPluginTests).
    public class HotelRetailTests
    {
        public HotelRetailTests()
        {
            StandInHost.Reset();
            // The plug-in's Execute starts the Hotel Retail library this way; it sets up IoC with its services.
            new Bootstrapper(ApplicationStartupSource.Plugin, false);
            // With two segments booked, /S2 is handled and /S3 is not.
            PnrHelper.Instance.CurrentBookingFile = new BookingFile { Segments = { new Segment { SegmentNumber = 1 }, new Segment { SegmentNumber = 2 } } };
        }

        [Theory]
        [InlineData("HOA12DECLON", true)]
        [InlineData("HOCHI1234/N2", true)]
        [InlineData("HOA*R", false)]
        [InlineData("A10JUNLONNYC", false)]
        public void OnlyHotelSearchEntriesAreSupported(string entry, bool supported)
        {
            Assert.Equal(supported, new TerminalEntryValidator(entry).IsSupportedCommand);
        }

        /// <summary>
        /// An invalid date or an unsupported modifier still returns true, with a message for the
        /// agent. An unbooked segment, "HOA/S1" and HOA*R return false with no message.
        /// IsSegmentCommand reflects only an /S modifier, whether or not the entry can be handled.
        /// </summary>
        [Theory]
        [InlineData("HOA12DECLON", true, null, false)]
        [InlineData("HOA12DECLON/S2", true, null, true)]
        [InlineData("HOA12DECLON/S3", false, null, false)]
        [InlineData("HOA/S1", false, null, true)]
        [InlineData("HOA32DECLON/S1", true, "INVALID CHECK-IN DATE 32DEC", true)]
        [InlineData("HOCHI1234/X9", true, "MODIFIER X9 NOT SUPPORTED IN HOTEL RETAIL", false)]
        [InlineData("HOA*R", false, null, false)]
        public void SearchIsHandledWhenItsSegmentIsBookedAndItConverts(string entry, bool canHandle, string message, bool segmentCommand)
        {
            var validator = new TerminalEntryValidator(entry);

            Assert.Equal(canHandle, validator.CanHandle(out string shown, true));
            Assert.Equal(message, shown);
            Assert.Equal(segmentCommand, validator.IsSegmentCommand);
        }

        [Fact]
        public void SegmentSearchWithoutBookingFileIsNotHandled()
        {
            PnrHelper.Instance.CurrentBookingFile = null;

            Assert.False(new TerminalEntryValidator("HOA12DECLON/S1").CanHandle(out _, false));
        }

        [Fact]
        public void GtidIsReadFromTheAgentsWorkAreaAndKeptOnceFound()
        {
            var desktop = IoC.Get<IDesktopFactory>();

            // The first read gets no reply and returns null. The second finds the token after
            // "PRINTER GTID" in a reply of several lines. The third returns the kept value without
            // asking again, so OP/WL is sent exactly twice.
            Assert.Null(TrackingHelper.GetGtid(desktop));
            HostTerminal.Responses["OP/WL"] = "AGENCY WORK AREA\nPRINTER GTID 5A1B2C\nEND";
            Assert.Equal("5A1B2C", TrackingHelper.GetGtid(desktop));
            HostTerminal.Responses["OP/WL"] = "PRINTER GTID 9Z9Z9Z";
            Assert.Equal("5A1B2C", TrackingHelper.GetGtid(desktop));
            Assert.Equal(new[] { "OP/WL", "OP/WL" }, HostTerminal.SentEntries);
        }
    }
}
