/*
 * Extension helpers for a terminal control and a booking-pricing routine. The first class renders
 * host response lines into the terminal's rich text box and scans its runs for marked spans. It
 * also switches the editor's overtype mode and upper-casing through reflection, trims strings and
 * captures a visual into an image DataTemplate. The second class reads the current booking and
 * runs a per-passenger pricing command, cutting a whole-number limit from a total line on the
 * terminal. It sends the caller's command with that limit, then sends an "FX" command listing fare
 * lines that appeared afterwards. It also formats filed fare totals as labelled text.
 */
namespace SmartButtons.Classes
{
    using SmartButtons;
    using SmartButtons.Models;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Fenvato.Smartpoint;
    using Fenvato.Smartpoint.Controls;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.PNR;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.TravelData;

    public static class MyExtensions
    {
        /// <summary>
        /// Splices the replacement over the matched span using the match's Index and Length, so
        /// source must be the string the match came from; e.g. "ABCDEF" with a match of "CD" at
        /// index 2 and replacement "x" gives "AB" + "x" + "EF" = "ABxEF".
        /// </summary>
        public static string Replace(this Match match, string source, string replacement)
        {
            return source.Substring(0, match.Index) + replacement + source.Substring(match.Index + match.Length);
        }
        /// <summary>
        /// Compares the enum value's name with the text; by default the comparison is ordinal and
        /// ignores case, and with ignoreCase false it is an exact ordinal comparison.
        /// </summary>
        public static bool EqualsToString(this ControlType control, string valueToCompare, bool ignoreCase = true)
        {
            if (ignoreCase)
                return control.ToString().Equals(valueToCompare, StringComparison.OrdinalIgnoreCase);
            return control.ToString().Equals(valueToCompare);
        }

        /// <summary>
        /// Drops blank lines and returns if none are left. The special " *" + SOM pair is appended
        /// directly. Otherwise SOM may be added and a blank first line inserted when appending
        /// after unfinished text. The lines are joined, optionally replacing the document, and the
        /// result is formatted and highlighted. Because ToList builds a new list, the caller's list
        /// is never modified.
        /// </summary>
        internal static void ShowHostResponseLinesInTEControl(this List<string> allLines, TEControl teControl, bool clearScreen = true, bool appendSom = true)
        {
            // A null list leaves the terminal untouched.
            if (allLines == null)
                return;

            // Remove empty lines
            allLines = allLines.Where(a => !string.IsNullOrWhiteSpace(a)).ToList();

            // Resend Protection
            if (!allLines.Any())
                return;

            // SINGLE LINE " *^"
            if (allLines.Count == 2
                && allLines[0] == " *"
                && allLines[1] == CoreHelper.Instance.SOM)
            {
                // This two-line case writes straight onto the existing content, with no clearing,
                // formatting or highlighting.
                teControl.TerminalRTB.AppendText(allLines[0] + Environment.NewLine);
                teControl.TerminalRTB.AppendText(CoreHelper.Instance.SOM);
                return;
            }


            // Add SOM if its not already at the end
            // Sometimes the last line of the host response ends with the ">" sign and with SOM appended it would result in ">^" and that is wrong
            if (appendSom
                && !allLines.Last().TrimEnd().EndsWith(">"))
                allLines.Add(CoreHelper.Instance.SOM);

            // Read-Only list
            var allLinesReadOnlyCollection = new ReadOnlyCollection<string>(allLines);

            // Fixed the previous response disappearing coming back from clients screen...
            var terminalText = UIHelper.Instance.GetTextFromTerminal(teControl.TerminalRTB.Document);
            // The read-only collection wraps the same list, so this blank line does reach the loop
            // below; e.g. lines "A", "B", SOM become "", "A", "B", SOM, putting the response on a
            // fresh line after text that did not end in SOM.
            if (!clearScreen
                && !string.IsNullOrWhiteSpace(terminalText)
                && !terminalText.Trim().EndsWith(CoreHelper.Instance.SOM))
                allLines.Insert(0, string.Empty);


            // Concatenate all lines together
            var stringBuilder = string.Empty;
            // Index starts at 1 so only the last item, where index equals Count, gets no trailing
            // newline; "A", "B", "C" become A, newline, B, newline, C.
            int index = 1;
            foreach (string line in allLinesReadOnlyCollection)
            {
                if (index >= allLinesReadOnlyCollection.Count)
                    stringBuilder = stringBuilder + line;
                else
                    stringBuilder = stringBuilder + line + Environment.NewLine;

                index++;
            }

            // Clearing replaces the whole FlowDocument; without it the response is appended after
            // the current content.
            if(clearScreen)
                teControl.TerminalRTB.Document = new FlowDocument();

            // Overtype mode and upper-casing are reapplied before formatting and appending.
            ToggleInsertNormalMode(teControl);

            // Prepare terminal for host response
            teControl.FormatTEControl();

            // Assign current response
            teControl.TerminalRTB.AppendText(stringBuilder);

            // Auto formatting
            UIHelper.Instance.AutoHighlight(teControl.TerminalRTB.Document);
        }

        /// <summary>
        /// Reports empty when the document has no blocks, or when the text between the first and
        /// last insertion positions is empty or, once trimmed, is exactly SOM.
        /// </summary>
        internal static bool IsEmpty(this RichTextBox rtb)
        {
            if (rtb.Document.Blocks.Count == 0) return true;
            var start = rtb.Document.ContentStart.GetNextInsertionPosition(LogicalDirection.Forward);
            var end = rtb.Document.ContentEnd.GetNextInsertionPosition(LogicalDirection.Backward);
            var text = new TextRange(start,end).Text;

            if(string.IsNullOrEmpty(text) || text.Trim() == CoreHelper.Instance.SOM)
            {
                return true;
            }

            return false; 
        }

        /// <summary>
        /// Walks the document by context positions and, at each element end whose parent is a Run,
        /// searches that run's text for spans that start at SOM and end at the tab-stop character.
        /// Each span's pointers and text are stored as a HighlightedFormat in a list local to this
        /// method.
        /// </summary>
        internal static void AutoHighlight(FlowDocument document)
        {
            List<HighlightedFormat> formatedList = new List<HighlightedFormat>();

            for (var pos = document.ContentStart; pos != null && pos.CompareTo(document.ContentEnd) <= 0; pos = pos.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (pos.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd)
                {
                    Run run = pos.Parent as Run;

                    if (run != null)
                    {
                        var startIndex = 0;
                        var endIndex = 0;
                        var nextStartIndex = 0;

                        while (startIndex >= 0 && endIndex >= 0
                            && startIndex < run.Text.Length && endIndex < run.Text.Length
                            && endIndex >= startIndex)
                        {
                            // Both searches resume from the previous indexes, and the next SOM is
                            // looked up to see whether it starts before the tab stop.
                            startIndex = run.Text.IndexOf(CoreHelper.Instance.SOM, startIndex);
                            endIndex = run.Text.IndexOf(CoreHelper.Instance.TabStopCharacter, endIndex);

                            nextStartIndex = run.Text.IndexOf(CoreHelper.Instance.SOM, startIndex + 1);

                            // A later SOM before the tab stop means this SOM has no span of its
                            // own; e.g. SOM at 3, another SOM at 7 and a tab stop at 10 move
                            // startIndex to 4, so the next pass pairs the SOM at 7 with the tab
                            // stop.
                            if (nextStartIndex != -1 && nextStartIndex < endIndex)
                            {
                                startIndex++;
                                continue;
                            }
                            else if (startIndex >= 0 && endIndex >= 0 && endIndex > startIndex)
                            {
                                // Offsets count from run.ElementStart, where offset 1 is just
                                // inside the run; with a one-character SOM at index 7 and a tab
                                // stop at 10, offsets 9 and 11 bracket the characters at indices 8
                                // and 9, excluding both markers.
                                startIndex += 2;
                                endIndex++;

                                TextPointer start = run.ElementStart.GetPositionAtOffset(startIndex);
                                TextPointer end = run.ElementStart.GetPositionAtOffset(endIndex);
                                TextRange keyword = new TextRange(start, end);

                                HighlightedFormat highlightedFormat = new HighlightedFormat();
                                highlightedFormat.start = start;
                                highlightedFormat.end = end;
                                highlightedFormat.format = keyword.Text;

                                formatedList.Add(highlightedFormat);


                                // With no further SOM in the run the scan of this run ends;
                                // otherwise the loop repeats from the advanced indexes.
                                if (nextStartIndex == -1) break;
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Reads the editor object through the non-public TextEditor property. Its non-public
        /// _OvertypeMode is set from the Insert key's toggled state, so typing overwrites while
        /// Insert is toggled on and inserts otherwise. If a reflected member lookup returns null,
        /// the following call throws.
        /// </summary>
        public static void ToggleInsertNormalMode(TEControl teControl)
        {
            var editor = typeof(TextBox).GetProperty("TextEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(teControl.TerminalRTB, null);
            var _OvertypeModeProperty = editor.GetType().GetProperty("_OvertypeMode", BindingFlags.NonPublic | BindingFlags.Instance);

            var keysState = Keyboard.GetKeyStates(Key.Insert);
            if ((keysState & KeyStates.Toggled) > 0)
            {
                _OvertypeModeProperty.SetValue(editor, true, null);
            }
            else
            {
                _OvertypeModeProperty.SetValue(editor, false, null);
            }
            SetCapsLock(teControl.TerminalRTB); // DO NOT REMOVE
        }
        /// <summary>
        /// Reads the non-public _textEditor field and sets its _acceptsRichContent field to false.
        /// It then sets TextBox.CharacterCasingProperty to Upper on the rich text box, so the name
        /// refers to this upper-casing and not to the keyboard's Caps Lock state.
        /// </summary>
        private static void SetCapsLock(SmartRichTextBox smartRichTextBox)
        {
            var textContainer = typeof(TextBoxBase).InvokeMember("_textEditor", BindingFlags.GetField | BindingFlags.Instance | BindingFlags.NonPublic, null, smartRichTextBox, null);
            textContainer.GetType().InvokeMember("_acceptsRichContent", BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Instance, null, textContainer, new object[] { false });
            smartRichTextBox.SetValue(TextBox.CharacterCasingProperty, CharacterCasing.Upper);
        }

        /// <summary>
        /// Removes at most one character, and only when the last character is one of endChars; e.g.
        /// "AB.." with '.' becomes "AB.". An empty builder is left as it is.
        /// </summary>
        internal static void TrimEnd(this StringBuilder input, char[] endChars)
        {
            if (input.Length < 1)
                return;

            char lastChar = input[input.Length - 1];
            if (endChars.Any(a => a == lastChar))
                input.Remove(input.Length - 1, 1);
        }

        /// <summary>
        /// Removes every leading repeat, not just one; e.g. "ababC" with "AB" and the default
        /// case-insensitive ordinal comparison gives "C". The early return matters because every
        /// string starts with "", which would otherwise loop forever.
        /// </summary>
        public static string TrimStart(this string target, string trimString, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            if (string.IsNullOrEmpty(trimString)) return target;

            string result = target;
            while (result.StartsWith(trimString, stringComparison))
            {
                result = result.Substring(trimString.Length);
            }

            return result;
        }
        /// <summary>
        /// Removes every trailing repeat, e.g. "XYYY" with "Y" gives "X"; an empty trimString
        /// returns early because every string ends with "".
        /// </summary>
        public static string TrimEnd(this string target, string trimString, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            if (string.IsNullOrEmpty(trimString)) return target;

            string result = target;
            while (result.EndsWith(trimString, stringComparison))
            {
                result = result.Substring(0, result.Length - trimString.Length);
            }

            return result;
        }

        /// <summary>
        /// Null and empty strings come back unchanged, and a one-character string becomes "".
        /// </summary>
        public static string TrimLastCharacter(this string str)
        {
            return !string.IsNullOrEmpty(str) ? str.Substring(0, str.Length - 1) : str;
        }

        /// <summary>
        /// Null and empty strings come back unchanged; "ABC" becomes "BC".
        /// </summary>
        public static string TrimFirstCharacter(this string str)
        {
            return !string.IsNullOrEmpty(str) ? str.Substring(1) : str;
        }

        /// <summary>
        /// Wraps the captured bitmap in a DataTemplate whose visual tree is a single
        /// left/top-aligned Image sized to the bitmap's Width and Height. Callers must check for
        /// null, which is returned when the capture yields no bitmap.
        /// </summary>
        public static DataTemplate GetCaptureScreenDataTemplate(this UIElement element, FlowDirection visualSourceFlowDirection)
        {
            DataTemplate captureScreenDataTemplate = null;

            var captureScreen = CaptureScreen(element, visualSourceFlowDirection);

            if (captureScreen != null)
            {
                FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
                image.SetValue(Image.SourceProperty, captureScreen);
                image.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
                image.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.HighQuality);
                image.SetValue(Image.WidthProperty, captureScreen.Width);
                image.SetValue(Image.HeightProperty, captureScreen.Height);
                image.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                image.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);

                captureScreenDataTemplate = new DataTemplate();
                captureScreenDataTemplate.VisualTree = image;
            }

            return captureScreenDataTemplate;
        }

        /// <summary>
        /// This method will capture visual screenshot.
        /// </summary>
        /// <param name="target">Visual to capture.</param>
        /// <param name="flowDirection">The flow direction of the target visual.</param>
        /// <returns>BitmapSource with screenshot from the target.</returns>
        private static BitmapSource CaptureScreen(Visual target, FlowDirection flowDirection)
        {
            if (target == null) return null;

            // Descendant bounds are in logical units; they are converted to device units with the
            // visual's DPI scale, and Ceiling rounds partial pixels up, e.g. a width of 150.3
            // becomes 151.
            var bounds = VisualTreeHelper.GetDescendantBounds(target);
            var dpi = VisualTreeHelper.GetDpi(target);

            var dpiX = dpi.PixelsPerInchX;
            var dpiY = dpi.PixelsPerInchY;

            var bounds2 = DpiHelper.LogicalRectToDevice(bounds, dpi.DpiScaleX, dpi.DpiScaleY);

            int renderWidth = (int)Math.Ceiling(bounds2.Width);
            int renderHeight = (int)Math.Ceiling(bounds2.Height);

            // Negative sizes give no bitmap instead of reaching the RenderTargetBitmap
            // constructor.
            if (renderWidth < 0 || renderHeight < 0) return null;

            // The bitmap uses the visual's own DPI, so its device-sized pixel grid maps back to
            // the logical size when displayed.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap(renderWidth, renderHeight, dpiX, dpiY, PixelFormats.Pbgra32);

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                VisualBrush target2Brush = new VisualBrush(target);
                // For right-to-left content the drawing is mirrored with a scale of -1 and then
                // shifted right by width - 1; with a width of 200, x = 0 maps to 199, keeping the
                // image inside the rectangle.
                if (flowDirection == FlowDirection.RightToLeft)
                {
                    var group = new TransformGroup();
                    group.Children.Add(new ScaleTransform(-1, 1));
                    group.Children.Add(new TranslateTransform(bounds.Size.Width - 1, 0));
                    dc.PushTransform(group);
                }
                // Draws the visual through a brush at the origin using the logical size, so the
                // drawing ignores the bounds' offset.
                dc.DrawRectangle(target2Brush, null, new Rect(new Point(), bounds.Size));
            }
            renderTarget.Render(dv);

            return renderTarget;
        }
    }

    /// <summary>
    /// Holds the start and end pointers and the text of one span found by AutoHighlight.
    /// </summary>
    class HighlightedFormat
    {
        internal TextPointer end;
        internal string format;
        internal TextPointer start;
    }

    /// <summary>
    /// Pricing steps driven from the current terminal and booking.
    /// </summary>
    static class ForMelsavel
    {
        /// <summary>
        /// Returns false when the booking has no passengers or no air segments, or after showing a
        /// dialog for an exception in the try block. The factory cast and the first booking read
        /// sit outside the try, so their exceptions propagate. It returns true after sending the
        /// pricing commands and any FX command.
        /// </summary>
        internal static bool RunBenchmarkMelsavel(string DiCommand)
        {
            var FactoryConnection = (Fenvato.TravelData.Factory.GalileoFactory)UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            BookingFile BFile = PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            var Pasangerlist = BFile.Passengers;
            var AirSegmentlist = BFile.AirSegments;
            try
            {
                if (Pasangerlist.Count > 0 && AirSegmentlist.Count > 0)
                {
                    // Keeps the first passenger of each distinct pair of passenger type and
                    // specific type code, so a count of 1 means all passengers share one pair.
                    var PasangerListDistinctTypeCode = Pasangerlist.GroupBy(u => new { u.PassengerType, u.SpecificPassengerTypeCode }).Select(a => a.First()); ;
                    // Cur[2] needs at least three response lines; fewer throw and end in the catch
                    // below.
                    var Cur = FactoryConnection.SendTerminalCommand("FZSUSD");
                    var Cur3 = Cur[2].Trim();
                    Cur3.Remove(0, Cur3.Length - 3);

                    var listOfCurentFares = new List<string>();

                    // Records the fare lines that already exist, so only fares added by the
                    // commands below are later sent.
                    if (BFile.FareDataExistsInd) GetAllFares(ref listOfCurentFares, FactoryConnection);

                    // With one passenger kind, a single command covers the whole booking with no
                    // passenger suffix.
                    if (PasangerListDistinctTypeCode.Count() == 1)
                    {
                        string Limit = RunBenchmarkForPaxNumber(PasangerListDistinctTypeCode.First());
                        // Cuts the limit at the first dot, e.g. "1234.56" becomes "1234"; an empty
                        // limit sends DiCommand alone.
                        if (Limit.Contains("."))
                        {
                            Limit = Limit.Substring(0, Limit.IndexOf('.'));
                        }
                        CoreHelper.Instance.SendHostCommand(DiCommand + Limit, UIHelper.Instance.CurrentTEControl, true);
                    }
                    else
                    {
                        // Each passenger gets a command with a ".P" suffix, and the benchmark runs
                        // once per type key, cached in DistinctPersons. E.g. passengers 1 and 2
                        // with the same key reuse passenger 1's limit, giving DiCommand + limit +
                        // ".P1" and ".P2".
                        var ListOfStrings = new List<string>();
                        var DistinctPersons = new Dictionary<string, string>();
                        foreach (var pax in Pasangerlist)
                        {
                            var PaxTypeAsKey = (String.IsNullOrEmpty(pax.PassengerType.ToString()) ? "" : pax.PassengerType.ToString()) + "/" + (String.IsNullOrEmpty(pax.SpecificPassengerTypeCode) ? "" : pax.SpecificPassengerTypeCode);
                            if (DistinctPersons.Any(a => a.Key == PaxTypeAsKey))
                            {
                                var String = DiCommand + DistinctPersons.First(a => a.Key == PaxTypeAsKey).Value + ".P" + (pax.PassengerNumber).ToString();
                                ListOfStrings.Add(String);
                            }
                            else
                            {
                                string Limit = RunBenchmarkForPaxNumber(pax);
                                if (Limit.Contains("."))
                                {
                                    Limit = Limit.Substring(0, Limit.IndexOf('.'));
                                }

                                DistinctPersons.Add(PaxTypeAsKey, Limit);

                                var String = DiCommand + Limit + ".P" + (pax.PassengerNumber).ToString();
                                ListOfStrings.Add(String);
                            }
                        }
                        // The commands are sent only after every benchmark has been run, in
                        // passenger order.
                        ListOfStrings.ForEach(c => CoreHelper.Instance.SendHostCommand(c, UIHelper.Instance.CurrentTEControl, true));
                    }


                    // The booking is read again so FareDataExistsInd reflects the state after the
                    // pricing commands.
                    BFile = PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
                    var listOfNewFares = new List<string>();
                    if (BFile.FareDataExistsInd)
                    {
                        GetAllFares(ref listOfNewFares, FactoryConnection);
                        // Only fares absent from the earlier snapshot are applied, with "FQ"
                        // removed; e.g. before "FQ1", after "FQ1", "FQ2", "FQ3" gives "FX2.3".
                        if (listOfNewFares.Count > listOfCurentFares.Count)
                        {
                            var finalFareListToApply = new List<string>();
                            foreach (var item in listOfNewFares)
                            {
                                if (!listOfCurentFares.Contains(item))
                                {
                                    finalFareListToApply.Add(item.Replace("FQ", ""));
                                }
                            }
                            if (finalFareListToApply.Count > 0)
                            {
                                var finalString = "FX" + finalFareListToApply.Aggregate((i, j) => i + "." + j);
                                CoreHelper.Instance.SendHostCommand(finalString, UIHelper.Instance.CurrentTEControl, true);
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                UIHelper.Instance.ShowExceptionDialog(e);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Sends "*FF" and keeps each response line that begins with "FQ", one or two digits and a
        /// space, trimmed to that prefix, so "FQ12 ..." adds "FQ12" to the given list.
        /// </summary>
        private static void GetAllFares(ref List<string> faresList, Fenvato.TravelData.Factory.GalileoFactory galConnection)
        {
            var ListOfLines = ResponseAllClass.ResponseAll("*FF", galConnection, false, false).ToList();
            foreach (var line in ListOfLines)
            {
                var regexVal = Regex.Match(line, "^FQ\\d{1,2} ").Value;
                if (!String.IsNullOrEmpty(regexVal))
                {
                    if (regexVal.StartsWith("FQ"))
                        faresList.Add(regexVal.Trim());
                }
            }
        }

        /// <summary>
        /// Sends the pricing command for one passenger and reads the terminal lines. A value is
        /// taken only when both the quotation marker and the total marker appear. It is the first
        /// number-like match on the first line holding the total marker. Any exception is
        /// swallowed, so the result is "" in every failing case.
        /// </summary>
        private static string RunBenchmarkForPaxNumber(Person pax)
        {
            string Limit = "";
            try
            {
                CoreHelper.Instance.SendHostCommand("FQBA++-AB/P" + pax.PassengerNumber.ToString(), UIHelper.Instance.CurrentTEControl, true);
                var res = UIHelper.Instance.GetLinesFromTerminal(UIHelper.Instance.CurrentTEControl);
                string Final = "GRAND TOTAL INCLUDING TAXES ****";
                if (res.Any(l => l.Contains("*** BEST BUY QUOTATION ***")))
                {
                    if (res.Any(l => l.Contains(Final)))
                    {
                        var indexOfLine = res.IndexOf(res.First(a => a.Contains(Final)));
                        // The dot in the pattern matches any character, so "1234.56" and "1234,56"
                        // both match; e.g. a total line ending "1234.56 ..." gives "1234.56".
                        Limit = Regex.Match(res[indexOfLine], "\\d{1,10}.\\d{1,2}").Value;
                    }
                }
            }
            catch (Exception)
            { }
            return Limit;
        }

        /// <summary>
        /// Maps passenger type names and specific type codes to label prefixes; keys match exactly
        /// and case-sensitively.
        /// </summary>
        static Dictionary<string, string> PassangerTypeCodesCustom = new Dictionary<string, string> { { "Adult", "ZA OS DOROSLA " }, { "Infant", "ZA INFANTA " }, { "Child", "ZA DZIECKO " }, { "CNN", "ZA DZIECKO " }, { "SRC", "ZA SENIORA " }, { "SEA", "ZA MARYNARZA " }, };
        /// <summary>
        /// Builds label + total + " " + currency + " " for each fare and drops the final space.
        /// With no fares the string is empty and Substring with length -1 throws
        /// ArgumentOutOfRangeException. Totals use double.ToString, so their format follows the
        /// current culture.
        /// </summary>
        internal static string GetVariableForMelsavel(ReadOnlyCollection<AirFiledFare> readOnlyCollection)
        {
            List<(string SpecificPassengerTypeCode, PassengerType PassengerType, double TotalAmount, string TotalAmountCurrency)> TotalAmounts =
                  (from a in readOnlyCollection
                   select (a.SpecificPassengerTypeCode, a.PassengerType, a.TotalAmount, a.TotalAmountCurrency)).ToList();

            string retVal = string.Empty;
            foreach (var item in TotalAmounts)
            {
                // Without a specific code the label comes from the passenger type's name.
                if (string.IsNullOrEmpty(item.SpecificPassengerTypeCode))
                {
                    retVal += GetDicValueByKey(item.PassengerType.ToString(), PassangerTypeCodesCustom) + item.TotalAmount.ToString() + " " + item.TotalAmountCurrency + " ";
                    continue;
                }

                // A code of 'C' followed by a digit, such as "C05", gets the child label directly;
                // e.g. a total of 250 gives "ZA DZIECKO 250 " plus the currency. A one-character
                // code throws when index 1 is read.
                if (item.SpecificPassengerTypeCode[0] == 'C' && char.IsDigit(item.SpecificPassengerTypeCode[1]))
                {
                    retVal += "ZA DZIECKO " + item.TotalAmount.ToString() + " " + item.TotalAmountCurrency + " ";
                    continue;
                }

                retVal += GetDicValueByKey(item.SpecificPassengerTypeCode, PassangerTypeCodesCustom) + item.TotalAmount.ToString() + " " + item.TotalAmountCurrency + " ";
            }
            retVal = retVal.Substring(0, retVal.Length - 1);
            return retVal;
        }

        /// <summary>
        /// First throws when no key matches; the catch turns that into an empty label, so the
        /// amount is written with no prefix.
        /// </summary>
        private static string GetDicValueByKey(string key, Dictionary<string, string> passangerTypeCodesCustom)
        {
            try
            {
                var pair = passangerTypeCodesCustom.Where(a => key == a.Key).First();
                return pair.Value;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
