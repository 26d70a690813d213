// Stand-in for the Focalpoint Shopping plug-in's helpers: a segment of an option line, the detail lines of an
// option, the booking assistant's parameters, the calculator icons of the terminal, the agent's shopping settings
// and the current booking file.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers
{
    public class ShoppingSegmentHelper
    {
        public ShoppingSegmentHelper(AirSegment segment, int itemNumber)
        {
            Segment = segment;
            ItemNumber = itemNumber;
        }

        public AirSegment Segment { get; set; }

        /// <summary>The segment's position in the option, from 1.</summary>
        public int ItemNumber { get; set; }
    }

    public class OptionDetails
    {
        public IList<string> FirstLine { get; set; } = new Collection<string>();

        /// <summary>The detail lines of the option's fares: each fare's information lines.</summary>
        public void LoadFares(FlightShopOption shopOption, int itineraryIndex)
        {
            if (shopOption.FareQuote != null)
            {
                foreach (string line in shopOption.FareQuote.Fares.SelectMany(f => f.Information))
                {
                    FirstLine.Add(line);
                }
            }
        }
    }

    public class BookingAssistantHelper
    {
        /// <summary>What the booking assistant is opened with: the product, the plating carrier, the data factory and the kind of booking.</summary>
        public Dictionary<string, object> GetBookingAssistantParameters(string productType, string platingCarrier, string factoryName, SessionedCommunicationFactory communicationFactory, string serviceType, string searchType) =>
            new Dictionary<string, object>
            {
                { "ProductType", productType },
                { "PlatingCarrier", platingCarrier },
                { "FactoryName", factoryName },
                { "CommunicationFactory", communicationFactory },
                { "ServiceType", serviceType },
                { "SearchType", searchType }
            };
    }

    public static class TerminalHelper
    {
        /// <summary>Options whose calculator icon the terminal shows.</summary>
        public static List<ShoppingOptionViewModelBase> CalculatorOptions { get; } = new List<ShoppingOptionViewModelBase>();

        public static void SetCalculatorIcons(ShoppingOptionViewModelBase viewModel) => CalculatorOptions.Add(viewModel);
    }

    /// <summary>The agent's shopping settings.</summary>
    public static class SettingsHelper
    {
        /// <summary>Ask the agent before filing fares of several passenger types separately.</summary>
        public static bool ShowPromptForMultiPtcFareFiling { get; set; } = true;
    }

    public static class Common
    {
        public static BookingFile GetCurrentBookingFile(SessionedCommunicationFactory communicationFactory) => communicationFactory.RetrieveCurrentBookingFile();
    }
}
