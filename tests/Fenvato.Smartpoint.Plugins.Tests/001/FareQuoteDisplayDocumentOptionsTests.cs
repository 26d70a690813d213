using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FareQuoteDisplayDocumentOptions;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData.Factory;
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
    }
}
