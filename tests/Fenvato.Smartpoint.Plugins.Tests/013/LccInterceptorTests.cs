/*
 * Exercises the LccInterceptor plug-in in three ways: through its named plug-in commands, through
 * terminal entries typed via StandInHost, and through reflection into its non-public helpers, its
 * validators and its IsApisNeeded flag. Before each test the constructor resets the host, loads
 * only this plug-in's assembly and starts it. HostTerminal.Responses seeds the reply to a given
 * entry, while SentEntries and Output record what the plug-in sent and displayed. Segment gives
 * every segment the same departure day, so the day-and-month part of each expected sell entry is
 * the same.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part013
{
    public class LccInterceptorTests
    {
        /// <summary>
        /// Assembly of the plug-in, used to look up its non-public types by full name.
        /// </summary>
        private static readonly Assembly Plugin = typeof(LccInterceptor.LccInterceptor).Assembly;

        public LccInterceptorTests()
        {
            StandInHost.Reset();
            StandInHost.LoadPlugins(new[] { Plugin });
            StandInHost.Start();
        }

        private static Dictionary<string, object> Invoke(string command, params object[] keysAndValues)
        {
            var parameters = new Dictionary<string, object>();
            // Arguments are read two at a time as key then value, so keysAndValues needs an even
            // length; a repeated key keeps its last value.
            for (int i = 0; i < keysAndValues.Length; i += 2) parameters[(string)keysAndValues[i]] = keysAndValues[i + 1];
            return CoreHelper.Instance.InvokePluginCommand(command, parameters);
        }

        // The plug-in's internal helpers, called as its WPF screens and wizards call them.
        private static object CallInternal(string type, string method, params object[] args) =>
            Plugin.GetType("Fenvato.Smartpoint.Plugins.LccInterceptor." + type)
                  .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static, null, args.Select(a => a.GetType()).ToArray(), null)
                  .Invoke(null, args);

        /// <summary>
        /// Reads the non-public static IsApisNeeded property, which the sell and entry tests expect
        /// to follow the latest host reply.
        /// </summary>
        private static bool IsApisNeeded() =>
            (bool)typeof(LccInterceptor.LccInterceptor).GetProperty("IsApisNeeded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// All segments share one fixed departure date and differ only in carrier, flight, class
        /// and route.
        /// </summary>
        private static AirSegment Segment(string carrier, int flight, string bookingClass, string from, string to) => new AirSegment
        {
            Carrier = new Carrier { Code = carrier },
            FlightNumber = flight,
            BookingClass = bookingClass,
            StartDateTime = new DateTime(2027, 6, 12),
            Origin = new IataLocation { Code = from },
            Destination = new IataLocation { Code = to },
        };

        /// <summary>
        /// The IsLowCostEntry rows show that an availability entry counts only when its carrier
        /// qualifier names a low-cost carrier, and that a bare qualifier with no availability part
        /// does not. U2 qualifies for visual sell, while FR is only an interceptor carrier.
        /// </summary>
        [Theory]
        [InlineData("IsLowCostInterceptorCarrier", "Carrier", "FR", "IsLowCost", true)]
        [InlineData("IsLowCostInterceptorCarrier", "Carrier", "BA", "IsLowCost", false)]
        [InlineData("IsLowCostCarrierWithVisualSellEnabled", "Carrier", "U2", "IsLowCost", true)]
        [InlineData("IsLowCostCarrierWithVisualSellEnabled", "Carrier", "FR", "IsLowCost", false)]
        [InlineData("IsLowCostEntry", "Command", "A12JUNLGWBCN*U2/", "IsLowCostEntry", true)]
        [InlineData("IsLowCostEntry", "Command", "A12JUNLGWBCN*BA/", "IsLowCostEntry", false)]
        [InlineData("IsLowCostEntry", "Command", "*U2", "IsLowCostEntry", false)]
        [InlineData("GetCarrierSpecificBookingClass", "CarrierCode", "U2", "BookingClass", "Y")]
        [InlineData("IsLowCostInterceptorPlugginPressent", "Carrier", "U2", "IsPressent", true)]
        public void PluginCommandAnswersFromLowCostConfig(string command, string key, string value, string resultKey, object expected)
        {
            Assert.Equal(expected, Invoke(command, key, value)[resultKey]);
            // Whatever the command, the plug-in is expected to have stored
            // IsLowCostInterceptorPlugginPressent as true in general storage.
            Assert.Equal(true, CoreHelper.Instance.GetObjectFromGeneralStorage("IsLowCostInterceptorPlugginPressent"));
        }

        [Fact]
        public void CarrierWithoutOverrideHasNoSpecificClassAndMissingCodeGivesNull()
        {
            // A carrier with no class override gives an empty result dictionary, but omitting
            // CarrierCode altogether gives null rather than an empty dictionary.
            Assert.Empty(Invoke("GetCarrierSpecificBookingClass", "CarrierCode", "FR"));
            Assert.Null(Invoke("GetCarrierSpecificBookingClass"));
        }

        /// <summary>
        /// The rows show visual sell off without shared services, on with shared services and the
        /// first source and system type, and off with another source and system type.
        /// </summary>
        [Theory]
        [InlineData(false, DirectConnectCarrierSource.Speedgate, Gds.Galileo, false)]
        [InlineData(true, DirectConnectCarrierSource.Speedgate, Gds.Galileo, true)]
        [InlineData(true, DirectConnectCarrierSource.None, Gds.Nipponia, false)]
        public void VisualSellDependsOnSharedServicesSpeedgateAndGds(bool sharedServices, DirectConnectCarrierSource source, Gds gds, bool expected)
        {
            Properties.Settings.Default.UseSharedServices = sharedServices;
            UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.DirectConnectSource = source;
            UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds = gds;

            Assert.Equal(expected, Invoke("IsLowCostCarrierWithVisualSellEnabled", "Carrier", "U2")["IsLowCost"]);
        }

        [Theory]
        [InlineData("UpdateLastLowCostNeutralEntry", "IsLowCostNeutralEntry", "ISLASTENTRYLOWCOSTNEUTRALAVAILABILITY")]
        [InlineData("UpdateLastLowCostLinkEntry", "IsLowCostLinkEntry", "ISLASTENTRYLOWCOSTLINKAVAILABILITY")]
        public void UpdateLastLowCostEntryStoresTheFlagInTheTerminal(string command, string key, string storageKey)
        {
            var terminal = UIHelper.Instance.CurrentTEControl;

            // The flag travels with the terminal it belongs to and ends up in that terminal's own
            // storage under a fixed upper-case key.
            Invoke(command, "Terminal", terminal, key, true);

            Assert.Equal(true, terminal.GetObjectFromTerminalStorage(storageKey));
        }

        [Theory]
        [InlineData("FR 1234 K 13JUN BCNLGW HK2", false)]
        [InlineData(">ZAPIS/P1S2/", true)]
        public void SellLowCostSegmentsSendsLongSellsWithClassOverrideAndSetsApisFlag(string lastReply, bool apisNeeded)
        {
            // Only the second sell has a seeded reply; the result holds just that last reply, and
            // IsApisNeeded follows whether the reply contains the >ZAPIS marker.
            HostTerminal.Responses["0FR1234K12JUNBCNLGWNN2"] = lastReply;
            var segments = new Collection<AirSegment> { Segment("U2", 8001, "M", "LGW", "BCN"), Segment("FR", 1234, "K", "BCN", "LGW") };

            // The U2 segment booked in class M is sent in class Y, the U2 override from
            // GetCarrierSpecificBookingClass, while FR keeps K; both entries end in NN2 because
            // NumberOfSeats is 2.
            var result = Invoke("SellLowCostCarrierSegments", "Segments", segments, "NumberOfSeats", 2);

            Assert.Equal(new[] { "0U28001Y12JUNLGWBCNNN2", "0FR1234K12JUNBCNLGWNN2" }, HostTerminal.SentEntries);
            Assert.Equal(new[] { lastReply }, (ReadOnlyCollection<string>)result["SellLowCostCarrierSegments"]);
            Assert.Equal(apisNeeded, IsApisNeeded());
        }

        [Theory]
        [InlineData("U2", "M", 2027, "0U28001Y12JUNLGWBCNNN1")]
        [InlineData("FR", "K", 2027, "0FR8001K12JUNLGWBCNNN1")]
        [InlineData("FR", "K", 1, "")]
        public void LongSellFromAnAvailabilityLine(string carrier, string bookingClass, int year, string expected)
        {
            // A year of 1 selects DateTime.MinValue, for which the row expects an empty command
            // instead of a sell.
            var flight = new LccInterceptor.LccInterceptorFlight
            {
                CarrierCode = carrier, FlightNumber = "8001", OriginCode = "LGW", DestinationCode = "BCN",
                DepartureDate = year == 1 ? DateTime.MinValue : new DateTime(year, 6, 12),
            };

            // CallInternal picks the overload from the runtime types of the arguments, so
            // bookingClass must be a string and the seat count an int; any other type finds no
            // method.
            Assert.Equal(expected, CallInternal("Helper", "BuildLongSellCommand", flight, bookingClass, 1));
        }

        /// <summary>
        /// The second row shows that a currency line with a colon, or a booking without a vendor
        /// locator, leaves blanks in the filled entries instead of stopping them.
        /// </summary>
        [Theory]
        [InlineData("ABC123", "CURRENCY EUR", "DI.FT-LCC U2 LOC ABC123 TO BCN", "DI.FT-LCC TOTAL EUR 99.50 TAX 12.30")]
        [InlineData(null, "CURRENCY: EUR", "DI.FT-LCC U2 LOC  TO BCN", "DI.FT-LCC TOTAL  99.50 TAX 12.30")]
        public void ConfiguredEntriesAreFilledFromBookingAndTotalScreen(string locator, string currencyLine, string first, string second)
        {
            // Segments and VendorLocators use collection-initializer syntax, so the items are
            // added to the collections the BookingFile already holds.
            var booking = new BookingFile { Segments = { Segment("U2", 8001, "Y", "LGW", "BCN") } };
            if (locator != null) booking.VendorLocators.Add(new VendorLocator { RecordLocator = locator });
            // The expected entries take amount 99.50 from the TOTAL AMOUNT line and tax 12.30 from
            // the fees line, which uses a middle-dot separator.
            var screen = new ReadOnlyCollection<string>(new[] { ">Z*FF1", "TOTAL AMOUNT EUR 99.50", currencyLine, "TOTAL FEES·12.30" });

            // AddEntries is checked only by what it sends, so SentEntries must hold exactly the
            // two filled templates.
            CallInternal("CustomEntriesHelper", "AddEntries", screen, booking);

            Assert.Equal(new[] { first, second }, HostTerminal.SentEntries);
        }

        [Fact]
        public void TotalAmountLineWithoutAnAmountIsReadPromptly()
        {
            var booking = new BookingFile { Segments = { Segment("U2", 8001, "Y", "LGW", "BCN") } };
            var screen = new ReadOnlyCollection<string>(new[] { "TOTAL AMOUNT TO BE CONFIRMED BY THE AIRLINE", "CURRENCY EUR" });

            // Running on a worker with a five-second limit makes a parse that never finishes on an
            // amount-less line fail the test instead of hanging it.
            Assert.True(Task.Run(() => CallInternal("CustomEntriesHelper", "AddEntries", screen, booking)).Wait(5000));
            // The currency is still filled from the next line, while the amount and tax come out
            // blank.
            Assert.Equal("DI.FT-LCC TOTAL EUR  TAX ", HostTerminal.SentEntries.Last());
        }

        /// <summary>
        /// The rows show that a pattern only has to match somewhere in the text ('x123y' passes),
        /// that an empty mandatory field gets the mandatory message, and that an MMyy rule rejects
        /// month 13.
        /// </summary>
        [Theory]
        [InlineData("[0-9]{3,4}", false, "x123y", true, "")]
        [InlineData("[0-9]{3,4}", true, "", false, "Mandatory field error")]
        [InlineData("[a-zA-Z]{2,}/[a-zA-Z]{1,}", true, "SMITH JOHN", false, "Wrong format. Example: X")]
        [InlineData("MMyy", true, "0427", true, "")]
        [InlineData("MMyy", true, "1327", false, "Wrong format. Example: X")]
        public void WizardFieldRules(string rule, bool mandatory, string value, bool valid, string message)
        {
            Type validatorType = Plugin.GetType("Fenvato.Smartpoint.Plugins.LccInterceptor.CustomControlValidator");
            // The constructor takes the rule, the mandatory flag and the example text, which
            // appears in the wrong-format message as 'Example: X'.
            object validator = Activator.CreateInstance(validatorType, rule, mandatory, "X");
            // The null slot receives the method's out message; reflection writes it back into
            // args, which is why args[1] is read after Invoke.
            var args = new object[] { value, null };

            // Rules containing yy are date rules and go through IsValiDate; every other rule goes
            // through IsValid.
            object result = validatorType.GetMethod(rule.Contains("yy") ? "IsValiDate" : "IsValid").Invoke(validator, args);

            Assert.Equal(valid, result);
            Assert.Equal(message, args[1]);
        }

        /// <summary>
        /// Unlike the pattern rules above, card rules must match the whole text, so a leading X
        /// makes an otherwise valid card number fail.
        /// </summary>
        [Theory]
        [InlineData("CVV", "12345", false)]
        [InlineData("CC_NUMBER", "VI4111111111111111", true)]
        [InlineData("CC_NUMBER", "XVI4111111111111111", false)]
        public void WizardCardRulesCheckTheWholeText(string tag, string value, bool valid)
        {
            Type helperType = Plugin.GetType("Fenvato.Smartpoint.Plugins.LccInterceptor.ControlValidatorHelper");
            // validationTypes is a private instance field, keyed by field tag, on a helper created
            // through its non-public constructor (the true argument).
            var rules = (System.Collections.IDictionary)helperType.GetField("validationTypes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Activator.CreateInstance(helperType, true));
            var args = new object[] { value, null };

            Assert.Equal(valid, rules[tag].GetType().GetMethod("IsValid").Invoke(rules[tag], args));
        }

        // The pre-send handler's jobs that need no stored availability screen: building that screen (and selling
        // from it) needs WPF's XAML loading (Application.LoadComponent), which does not run here.
        [Theory]
        [InlineData("XI", false)]
        [InlineData("i", false)]
        [InlineData("XIA", true)]
        public void CancellationEntryClearsTheApisFlag(string entry, bool apisNeeded)
        {
            // Selling first lets the seeded reply set IsApisNeeded, so the test can see whether
            // the typed entry clears it.
            HostTerminal.Responses["0U28001Y12JUNLGWBCNNN1"] = ">ZAPIS/P1S1/";
            Invoke("SellLowCostCarrierSegments", "Segments", new Collection<AirSegment> { Segment("U2", 8001, "Y", "LGW", "BCN") }, "NumberOfSeats", 1);

            // XI and lower-case i clear the flag while XIA leaves it set; in every case the typed
            // entry still reaches the host.
            StandInHost.Enter(entry);

            Assert.Equal(apisNeeded, IsApisNeeded());
            Assert.Equal(entry, HostTerminal.SentEntries.Last());
        }

        [Theory]
        [InlineData("U2 8001 Y 12JUN LGWBCN SS1\n>ZAPIS/P1S1/", true)]
        [InlineData("U2 8001 Y 12JUN LGWBCN SS1", false)]
        public void SellAfterLinkAvailabilityIsSentAsTypedAndShown(string reply, bool apisNeeded)
        {
            // N1Y1 sells from the link availability entered just before it; a reply line holding
            // the >ZAPIS marker sets IsApisNeeded.
            HostTerminal.Responses["N1Y1"] = reply;

            StandInHost.Enter("A12JUNLGWBCN*U2");
            StandInHost.Enter("N1Y1");

            Assert.Equal(new[] { "A12JUNLGWBCN*U2", "N1Y1" }, HostTerminal.SentEntries);
            // Output shows the reply with platform line breaks in place of \n, plus a trailing new
            // line.
            Assert.Equal(reply.Replace("\n", Environment.NewLine) + Environment.NewLine, HostTerminal.Output.Last());
            Assert.Equal(apisNeeded, IsApisNeeded());
            // An empty Failures list means no handler threw during either entry.
            Assert.Empty(StandInHost.Failures);
        }

        [Theory]
        [InlineData(Gds.Sabre, "A12JUNLGWBCN*U2+15JUN", "OUTBOUND/INBOUND DISPLAY NOT AVAILABLE FOR LCC LINK REQUESTS")]
        [InlineData(Gds.Galileo, "A12JUNLGWBCN*U2+15JUN", null)]
        [InlineData(Gds.Sabre, "A12JUNLGWBCN*BA+15JUN", null)]
        public void LinkRequestWithInboundPartIsRefused(Gds gds, string entry, string message)
        {
            // Under the first row's system type, a low-cost link request with an inbound + part is
            // refused with a message and nothing is sent; another system type, or a carrier that
            // is not low-cost, passes the entry through and shows nothing.
            UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds = gds;

            StandInHost.Enter(entry);

            Assert.Equal(message == null ? new[] { entry } : new string[0], HostTerminal.SentEntries);
            Assert.Equal(message ?? string.Empty, HostTerminal.Output.Single());
        }

        /// <summary>
        /// The rows show the inbound entry built from the text after + or ++ with origin and
        /// destination swapped, keeping a carrier qualifier only when the inbound part repeats one.
        /// The inbound is empty when there is no +, no date after it, or no date in the outbound
        /// part.
        /// </summary>
        [Theory]
        [InlineData(Gds.Sabre, "A12JUNMADLHR*U2/+15JUN*U2/", "A12JUNMADLHR*U2/", "A15JUNLHRMAD*U2/")]
        [InlineData(Gds.Amadeus, "A12JUNMADLHR*U2/++15JUN", "A12JUNMADLHR*U2/", "A15JUNLHRMAD")]
        [InlineData(Gds.Galileo, "A12JUNMADLHR*U2/", "A12JUNMADLHR*U2/", "")]
        [InlineData(Gds.Sabre, "A12JUNMADLHR*U2/+LHR", "A12JUNMADLHR*U2/", "")]
        [InlineData(Gds.Sabre, "AMADLHR*U2/+15JUN", "AMADLHR*U2/", "")]
        public void AvailabilityEntryIsSplitIntoOutboundAndInbound(Gds gds, string entry, string outbound, string inbound)
        {
            UIHelper.Instance.CurrentTEControl.Connection.ConnectionType.Gds = gds;
            object plugin = CoreHelper.Instance.Plugins.OfType<LccInterceptor.LccInterceptor>().Single();
            // Calls a private instance method on the single loaded LccInterceptor, with the whole
            // entry as its only argument.
            string Call(string method) => (string)plugin.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, new object[] { entry });

            Assert.Equal(outbound, Call("GetOutboundCommand"));
            Assert.Equal(inbound, Call("GetInboundCommand"));
        }

        [Theory]
        [InlineData("U2", "U2")]
        [InlineData("FR", null)]
        public void CustomerDetailsOpensTheWizardForTheFirstDirectConnectSegment(string directConnect, string wizardCarrier)
        {
            // The direct-connect carriers come from this shared list; with U2 in it the wizard
            // gets the first U2 segment, skipping the earlier BA segment and the later U2 one.
            SharedServicesHelper.ValidationHelper.ACHValidationHelper.DirectConnectCarriers.Add(directConnect);
            PnrHelper.Instance.CurrentBookingFile = new BookingFile { Segments = { Segment("BA", 1, "Y", "LHR", "LGW"), Segment("U2", 8001, "Y", "LGW", "BCN"), Segment("U2", 8002, "Y", "BCN", "LGW") } };
            AirSegment wizardSegment = null;
            // The wizard is seen through OnInvokePluginCommand, keeping the Segment parameter of
            // the last command raised.
            CoreHelper.Instance.OnInvokePluginCommand += (sender, e) => wizardSegment = (AirSegment)e.Parameters["Segment"];

            StandInHost.Enter("#customerdetails");

            Assert.Equal(wizardCarrier, wizardSegment?.Carrier.Code);
            Assert.Equal(wizardCarrier == null ? 0 : 8001, wizardSegment?.FlightNumber ?? 0);
            // When no segment qualifies, the plug-in prints 'No ach segment available' instead;
            // either way nothing is sent to the host.
            Assert.Equal(wizardCarrier == null, HostTerminal.Output.Contains("No ach segment available"));
            Assert.Empty(HostTerminal.SentEntries);
        }
    }
}
