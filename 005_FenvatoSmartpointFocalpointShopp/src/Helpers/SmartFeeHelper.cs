/*
 * Builds WPF text that explains a flight shop option's price for each passenger type: base fare,
 * tax, total before markup, fare markup, tax markup, total markup, total after markup, and the
 * total for the passenger count. Two entry points fill a RichTextBox with a styled FlowDocument,
 * and one of them substitutes a selected custom-family fare for fares without markup; a third
 * returns a TextBlock. Each of them walks the quote's fares sorted by passenger type code and
 * hands each fare to a markup writer or a no-markup writer. The writers share, by ref, the last
 * printed passenger type and running price and tax totals. When at least one fare printed a markup
 * block, a grand-total section built from those totals is appended last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Extensions;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Properties;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers
{
    /// <summary>
    /// The class keeps no state apart from the shared number format, and every call builds new WPF
    /// inlines and documents.
    /// </summary>
    public static class SmartFeeHelper
    {
        /// <summary>
        /// Rounds up to the next whole unit with Math.Ceiling: 12.01 becomes 13, 12.00 stays 12,
        /// and -1.5 becomes -1. Every markup amount shown or summed in this class goes through it.
        /// Base fare, tax and totals before markup are not rounded by it.
        /// </summary>
        public static double ApplyRoundForMarkup(double valueToRound)
        {
            // Apply round for smart fee markup
            return Math.Ceiling(valueToRound);
        }

        /// <summary>
        /// Creates mark up pop up document.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="shopOption">The shop option.</param>
        public static void CreateMarkUpPopUpDocument(object item, FlightShopOption shopOption)
        {
            // The item must be a RichTextBox, because any other type throws InvalidCastException
            // here. A null item fails at the next line, when Document is set.
            var docTB = (RichTextBox)item;
            docTB.Document = CreateMarkUpDocument(shopOption);
            // Style is cleared, so only the local values below shape the document: SegoeUI at size
            // 12 with no page padding.
            docTB.Document.Style = null;
            docTB.Document.FontFamily = new FontFamily("SegoeUI");
            docTB.Document.PagePadding = new Thickness(0);
            docTB.Document.FontSize = 12;
        }

        /// <summary>
        /// Styles the document the same way as the method above. The document comes from the
        /// families variant, which uses the fare in combinationOfFares that matches
        /// selectedCustomFamily_Token for fares without markup.
        /// </summary>
        public static void CreateMarkUpPopUpDocumentWithFamilies(object item, FlightShopOption shopOption, List<Airfare> combinationOfFares, TokenAry selectedCustomFamily_Token)
        {
            var docTB = (RichTextBox)item;
            docTB.Document = CreateMarkUpDocumentWithFamilies(shopOption, combinationOfFares, selectedCustomFamily_Token);
            docTB.Document.Style = null;
            docTB.Document.FontFamily = new FontFamily("SegoeUI");
            docTB.Document.PagePadding = new Thickness(0);
            docTB.Document.FontSize = 12;
        }

        /// <summary>
        /// The culture is created with useUserOverride false, so amounts use "." as the decimal
        /// separator whatever the machine or user settings are. With the "0.00" pattern, 1234.5
        /// prints as "1234.50", with no thousands separator.
        /// </summary>
        static readonly NumberFormatInfo usaNumberFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
        /// <summary>
        /// Creates mark up document.
        /// </summary>
        /// <param name="shopOption">The shop option.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "FlowDocument returned must NOT be disposed to keep displays Working.")]
        private static FlowDocument CreateMarkUpDocument(FlightShopOption shopOption)
        {
            // The paragraph's inlines are filled before it is wrapped in the document. With a null
            // FareQuote the paragraph stays empty.
            var mainPara = new Paragraph();
            CreateMarkUpDocumentCore(shopOption, mainPara.Inlines);
            var returnedFlowDocument = new FlowDocument(mainPara);
            returnedFlowDocument.Blocks.Add(mainPara);
            return returnedFlowDocument;
        }

        /// <summary>
        /// Markups details.
        /// </summary>
        /// <param name="shopOption">The shop option.</param>
        /// <returns></returns>
        public static TextBlock MarkupDetails(FlightShopOption shopOption)
        {
            // This variant passes true for addOneMoreNewLineInFareRun, so each passenger header
            // run ends in an extra newline on top of the LineBreak that follows it.
            var mainAttributeDetails = new TextBlock();
            CreateMarkUpDocumentCore(shopOption, mainAttributeDetails.Inlines, true);
            return mainAttributeDetails;
        }
        /// <summary>
        /// Creates mark up document core.
        /// </summary>
        /// <param name="shopOption">The shop option.</param>
        /// <param name="lines">The lines.</param>
        private static void CreateMarkUpDocumentCore(
                                                        FlightShopOption shopOption,
                                                        InlineCollection lines,
                                                        bool addOneMoreNewLineInFareRun = false)
        {
            //Boolean if we found Markup in the FareQuote
            var markupFound = false;

            //validate if FareQuote has value
            if (shopOption.FareQuote != null)
            {
                //Variables used to keep track of the total, in case many passengers and flights are there.
                var paxType = string.Empty;
                // reqPaxType goes to the writers by ref and is overwritten with the requested
                // passenger type whenever a header is printed.
                var reqPaxType = string.Empty;
                // Running totals over all printed fares, each already multiplied by its fare's
                // passenger count. The markup writer adds the rounded-up markup into totalPrice,
                // and the no-markup writer adds only TotalAmount.
                var totalPrice = 0.0;
                var totalTax = 0.0;

                //shopOption.FareQuote.Fares array can have multiple fares per passenger. Sorting it based on PaxType.
                foreach (var fare in shopOption.FareQuote.Fares.OrderBy(fare => fare.DeterminePtc()))
                {
                    //validate fare.ExtraDataContainer != null
                    //before use Markup.MarkupFare | Markup.MarkupTaxDataAry | Markup.TotalMarkup
                    if (((ExtraDataContainer)fare.ExtraDataContainer)?.Markup != null)
                    {
                        // A fare whose ExtraDataContainer carries a Markup gets the markup block,
                        // and markupFound turns true only if that block is actually printed. The
                        // sort by DeterminePtc puts fares of one type next to each other, and the
                        // writers' comparison with the last printed type depends on that.
                        CreateMarkUpDocument_Markup(fare, lines, ref paxType, ref reqPaxType, ref totalPrice, ref totalTax, ref markupFound, addOneMoreNewLineInFareRun);
                    }
                    else
                    {
                        // A fare without markup still prints a block with zero markup lines and
                        // still adds to the running totals, so a grand total below also covers it.
                        CreateMarkUpDocument_NoMarkup_WithoutFamilies(fare, lines, ref paxType, ref reqPaxType, ref totalPrice, ref totalTax, addOneMoreNewLineInFareRun);
                    }
                }//EO foreach (var fare in shopOption.FareQuote.Fares)

                // If total markup, calculate and add total price of the tickets, so no merchants have to do math.
                if (markupFound)
                {
                    // The summary appears only when some fare printed a markup block. A quote with
                    // no markup at all ends after its last passenger block.
                    CreateMarkUpDocument_GrandTotals(lines, totalPrice, totalTax);
                }
            }//EO if (shopOption.FareQuote != null)
        }

        /// <summary>
        /// Creates mark up document with families.
        /// </summary>
        /// <param name="shopOption">The shop option.</param>
        /// <param name="combinationOfFares">List of available Airfares with custom families for showing the markup information</param>
        /// <param name="selectedCustomFamily_Token">Token of the selected Custom Family</param>
        /// <returns></returns>
        private static FlowDocument CreateMarkUpDocumentWithFamilies(FlightShopOption shopOption, List<Airfare> combinationOfFares, TokenAry selectedCustomFamily_Token)
        {
            // The paragraph is built here, and a FlowDocument is returned even when FareQuote is
            // null, in which case it is empty.
            Paragraph tb = new Paragraph();
            //Boolean if we found Markup in the FareQuote
            var markupFound = false;

            //validate if FareQuote has value
            if (shopOption.FareQuote != null)
            {
                //Variables used to keep track of the total, in case many passengers and flights are there.
                var paxType = string.Empty;
                // These locals play the same roles as in the plain variant and are threaded by ref
                // through both writers.
                var reqPaxType = string.Empty;
                var totalPrice = 0.0;
                var totalTax = 0.0;

                //shopOption.FareQuote.Fares array can have multiple fares per passenger. Sorting it based on PaxType.
                foreach (var fare in shopOption.FareQuote.Fares.OrderBy(fare => fare.DeterminePtc()))
                {
                    //validate fare.ExtraDataContainer != null
                    //before use Markup.MarkupFare | Markup.MarkupTaxDataAry | Markup.TotalMarkup
                    if (((ExtraDataContainer)fare.ExtraDataContainer)?.Markup != null)
                    {
                        // Fares with markup are written exactly as in the plain variant, without
                        // the extra header newline, and the custom family is not consulted for
                        // them.
                        CreateMarkUpDocument_Markup(fare, tb.Inlines, ref paxType, ref reqPaxType, ref totalPrice, ref totalTax, ref markupFound);
                    }
                    else
                    {
                        // Fares without markup take their base fare and totals from the selected
                        // custom-family fare rather than from the quote fare.
                        CreateMarkUpDocument_NoMarkup_WithFamilies(fare, ref tb, ref paxType, ref reqPaxType, ref totalPrice, ref totalTax, combinationOfFares, selectedCustomFamily_Token);
                    }
                }//EO foreach (var fare in shopOption.FareQuote.Fares)


                // If total markup, calculate and add total price of the tickets, so no merchants have to do math.
                if (markupFound)
                {
                    // As in the plain variant, grand totals follow only if at least one markup
                    // block was printed.
                    CreateMarkUpDocument_GrandTotals(tb.Inlines, totalPrice, totalTax);
                }
            }//EO if (shopOption.FareQuote != null)

            var returnedFlowDocument = new FlowDocument(tb);
            returnedFlowDocument.Blocks.Add(tb);
            return returnedFlowDocument;
        }

        /// <summary>
        /// Writes one passenger block for a fare with markup and adds its amounts to the caller's
        /// totals. paxType carries the last printed passenger type between calls. It is cleared
        /// after printing, so the fare after a markup block always prints its own header.
        /// </summary>
        private static void CreateMarkUpDocument_Markup(
                                                            Airfare fare,
                                                            InlineCollection lines,
                                                            ref string paxType,
                                                            ref string reqPaxType,
                                                            ref double totalPrice,
                                                            ref double totalTax,
                                                            ref bool existAnyMarkup,
                                                            bool addOneMoreNewLineInFareRun = false)
        {
            var addPaxInfo = false;
            // The passenger type code decides both the header text and whether this fare repeats
            // the previous block.
            var currentPaxType = fare.DeterminePtc();
            // Markup is read again here, so a fare without markup adds nothing and leaves
            // existAnyMarkup unchanged.
            var markup = ((ExtraDataContainer)fare.ExtraDataContainer)?.Markup;
            
            if (markup != null)
            {
                /*paxType:	The Passenger Type of the title that shows up on Markup, example "Markup for ADT", "Markup for CNN"
                            To avoid markup title repetition
                */
                if (string.IsNullOrEmpty(paxType) || currentPaxType != paxType)
                {
                    // Case 1 prints: the first fare, or a type that differs from the last printed
                    // one, such as CNN after ADT.
                    paxType = currentPaxType;
                    reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                    addPaxInfo = true;
                }
                else if (fare.RequestedPassengerType.ToSimpleFormat() != currentPaxType)
                {
                    // Case 2 prints again: the type equals the last printed one, but the requested
                    // passenger type in its simple format differs from the determined type.
                    paxType = currentPaxType;
                    reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                    addPaxInfo = true;
                }
                else if (!(paxType.StartsWith("AD") || paxType.StartsWith("IT")))
                {
                    //all passenger types exept ADT or INF need this breakline
                    paxType = currentPaxType;
                    // Case 3 prints again: a repeated type that does not start with AD or IT. A
                    // repeated type starting with AD or IT whose requested type matches reaches no
                    // branch and adds nothing to the text or the totals.
                    reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                    addPaxInfo = true;
                }

                // Only a printed block sets existAnyMarkup and feeds the totals.
                if(addPaxInfo)
                {
                    // Need to create a Run for each element to use breakline only when need it.
                    existAnyMarkup = true;
                    // Stays 0 when MarkupTaxDataAry is null, so the tax markup line then shows
                    // 0.00.
                    var fareMarkupTax = 0.0;

                    var tempBoldForPaxInfo = new Bold();
                    Run runPaxInfo = new Run();
                    runPaxInfo.Foreground = Brushes.Orange;
                    // The header is orange and bold and shows the passenger type with the markup
                    // rule id. For the TextBlock caller, the run also ends in an extra newline.
                    runPaxInfo.Text = string.Format(Properties.Resources.PRICE_DETAILS.ToUpper() + ": ({0} - " + Properties.Resources.RULE + " {1})", paxType, markup.RuleId) + (addOneMoreNewLineInFareRun ? Environment.NewLine : "");
                    tempBoldForPaxInfo.Inlines.Add(runPaxInfo);
                    lines.Add(tempBoldForPaxInfo);
                    lines.Add(new LineBreak());

                    // With no equivalent currency, the base amount is shown in the total-amount
                    // currency. Otherwise the equivalent amount is shown in its own currency.
                    // Either value is converted to double through its text form before formatting.
                    Run runBaseFare = new Run(string.Format(Properties.Resources.BASE_FARE.ToUpper() + ": {0} {1}",
                                                         string.Format(usaNumberFormat, "{0:0.00}", fare.EquivalentAmountCurrency== null?double.Parse( fare.BaseAmount.ToString()) :double.Parse(fare.EquivalentAmount.ToString())),
                                                        fare.EquivalentAmountCurrency == null? fare.TotalAmountCurrency: fare.EquivalentAmountCurrency) +
                                                        Environment.NewLine
                                                        );
                    lines.Add(runBaseFare);

                    // Tax is rounded to the fare's own decimal places before the two-decimal
                    // formatting: 45.678 with 2 places shows 45.68.
                    Run runTax = new Run(string.Format(Properties.Resources.TAX.ToUpper() + ": {0}",
                                                       string.Format(usaNumberFormat, "{0:0.00}", Math.Round(fare.TaxAmount, fare.TotalAmountDecimalPlaces))) +
                                                       Environment.NewLine
                                                       );
                    lines.Add(runTax);

                    // Total before markup is the fare's TotalAmount as received, not rebuilt from
                    // the base fare and tax lines above.
                    Bold runTotalBeforeMarkup = new Bold(new Run(string.Format(Properties.Resources.TOTAL_BEFORE_MARKUP.ToUpper() + ": {0}",
                                                                string.Format(usaNumberFormat, "{0:0.00}", fare.TotalAmount)) +
                                                                Environment.NewLine
                                                                ));
                    lines.Add(runTotalBeforeMarkup);

                    // Fare markup is rounded up before display, so 10.2 shows as 11.00.
                    Run fareMarkup = new Run(string.Format(Properties.Resources.FARE_MARKUP.ToUpper()
                                                           + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", ApplyRoundForMarkup(markup.MarkupFare)) )+
                                                           Environment.NewLine);
                    lines.Add(fareMarkup);

                                   
                    if (markup.MarkupTaxDataAry != null)
                    {
                        foreach (var tax in markup.MarkupTaxDataAry)
                        {
                            // The tax markups are summed first and rounded up once: 1.20 and 2.30
                            // give 3.50, which shows as 4.00.
                            fareMarkupTax += tax.Amt;
                        }
                        fareMarkupTax = ApplyRoundForMarkup(fareMarkupTax);
                    }

                    Run taxMarkup = new Run(string.Format(Properties.Resources.TAX_MARKUP.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", fareMarkupTax)) + Environment.NewLine);
                    lines.Add(taxMarkup);

                    // Total markup is TotalMarkup rounded up on its own, not the sum of the two
                    // lines above, so the lines need not agree. For example, a fare markup of 10.2
                    // and tax markups of 3.5 show 11 and 4, while a TotalMarkup of 13.7 shows 14.
                    Bold runTotalMarkup = new Bold(new Run(string.Format(Properties.Resources.TOTAL_MARKUP.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", ApplyRoundForMarkup(markup.TotalMarkup))) + Environment.NewLine));
                    lines.Add(runTotalMarkup);

                    // A TotalAmount of 250.40 with a TotalMarkup of 12.3 gives 13 + 250.40 =
                    // 263.40.
                    Run runTotalAfterMarkup = new Run(string.Format(Properties.Resources.TOTAL_AFTER_MARKUP.ToUpper() + ": {0}",string.Format(usaNumberFormat, "{0:0.00}", ApplyRoundForMarkup(markup.TotalMarkup) + fare.TotalAmount)) + Environment.NewLine);
                    lines.Add(new Bold(runTotalAfterMarkup));

                    // The per-passenger amount times NumberOfPassengers: 263.40 for 2 passengers
                    // shows 526.80.
                    Run runTotalFareForPax = new Run(string.Format(Properties.Resources.TOTAL_FOR.ToUpper() + " {0} {1}: {2}",
                                                                   fare.NumberOfPassengers,
                                                                   paxType,
                                                                    string.Format(usaNumberFormat, "{0:0.00}", (ApplyRoundForMarkup(markup.TotalMarkup) + fare.TotalAmount) * fare.NumberOfPassengers)
                                                                   ) +
                                                                   Environment.NewLine
                        );
                    lines.Add(new Bold(runTotalFareForPax));

                    // Increment total variables with pax amounts.
                    totalTax += (fare.TaxAmount * fare.NumberOfPassengers);
                    // totalTax gets the unrounded tax, and totalPrice gets the same marked-up
                    // amount printed above. As a result, the grand base fare derived later
                    // includes the markup.
                    totalPrice += ((ApplyRoundForMarkup(markup.TotalMarkup) + fare.TotalAmount) * fare.NumberOfPassengers);
                    // Empty the outer paxType, so the next one can force triggering print
                    paxType = "";
                }
            }//EO if (markup != null)
        }

        /// <summary>
        /// Appends a separator and three orange bold lines from the caller's running totals. The
        /// base fare is derived as totalPrice minus totalTax, so it includes all markup: a
        /// totalPrice of 526.80 and a totalTax of 80.00 give a grand base fare of 446.80. Nothing
        /// here is rounded beyond the two-decimal display.
        /// </summary>
        private static void CreateMarkUpDocument_GrandTotals(InlineCollection lines, double totalPrice, double totalTax)
        {
            // The separator is plain text ending in a newline, with no LineBreak element, unlike
            // the passenger headers.
            lines.Add(new Run("-----------------------" + Environment.NewLine));

            //Best practice to keep a more readable code.
            Run runGrandTotalFare = new Run(string.Format(Properties.Resources.GRAND_TOTAL_BASE_FARE.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", totalPrice - totalTax)) + Environment.NewLine);
            // Orange appears only on these grand-total lines and on the header of a markup block.
            runGrandTotalFare.Foreground = Brushes.Orange;
            lines.Add(new Bold(runGrandTotalFare));

            Run runGrandTotalTax = new Run(string.Format(Properties.Resources.GRAND_TOTAL_TAX.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", totalTax)) + Environment.NewLine);
            runGrandTotalTax.Foreground = Brushes.Orange;
            lines.Add(new Bold(runGrandTotalTax));

            Run runGrandTotal = new Run(string.Format(Properties.Resources.GRAND_TOTAL.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", totalPrice)) + Environment.NewLine);
            runGrandTotal.Foreground = Brushes.Orange;
            lines.Add(new Bold(runGrandTotal));
        }

        /// <summary>
        /// Writes one passenger block for a fare with no markup, with the same line order as the
        /// markup writer. Every markup line is fixed at 0.00, and the header has no rule id and no
        /// orange colour. Unlike the markup writer, it never clears paxType, so a later fare of the
        /// same type can be skipped by the checks below.
        /// </summary>
        private static void CreateMarkUpDocument_NoMarkup_WithoutFamilies(
                                                                            Airfare fare,
                                                                            InlineCollection lines,
                                                                            ref string paxType,
                                                                            ref string reqPaxType,
                                                                            ref double totalPrice,
                                                                            ref double totalTax,
                                                                            bool addOneMoreNewLineInFareRun = false)
        {
            // Stays false unless one of the three cases below matches, and then the whole block
            // and the total updates are skipped.
            var addPaxInfo = false;
            var currentPaxType = fare.DeterminePtc();

            // The same three printing cases as the markup writer apply. For example, with two
            // adjacent ADT fares both requested as ADT, the second prints nothing and is not added
            // to the totals.
            if (string.IsNullOrEmpty(paxType) || currentPaxType != paxType)
            {
                paxType = currentPaxType;
                reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                addPaxInfo = true;
            }
            else if (fare.RequestedPassengerType.ToSimpleFormat() != currentPaxType)
            {
                paxType = currentPaxType;
                reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                addPaxInfo = true;
            }
            else if (!(paxType.StartsWith("AD") || paxType.StartsWith("IT")))
            {
                //all passenger types exept ADT or INF need this breakline
                paxType = currentPaxType;
                reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                addPaxInfo = true;
            }

            if (addPaxInfo)
            {
                var tempBoldForPaxInfo = new Bold();
                Run runPaxInfo = new Run();
                // The header carries only the passenger type. The extra newline is appended only
                // for the TextBlock caller.
                runPaxInfo.Text = string.Format(Properties.Resources.PRICE_DETAILS.ToUpper() + ": ({0})", paxType) + (addOneMoreNewLineInFareRun ? Environment.NewLine : "");
                tempBoldForPaxInfo.Inlines.Add(runPaxInfo);
                lines.Add(tempBoldForPaxInfo);
                lines.Add(new LineBreak());

                //Best practice to keep a more readable code.
                Run runBaseFare = new Run(string.Format(Properties.Resources.BASE_FARE.ToUpper() + ": {0} {1}",
                                                         string.Format(usaNumberFormat, "{0:0.00}", fare.EquivalentAmountCurrency == null ? double.Parse(fare.BaseAmount.ToString()) : double.Parse(fare.EquivalentAmount.ToString())),
                                                        fare.EquivalentAmountCurrency == null ? fare.TotalAmountCurrency : fare.EquivalentAmountCurrency) +
                                                        Environment.NewLine
                                                        );
                lines.Add(runBaseFare);

                Run runTax = new Run(string.Format(Properties.Resources.TAX.ToUpper() + ": {0}",
                                                   string.Format(usaNumberFormat, "{0:0.00}", Math.Round(fare.TaxAmount, fare.TotalAmountDecimalPlaces))) +
                                                   Environment.NewLine
                                                   );
                lines.Add(runTax);

                Bold runTotalBeforeMarkup = new Bold(new Run(string.Format(Properties.Resources.TOTAL_BEFORE_MARKUP.ToUpper() + ": {0}",
                                                            string.Format(usaNumberFormat, "{0:0.00}", fare.TotalAmount)) +
                                                            Environment.NewLine
                                                            ));
                lines.Add(runTotalBeforeMarkup);
                // The literal 0 is an int, and the "0.00" pattern still prints it as 0.00.
                Run fareMarkup = new Run(string.Format(Properties.Resources.FARE_MARKUP.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", 0)) + Environment.NewLine);
                lines.Add(fareMarkup);

                Run taxMarkup = new Run(string.Format(Properties.Resources.TAX_MARKUP.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", 0)) + Environment.NewLine);
                lines.Add(taxMarkup);

                Bold runTotalMarkup = new Bold(new Run(string.Format(Properties.Resources.TOTAL_MARKUP.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", 0)) + Environment.NewLine));
                lines.Add(runTotalMarkup);

                // With zero markup, the total after markup equals TotalAmount.
                Run runTotalAfterMarkup = new Run(string.Format(Properties.Resources.TOTAL_AFTER_MARKUP.ToUpper() + ": {0}",
                                                                string.Format(usaNumberFormat, "{0:0.00}", fare.TotalAmount)) +
                                                                Environment.NewLine);
                lines.Add(new Bold(runTotalAfterMarkup));

                // A TotalAmount of 180.00 for 3 passengers shows 540.00.
                Run runTotalNoMarkupFareForPax = new Run(string.Format(Properties.Resources.TOTAL_FOR.ToUpper() + " {0} {1}: {2}",
                                                               fare.NumberOfPassengers,
                                                               paxType,
                                                                string.Format(usaNumberFormat, "{0:0.00}", fare.TotalAmount * fare.NumberOfPassengers)
                                                               ) +
                                                               Environment.NewLine
                    );
                lines.Add(new Bold(runTotalNoMarkupFareForPax));



                // Increment total variables with pax amounts.
                totalTax += (fare.TaxAmount * fare.NumberOfPassengers);
                // Adds to the same totals as the markup writer, so a mixed quote's grand total
                // sums marked-up fares and plain fares.
                totalPrice += (fare.TotalAmount * fare.NumberOfPassengers);

            }//EO if (addPaxInfo)
        }

        /// <summary>
        /// A no-markup writer for custom fare families. Its header and line order match the plain
        /// writer's, but the base fare, both totals and the per-passenger total come from the fare
        /// in combinationOfFares that matches selectedCustomFamily_Token. The tax and the passenger
        /// count still come from the quote fare.
        /// </summary>
        private static void CreateMarkUpDocument_NoMarkup_WithFamilies(
                                                                            Airfare fare,
                                                                            ref Paragraph tb,
                                                                            ref string paxType,
                                                                            ref string reqPaxType,
                                                                            ref double totalPrice,
                                                                            ref double totalTax,
                                                                            List<Airfare> combinationOfFares,
                                                                            TokenAry selectedCustomFamily_Token)
        {
            // Set only by one of the three printing cases shared with the other writers.
            bool addPaxInfo = false;

            string currentPaxType = fare.DeterminePtc();

            // A fare prints when its type is new, when its requested type differs from the
            // determined one, or when it is a repeated type not starting with AD or IT.
            if (string.IsNullOrEmpty(paxType) || currentPaxType != paxType)
            {
                paxType = currentPaxType;
                reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                addPaxInfo = true;
            }
            else if (fare.RequestedPassengerType.ToSimpleFormat() != currentPaxType)
            {
                paxType = currentPaxType;
                reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                addPaxInfo = true;
            }
            else if (!(paxType.StartsWith("AD") || paxType.StartsWith("IT")))
            {
                //all passenger types exept ADT or INF need this breakline
                paxType = currentPaxType;
                reqPaxType = fare.RequestedPassengerType.ToSimpleFormat();
                addPaxInfo = true;
            }


            if (addPaxInfo)
            {

                var tempBoldForPaxInfo = new Bold();
                Run runPaxInfo = new Run();
                // This header has no option for an extra newline.
                runPaxInfo.Text = string.Format(Properties.Resources.PRICE_DETAILS.ToUpper() + ": ({0})", paxType);
                tempBoldForPaxInfo.Inlines.Add(runPaxInfo);
                tb.Inlines.Add(tempBoldForPaxInfo);
                tb.Inlines.Add(new LineBreak());

                // With a null or empty combination list, only the header and line break are
                // written, and nothing is added to the totals.
                if (combinationOfFares != null && combinationOfFares.Any())
                {
                    // First throws InvalidOperationException when no fare in the list carries the
                    // selected token. The same lookup runs for every fare without markup, so all
                    // of them use the one matching custom-family fare.
                    Airfare customFamilyFare = combinationOfFares.First(af => ((ExtraDataContainer)af.ExtraDataContainer).TokenAry == selectedCustomFamily_Token);
                    // The currency rule matches the other writers but reads the custom-family
                    // fare: its base amount in the total-amount currency, or its equivalent amount
                    // in the equivalent currency.
                    Run runBaseFare = new Run(string.Format(Properties.Resources.BASE_FARE.ToUpper() + ": {0} {1}",
                                                             string.Format(usaNumberFormat, "{0:0.00}", customFamilyFare.EquivalentAmountCurrency == null ? double.Parse(customFamilyFare.BaseAmount.ToString()) : double.Parse(customFamilyFare.EquivalentAmount.ToString())),
                                                            customFamilyFare.EquivalentAmountCurrency == null ? customFamilyFare.TotalAmountCurrency : customFamilyFare.EquivalentAmountCurrency) +
                                                            Environment.NewLine
                                                            );
                    tb.Inlines.Add(runBaseFare);

                    // The tax is the quote fare's, rounded to that fare's decimal places, not the
                    // custom-family fare's.
                    Run runTax = new Run(string.Format(Properties.Resources.TAX.ToUpper() + ": {0}",
                                                       string.Format(usaNumberFormat, "{0:0.00}", Math.Round(fare.TaxAmount, fare.TotalAmountDecimalPlaces))) +
                                                       Environment.NewLine
                                                       );
                    tb.Inlines.Add(runTax);

                    // Total before markup and total after markup both show the custom-family
                    // TotalAmount, since markup is zero.
                    Bold runTotalBeforeMarkup = new Bold(new Run(string.Format(Properties.Resources.TOTAL_BEFORE_MARKUP.ToUpper() + ": {0}",
                                                                string.Format(usaNumberFormat, "{0:0.00}", customFamilyFare.TotalAmount)) +
                                                                Environment.NewLine
                                                                ));
                    tb.Inlines.Add(runTotalBeforeMarkup);
                    Run fareMarkup = new Run(string.Format(Properties.Resources.FARE_MARKUP.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", 0)) + Environment.NewLine);
                    tb.Inlines.Add(fareMarkup);

                    Run taxMarkup = new Run(string.Format(Properties.Resources.TAX_MARKUP.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", 0)) + Environment.NewLine);
                    tb.Inlines.Add(taxMarkup);

                    Bold runTotalMarkup = new Bold(new Run(string.Format(Properties.Resources.TOTAL_MARKUP.ToUpper() + ": {0}", string.Format(usaNumberFormat, "{0:0.00}", 0)) + Environment.NewLine));
                    tb.Inlines.Add(runTotalMarkup);

                    Run runTotalAfterMarkup = new Run(string.Format(Properties.Resources.TOTAL_AFTER_MARKUP.ToUpper() + ": {0}",
                                                                    string.Format(usaNumberFormat, "{0:0.00}", customFamilyFare.TotalAmount)) +
                                                                    Environment.NewLine);
                    tb.Inlines.Add(new Bold(runTotalAfterMarkup));

                    // The custom-family TotalAmount times the quote fare's passenger count: 210.00
                    // for 2 passengers shows 420.00.
                    Run runTotalFareForPax = new Run(string.Format(Properties.Resources.TOTAL_FOR.ToUpper() + " {0} {1}: {2}",
                                                                   fare.NumberOfPassengers,
                                                                   paxType,
                                                                    string.Format(usaNumberFormat, "{0:0.00}", customFamilyFare.TotalAmount * fare.NumberOfPassengers)
                                                                   ) +
                                                                   Environment.NewLine
                        );
                    tb.Inlines.Add(new Bold(runTotalFareForPax));

                    // Increment total variables with pax amounts.
                    totalTax += (fare.TaxAmount * fare.NumberOfPassengers);
                    // The tax total takes the quote fare's tax while the price total takes the
                    // custom-family amount. A later grand base fare is therefore the custom-family
                    // totals minus the quote taxes.
                    totalPrice += (customFamilyFare.TotalAmount * fare.NumberOfPassengers);
                }
            }
        }
    }
}
