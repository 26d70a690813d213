/*
 * Posts a per-passenger amount to the current booking through terminal host commands. For each
 * distinct pair of passenger type and specific type code, it sends a quote command and reads the
 * terminal screen. It takes the best-buy amount from the first line containing "FQG " and appends
 * its whole-number part to the base command. A single pair yields one command with no passenger
 * suffix, while several pairs yield one command per passenger, reusing the amount found for
 * earlier passengers of the same pair. Afterwards the booking file is retrieved again and "*DI" is
 * sent, and any exception is shown in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;

namespace SmartButtons.Classes
{
    static class TestClass
    {
        internal static void TestMelsavel()
        {            
            var grFactory = (Fenvato.TravelData.Factory.GalileoFactory)(UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory);

            // Returns the amount as text. It returns an empty string when there is no best-buy
            // banner, no matching line, a line of 34 characters or fewer, an unparsable number, or
            // any exception.
            Func<Person, string> getPaxBestQuote = pax =>
            {
                string bestQuote = "";
                try
                {
                    CoreHelper.Instance.SendHostCommand("FQBA++-AB/P" + pax.PassengerNumber, UIHelper.Instance.CurrentTEControl);
                    var lines = UIHelper.Instance.GetLinesFromTerminal(UIHelper.Instance.CurrentTEControl);
                    if (lines.Any(l => l.Contains("*** BEST BUY QUOTATION ***")))
                    {
                        var fareStartString = "FQG ";
                        var fares = lines.Where(a => a.Contains(fareStartString));
                        String line = fares.FirstOrDefault();
                        if (line != null && line.Length > 34)
                        {
                            // The amount sits in a fixed nine-character window starting at index
                            // 25, which is why the line must be longer than 34.
                            String bestBuy = line.Substring(25, 9);
                            double n = 0;
                            // Parsed with en-US rules, then formatted with at most two decimals in
                            // the current culture. The Replace turns a comma separator back into a
                            // dot, so 123.456 becomes "123.46" even when the culture would give
                            // "123,46".
                            bestQuote = double.TryParse(bestBuy.Trim(), NumberStyles.Float, new CultureInfo("en-US"), out n) ? n.ToString("0.##").Replace(",",".") : ""; 
                        }
                    }
                }
                catch (Exception)
                {
                }
                return bestQuote;
            };


            string baseCommand = "DI.FT-LF/";
            var gdsPnr = PnrHelper.Instance.RetrieveCurrentBookingFileInfo();

            ReadOnlyCollection<Person> passengers = gdsPnr.Passengers.AsReadOnly();
            ReadOnlyCollection<AirSegment> segments = gdsPnr.AirSegments.AsReadOnly();
            try
            {
                if (passengers.Count > 0 && segments.Count > 0)
                {
                    // Anonymous-type keys compare by value, so this keeps the first passenger of
                    // each distinct type and code pair.
                    var furthestPaxs = from u in passengers
                                       group u by new { u.PassengerType, u.SpecificPassengerTypeCode} into g
                                       select g.First();

                    if (furthestPaxs.Count() == 1)
                    {                        
                        String bestBuy = getPaxBestQuote(furthestPaxs.First());

                        if (bestBuy.Contains("."))
                        {
                            // Cuts the decimals, so "123.46" becomes "123". An empty quote stays
                            // empty, and the command is then sent with no amount.
                            bestBuy = bestBuy.Substring(0, bestBuy.IndexOf('.'));
                        }

                        CoreHelper.Instance.SendHostCommand(baseCommand + bestBuy, UIHelper.Instance.CurrentTEControl);
                    }
                    else
                    {
                        List<string> commands = new List<string>();
                        Dictionary<string, string> d = new Dictionary<string, string>();

                        //dla kazdego pax'a
                        foreach (var pax in passengers)
                        {
                            // Builds a key from the same pair as the grouping above, joined with a
                            // slash, where a null or empty code contributes nothing.
                            string ptcStr = (string.IsNullOrEmpty(pax.PassengerType.ToString()) ? "" : pax.PassengerType.ToString()) + "/" +
                                (string.IsNullOrEmpty(pax.SpecificPassengerTypeCode) ? "" : pax.SpecificPassengerTypeCode);

                            //sprawdzaj ze sluownikiem, czy wartosc kluca istnieje
                            if (d.Any(a => a.Key == ptcStr))
                            {
                                //jesli tak, mozna wysylac sumkowa komenda
                                string command = baseCommand + d.Where(a => a.Key == ptcStr).First().Value + ".P" + pax.PassengerNumber;
                                commands.Add(command);
                            }
                            else
                            {
                                //jesli nie, wypisz dla kazdego z tej listy screen z FQG

                                //sprawdzaj fare'y i zwroc najmniej drogie dla danego pasazera
                                string bestBuy = getPaxBestQuote(pax);
                                if (bestBuy.Contains("."))
                                {
                                    //usuwanie kopiejek
                                    bestBuy = bestBuy.Substring(0, bestBuy.IndexOf('.'));
                                }

                                // Storing the amount under its key lets later passengers of the
                                // same pair skip the quote command.
                                d.Add(ptcStr, bestBuy);

                                // Unlike the single-pair case, each command names its passenger
                                // with ".P" and the passenger number.
                                string con = baseCommand + bestBuy + ".P" + pax.PassengerNumber;
                                commands.Add(con);
                            }

                        }
                        commands.ForEach(c => CoreHelper.Instance.SendHostCommand(c, UIHelper.Instance.CurrentTEControl));
                    }
                }

                // Runs even when there are no passengers or segments, refreshing the booking
                // before "*DI" is sent.
                PnrHelper.Instance.RetrieveCurrentBookingFile(UIHelper.Instance.CurrentTEControl.Connection);
                CoreHelper.Instance.SendHostCommand("*DI", UIHelper.Instance.CurrentTEControl);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowExceptionDialog(ex);
            }
        }
    }
}
