using System.Collections.Generic;
using System.Linq;
using Autofac;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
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
            StandInHost.Reset();
        }

        [Theory]
        [InlineData("FARE USD 500.00|RULES:>FN1|FOP:>F1|)>", "TAX 10.00|RULES:>FN2|FOP:>F2", "FQ MD", "FARE USD 500.00|)>|TAX 10.00|RULES:>FN2|FOP:>F2")]
        [InlineData("FARE USD 500.00|rules:>FN1|FOP:>F1", null, "FQ", "FARE USD 500.00|rules:>FN1|FOP:>F1")]
        public void CalculatorKeepsTheLastTwoRulesAndFormOfPaymentLinesOfAllPages(string firstPage, string nextPage, string sent, string expected)
        {
            HostTerminal.Responses["FQ"] = firstPage.Replace('|', '\n');
            if (nextPage != null) HostTerminal.Responses["MD"] = nextPage.Replace('|', '\n');
            var factory = (SessionedCommunicationFactory)UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;

            var lines = new CalculatorDisplay().GetAllLinesFromResponse(factory, "FQ");

            Assert.Equal(expected.Split('|'), lines);
            Assert.Equal(sent.Split(' '), HostTerminal.SentEntries);
        }

        [Fact]
        public void TripQuoteSendAddsTheQuotedOptionToTheWishlist()
        {
            // Part 008's plug-in registers the host's PnrAssist core service, as in the real host.
            var plugin = (FareQuotePlugin)StandInHost.LoadPlugins(new[] { typeof(FareQuotePlugin).Assembly, typeof(PnrAssist.PnrCreation.Plugin).Assembly })
                .OfType<FareQuotePlugin>().Single();
            var wishlist = new WishlistPlugin();
            CoreHelper.Instance.Plugins.Add(wishlist);
            StandInHost.Start();
            var quote = new AirfareQuote();

            plugin.SendToTripQuotes(quote, new LowCostFareSearch { PrivateFarePcc = "7X1A" });

            var option = (FlightShopOption)wishlist.Received["ShopOption"];
            Assert.Same(quote, option.FareQuote);
            Assert.Equal("7X1A", option.OriginalSearchParameters.PrivateFarePcc);
            Assert.Equal(0, wishlist.Received["ItineraryIndex"]);
            Assert.Equal(true, wishlist.Received["IsFareQuoteCommand"]);
        }

        /// <summary>Stands where the Trip Quotes plug-in receives the command.</summary>
        private class WishlistPlugin : HostPlugin
        {
            public Dictionary<string, object> Received { get; private set; }

            [PluginInvokedMethod(Command = "AddFlightShopOptionToWhislistCommand")]
            public Dictionary<string, object> Add(IPlugin sender, Dictionary<string, object> parameter)
            {
                Received = parameter;
                return null;
            }
        }
    }
}
