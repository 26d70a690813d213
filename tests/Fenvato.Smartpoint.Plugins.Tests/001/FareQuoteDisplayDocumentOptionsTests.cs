using System.Linq;
using Autofac;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FareQuoteDisplayDocumentOptions;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Services;
using Fenvato.SmartpointPro.Container;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Search;
using FareQuotePlugin = Fenvato.Smartpoint.Plugins.FareQuoteDisplayDocumentOptions.Plugin;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part001
{
    public class FareQuoteDisplayDocumentOptionsTests
    {
        public FareQuoteDisplayDocumentOptionsTests()
        {
            // Runs before every test, so host state from an earlier test is not seen.
            StandInHost.Reset();
        }

        [Theory]
        [InlineData("FARE USD 500.00|RULES:>FN1|FOP:>F1|)>", "TAX 10.00|RULES:>FN2|FOP:>F2", "FQ MD", "FARE USD 500.00|)>|TAX 10.00|RULES:>FN2|FOP:>F2")]
        [InlineData("FARE USD 500.00|rules:>FN1|FOP:>F1", null, "FQ", "FARE USD 500.00|rules:>FN1|FOP:>F1")]
        public void CalculatorKeepsTheLastTwoRulesAndFormOfPaymentLinesOfAllPages(string firstPage, string nextPage, string sent, string expected)
        {
            // Responses are written with '|' for line breaks. In the first row the first page ends
            // with ')>', so the calculator is expected to send MD and read the second page. The
            // second page's RULES and FOP lines are then expected in place of the first page's,
            // while ')>' stays.
            HostTerminal.Responses["FQ"] = firstPage.Replace('|', '\n');
            if (nextPage != null) HostTerminal.Responses["MD"] = nextPage.Replace('|', '\n');
            StandInHost.LoadPlugins(new[] { typeof(FareQuotePlugin).Assembly });

            var display = FareQuoteDisplay.Plugin.CalculatorEntry("FQ").Single();

            Assert.IsType<CalculatorDisplay>(display.Display);
            Assert.Equal(expected.Split('|'), display.Lines);
            // Sent entries in order: 'FQ MD' when a second page was read, just 'FQ' when it was
            // not.
            Assert.Equal(sent.Split(' '), HostTerminal.SentEntries);
        }

        [Fact]
        public void TripQuoteSendAddsTheQuotedOptionToTheWishlist()
        {
            // Part 008's plug-in registers the host's PnrAssist core service, as in the real host.
            var plugin = (FareQuotePlugin)StandInHost.LoadPlugins(new[] { typeof(FareQuotePlugin).Assembly, typeof(PnrAssist.PnrCreation.Plugin).Assembly })
                .OfType<FareQuotePlugin>().Single();
            StandInHost.Start();
            var quote = new AirfareQuote();

            plugin.SendToTripQuotes(quote, new LowCostFareSearch { PrivateFarePcc = "7X1A" });

            var added = CoreHelper.Instance.Plugins.OfType<TripQuotesPlugin>().Single().Added.Single();
            Assert.Same(quote, added.FareQuote);
            Assert.Equal("7X1A", added.Option.OriginalSearchParameters.PrivateFarePcc);
            Assert.Equal(0, added.Parameters["ItineraryIndex"]);
            Assert.Equal(true, added.Parameters["IsFareQuoteCommand"]);
        }
    }
}
