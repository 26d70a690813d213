using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using SmartButtons.Classes;
using SmartButtons.Interfaces;
using SmartButtons.Models.Rules;
using SmartButtons.ProcessingLogic;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part015
{
    // The script engine (ButtonConfig holds the form's Grid, the plug-in its WPF view) needs WPF, which does not
    // run here; these tests go through the rules it rests on that need none.
    public class SmartButtonsTests
    {
        public SmartButtonsTests()
        {
            StandInHost.Reset();
        }

        // %ListOfAirSegments(...)% and the segment template editor write each segment through its template.
        [Theory]
        [InlineData("{CarrierCode}{FlightNumber} {OriginAirportCode}{DestinationAirportCode} {BookingClass} {SegmentStatusCode}", "LH908 FRALHR Y HK")]
        [InlineData("{SegmentNumber}. {DepartureDateTime(ddMMM, en-GB)} {ArrivalDateTime(HHmm, en-GB)}", "1. 15FEB 1305")]
        [InlineData("{CarrierCode} {NoSuchElement}", "LH {NoSuchElement}")]
        public void AirSegmentIsWrittenThroughTheTemplate(string template, string expected)
        {
            var segment = new AirSegment(new AirVendor("LH"), 908, new IataLocation("FRA", LocationType.Airport), new IataLocation("LHR", LocationType.Airport),
                "Y", new DateTime(2022, 2, 15, 11, 0, 0), new DateTime(2022, 2, 15, 13, 5, 0), AirSegmentRequestStatus.Confirmed, null)
            {
                SegmentNumber = 1,
                SegmentStatusCode = "HK"
            };

            Assert.Equal(expected, GdsVariables.GetElementWithDataBasedOnTemplate(template, GdsVariables.AirSegmentVariables, segment));
        }

        // A car segment without rates writes its rate tokens empty; the last date to ticket keeps its slashes on any locale.
        [Fact]
        public void CarWithoutRatesAndTicketingDateAreWrittenAsTheHostReadsThem()
        {
            Assert.Equal("/ ", GdsVariables.GetElementWithDataBasedOnTemplate("{RateType}/{UnitRateAmount} ", GdsVariables.CarSegmentVariables, new CarRentalSegment()));

            var booking = new BookingFile { FareDataExistsInd = true, FiledFares = new ReadOnlyCollection<AirFiledFareQuote>(new[]
                { new AirFiledFareQuote { Fares = { new AirFiledFare { TrueLastDateToTicket = new DateTime(2022, 2, 15) } } } }) };
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("15/02/2022", GdsVariables.GetGdsData("%LastDateToTicketSingleFare%", ref booking));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        // A booking value's format may hold dots.
        [Fact]
        public void BookingValueIsWrittenWithADottedFormat()
        {
            var segment = new AirSegment { StartDateTime = new DateTime(2022, 2, 15, 11, 0, 0) };

            Assert.Equal("15.02.2022", new BookingFileBrowser().GetPropertyValue(segment, "StartDateTime#dd.MM.yyyy"));
        }

        public static IEnumerable<object[]> Rules => new[]
        {
            new object[] { new RequireRule(), "", false },
            new object[] { new RequireRule(), " A", true },
            new object[] { new NumericOnly(), "12A", false },
            new object[] { new NumericOnly(), "", true },
            new object[] { new AlphabeticalOnly(), "LON", true },
            new object[] { new AlphaNumericOnly(), "A1-", false },
            new object[] { new RegExRule("^[A-Z]{3}$"), "LON", true },
            new object[] { new RegExRule("^[A-Z]{3}$"), "LOND", false },
            new object[] { new MaxNumberValue(10), "10.5", false },
            new object[] { new MinNumberValue(1), "1", true },
            new object[] { new MaxRule(3), "ABCD", false },
            new object[] { new MinRule(2), "A", false },
        };

        // The question forms check each field with its rules before the script goes on.
        [Theory]
        [MemberData(nameof(Rules))]
        public void FormFieldRuleAcceptsOrRejectsTheValue(IRule rule, string input, bool valid)
        {
            rule.Validate(input);

            Assert.Equal(valid, rule.IsValid);
        }
    }
}
