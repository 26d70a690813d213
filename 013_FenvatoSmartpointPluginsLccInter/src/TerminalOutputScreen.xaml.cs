/*
 * Renders host output lines as a paragraph, turning each section from a start token to the next
 * end token into a clickable link and leaving the rest as plain text. Both constructors feed one
 * parser, which clears the paragraph first, so it can be redrawn in place. Clicking a link sends
 * its text, minus certain characters, as a terminal command over the current connection, then
 * redraws this paragraph with the response.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Interaction logic for TerminalOutputScreen.xaml
    /// </summary>
    public partial class TerminalOutputScreen : SmartParagraph
    {
        public TerminalOutputScreen(ReadOnlyCollection<string> terminalLines)
        {
            this.InitializeComponent();
            this.ProcessAvailabilityLines(terminalLines);
        }

        public TerminalOutputScreen(Collection<string> terminalLines)
        {
            this.InitializeComponent();
            this.ProcessAvailabilityLines(terminalLines);
        }

        /// <summary>
        /// Copies the read-only lines into a Collection so that both input types share one parser.
        /// </summary>
        private void ProcessAvailabilityLines(ReadOnlyCollection<string> terminalLines)
        {
            // convert ro list to list
            var collection = new Collection<string>();
            foreach (var line in terminalLines)
            {
                collection.Add(line);
            }

            this.ProcessAvailabilityLines(collection);
        }

        private void ProcessAvailabilityLines(Collection<string> terminalLines)
        {
            // Clearing first is what lets a link click replace the shown output instead of
            // appending to it.
            this.AvailabiltyLines.Inlines.Clear();

            string startToken = Fenvato.Smartpoint.Helpers.Core.CoreHelper.Instance.SOM;
            string endToken = Fenvato.Smartpoint.Helpers.Core.CoreHelper.Instance.TabStopCharacter;

            foreach (var terminalLine in terminalLines)
            {
                // A line lacking either token is added unchanged as a plain run.
                if (!terminalLine.Contains(startToken) || !terminalLine.Contains(endToken))
                {
                    var run = new Run(terminalLine);
                    this.AvailabiltyLines.Inlines.Add(run);
                }
                else
                {
                    string lineToProcess = terminalLine;
                    while (lineToProcess.Contains(startToken))
                    {
                        int startIdx = lineToProcess.IndexOf(startToken);
                        // The +1 steps past a one-character end token. When no end token follows,
                        // IndexOf gives -1 and endIdx becomes 0, which stops the loop and leaves
                        // the remainder as plain text. With tokens S and E, a line starting "AB" S
                        // "CD" E yields plain "AB" and link text S "CD" E plus a space.
                        int endIdx = lineToProcess.IndexOf(endToken, startIdx) + 1;
                        if (endIdx == 0)
                        {
                            break;
                        }

                        string nonAction = lineToProcess.Substring(0, startIdx);
                        string action = lineToProcess.Substring(startIdx, endIdx - startIdx) + " ";
                        string rest = string.Empty;
                        if (endIdx < lineToProcess.Length)
                        {
                            rest = lineToProcess.Substring(endIdx + 1, lineToProcess.Length - (endIdx + 1));
                        }

                        var nonActionRun = new Run(nonAction);
                        SmartRunEditable editable = new SmartRunEditable()
                        {
                            Text = action
                        };
                        var hyperLink = new Hyperlink(editable);
                        hyperLink.PreviewMouseLeftButtonDown += this.Hyperlink_PreviewMouseLeftButtonDown;                        
                        hyperLink.Style = (Style)this.FindResource("ActionLink");

                        this.AvailabiltyLines.Inlines.Add(nonActionRun);
                        this.AvailabiltyLines.Inlines.Add(hyperLink);
                        lineToProcess = rest;
                    }

                    // Whatever remains after the last link is added as plain text, and every
                    // source line then ends with a LineBreak.
                    var beforeEndIdxRun = new Run(lineToProcess);
                    this.AvailabiltyLines.Inlines.Add(beforeEndIdxRun);
                }

                this.AvailabiltyLines.Inlines.Add(new LineBreak());
            }
        }

        private void Hyperlink_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var run = (sender as Hyperlink)?.Inlines.First() as Run;
            var runText = run?.Text;
            // Strips "·" and ">" from the link text before sending it. If the link's first inline
            // is not a Run, the text is null.
            runText = runText?.Replace("·", string.Empty).Replace(">", string.Empty);


            ReadOnlyCollection<string> terminalLines = Fenvato.Smartpoint.Helpers.UI.UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(runText);
            this.ProcessAvailabilityLines(terminalLines);
        }
    }
}
