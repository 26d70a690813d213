namespace Fenvato.Smartpoint.Plugins.FareQuoteDisplayDocumentOptions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Fenvato.DocumentationLibrary;
    using Fenvato.Smartpoint.CommonLibrary.Shopping;
    using Fenvato.Smartpoint.Common;
    using Fenvato.Smartpoint.Controls;
    using Fenvato.Smartpoint.Helpers;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Calculator.Helpers;
    using Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels;
    using Fenvato.Smartpoint.Plugins.FareQuoteDisplay.Model;
    using Fenvato.Smartpoint.Plugins.FareQuoteDisplay.ViewModel;
    using Fenvato.TravelData;
    using Fenvato.TravelData.Search;
    using Fenvato.TravelData.Factory;

    /// <summary>
    /// Class that addresses the overrides for the distinct settings defined in the interface class
    /// 'BaseFareQuoteDisplay' for this specific Plugin's implementation.
    /// </summary>
    public class CalculatorDisplay : BaseFareQuoteDisplay
    {
        #region Methods overriding abstract methods defined in base class

        #region Public Methods

        /// <summary>
        /// No additional buttons are added to the Branded Fares display from the Calculator.
        /// </summary>
        /// <param name="viewModelBase">The current Fare Quote View Model (Branded Fares)</param>
        public override void AddButtonsInBrandedFares(FareQuoteBrandedFareScreenViewModel viewModelBase)
        {
        }

        /// <summary>
        /// Required implementation to make Fare Quote run from Non-Session TEs.
        /// </summary>
        /// <param name="terminalLines">List of all terminal lines tied from the Fare Quote output.</param>
        /// <param name="terminalCommand">String value of the terminal command made.</param>
        /// <returns>Instances of FareQuoteBrandedFareScreenViewModel Object.</returns>
        public override FareQuoteBrandedFareScreenViewModel GetFareQuoteBrandedFareScreenViewModel(List<string> terminalLines, string terminalCommand)
        {
            return new FareQuoteBrandedFareScreenViewModel(terminalLines, terminalCommand);
        }

        /// <summary>
        /// Method which calls 'SendTerminalCommand' and passes in a terminal entry, and calls 'GetAllLines' to return 
        /// the entire terminal line data.
        ///
        /// NOTE: Used in conjuncture with the 'LoadTerminalOutputToDocument' in the 'FareQuoteDisplayCore'. 'LoadTerminalOutputToDocument' calls
        /// this method, and gets the output.
        /// </summary>
        /// <param name="factory">Factory settings for sending a command.</param>
        /// <param name="terminalEntry">The string which represents the command being sent.</param>
        /// <returns>An object (read only collection) of all the terminal lines for a command entry.</returns>
        public override ReadOnlyCollection<string> GetAllLinesFromResponse(SessionedCommunicationFactory factory, string terminalEntry)
        {
            // Only the first page is sent here; GetAllLines fetches the remaining output through
            // the same factory.
            ReadOnlyCollection<string> firstTerminalOuput = factory.SendTerminalCommand(terminalEntry);
            return this.GetAllLines(firstTerminalOuput, factory);
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Method which sends the command entry to Trip Quotes after sending the command to Calculator TE
        /// </summary>
        /// <param name="commandEntry">The FareQuote command prompt string</param>
        private void SendToTripQuotesFromCalculator(string commandEntry)
        {
            try
            {
                // PATCH TO PREVENT DOUBLE ADD HISTORY TRIGGER FOR FQ BELOW
                if (Environment.StackTrace.Contains("Window.OnActivated"))
                {
                    return;
                }

                LowCostFareSearch searchObject = null;
                List<AirSegment> segmentsFromTE;
                AirfareQuote fareQuote = FareQuoteDisplayHelper.GetLowestItineraryFare(commandEntry, out searchObject, out segmentsFromTE);
                Collection<AirSegment> airSegments = new Collection<AirSegment>(segmentsFromTE);

                // fareQuote is read here without a null check, but GetLowestItineraryFare returns
                // null when no search can be built or the factory is not a GalileoFactory. The
                // NullReferenceException that follows is caught and logged below, and no message
                // box is shown.
                if (fareQuote.ErrorMessages.Any())
                {
                    // No Fare Quote or tax info found
                    UIHelper.Instance.ShowMessageBox(fareQuote.ErrorMessages.ToStringWithLineBreaks(), MessageBoxButton.OK);
                    return;
                }

                // searchObject may also be null here; the same catch block handles that case.
                FlightShopOption shopOption = new FlightShopOption(searchObject.ConvertToLowCostFareSearch(airSegments, searchObject.Passengers), fareQuote, null, airSegments, string.Empty, true);
                ShoppingOptionViewModel shoppingOption = new ShoppingOptionViewModel(shopOption, false, false, false, 0, 1, false, false);
                var data = new Dictionary<string, object>
                    {
                        { "ShopOption", shopOption },
                        { "BookActions", new List<Tuple<string, ICommand>> { new Tuple<string, ICommand>("Book", shoppingOption.BookCommand) } },
                        { "RebookActions", new List<Tuple<string, ICommand>> { new Tuple<string, ICommand>("Rebook", shoppingOption.RebookCommand) } },
                        { "ItineraryIndex", 0 },
                        { "OptionJoinKey", CalculatorHelper.Instance.GetCalculatorId() },

                        // The Trip Quotes entrance called Fare Quote and added it to the compare list
                        // because the application by default mapped the add command entrance to Fare Quote. Added a true value to
                        // "IsFareQuote" and added a filter in the add command actually detecting that this is an add coming from
                        // Fare Quote.
                        { "IsFareQuoteCommand", true }
                    };

                // Direct Add due to comments on Trip Quotes issue, there was no need to do an Impact Analysis regarding SendToTripQuote itself
                CoreHelper.Instance.InvokePluginCommand("AddFlightShopOptionToWhislistCommand", data, null);
            }
            catch (Exception ex)
            {
                // Every failure is only logged, so the user gets no message when the add to Trip
                // Quotes fails.
                Tracing.LogError(ex, "ERROR ADDING TO TQ: " + ex.Message);
            }
        }

        private ReadOnlyCollection<string> GetAllLines(ReadOnlyCollection<string> firstTerminalOuput, CommunicationFactory factory)
        {
            // The third argument is passed as true. The result is a mutable Collection, so lines
            // can be removed from it here before it is wrapped.
            Collection<string> terminalLinesCollection = TerminalLinesHelper.GetTerminalLines(factory, firstTerminalOuput, true);
            List<int> indicesToDelete = new List<int>();
            int linesCount = 0;
            foreach (string line in terminalLinesCollection)
            {
                // Matching ignores case and looks anywhere in the line, so a line that holds
                // either marker is counted, including one that holds both.
                if (line.IndexOf("RULES:>", StringComparison.InvariantCultureIgnoreCase) != -1 || line.IndexOf("FOP:>", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    indicesToDelete.Add(linesCount);
                }

                linesCount++;
            }

            // Only the first two RULES:> or FOP:> lines are kept; any later ones are dropped. With
            // matches at lines 3, 9, 15 and 20, lines 20 and 15 are removed and lines 3 and 9
            // stay.
            if (indicesToDelete.Count > 2)
            {
                // Reversing puts the highest indices first, so each RemoveAt leaves the lower
                // indices still to be removed unchanged. The first two entries after reversing are
                // the last two matches, so the loop starting at 2 removes the earliest ones.
                indicesToDelete.Reverse();
                for (int items = 2; items < indicesToDelete.Count; items++)
                {
                    terminalLinesCollection.RemoveAt(indicesToDelete[items]);
                }
            }

            return new ReadOnlyCollection<string>(terminalLinesCollection);
        }
        #endregion

        #endregion
    }
}
