/*
 * Builds one WPF SmartParagraph from the advertisement text lines in Response, with each entry
 * ending in a newline. If a line contains a URL, the URL becomes a hyperlink that opens a browser.
 * A line that trims to one of three return texts gets a back link. A line containing ">SV" gets a
 * clickable link with up to three characters after its last '>', followed by an editable run
 * holding the rest. Clicking a back or headline link sends its text as a host command to the
 * current terminal control. Response is read only by ParseLogOnAdvertisementText, so it must be
 * set before that call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Advertisement.Helper
{
    public class LoginDmoTextAdFormatter
    {
        /// <summary>
        /// Write-only from outside; each string becomes one line of the paragraph.
        /// </summary>
        public ReadOnlyCollection<string> Response { private get; set; }

        /// <summary>
        /// A line equal to one of these three texts after trimming is shown as its prefix, a back
        /// link and the trailing '·'.
        /// </summary>
        private const string BackToAirAvailability = "RETURN >A*R·";
        private const string BackToCarAvailability = "RETURN >CAL*R·";
        private const string BackToHotelAvailability = "RETURN >HOA*R·";
        private const string HeadLineAdTabText = ">SV";

        public SmartParagraph ParseLogOnAdvertisementText()
        {
            var paragraph = new SmartParagraph();

            foreach (var adDmoText in Response)
            {
                var headlineLink = new SmartRunBackLink
                {
                    Style = (Style)Application.Current.FindResource("ActionRunLink")
                };
                headlineLink.PreviewMouseLeftButtonDownCommand = new RelayCommand(x => HeadCommandExecute(headlineLink));

                var smartRunEditable = new SmartRunEditable();

                var expression = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                var match = expression.Match(adDmoText);
                if (match.Success)
                {
                    var smrtLink = new SmartRunHyperlink
                    {
                        Style = headlineLink.Style,
                        Text = match.Value
                    };
                    smrtLink.PreviewMouseLeftButtonDownCommand = new RelayCommand(x => DmoUrlCommandExecute(smrtLink));
                    // Text before the first occurrence of the URL.
                    var first = new Run { Text = adDmoText.Substring(0, adDmoText.IndexOf(match.Value, StringComparison.InvariantCulture)) };
                    // Every occurrence of the prefix plus URL is removed, which normally leaves
                    // the text after the URL.
                    var second = adDmoText.Replace(first.Text + match.Value, string.Empty);
                    // With ">SV" present, this run keeps text only up to the first '>'. For " see
                    // >SV123" it is " see >", and the headline block supplies the rest.
                    var third = new Run { Text = second.Contains(HeadLineAdTabText) ? second.Substring(0, second.IndexOf('>') + 1) : second };
                    // Takes up to 3 characters after the first '>' in the text following the URL, so
                    // shorter text after its '>' is taken whole. The headline block below overwrites
                    // this whenever the line contains ">SV".
                    headlineLink.Text = string.IsNullOrWhiteSpace(second) ? string.Empty : new string(second.Substring(second.IndexOf('>') + 1).Take(3).ToArray());
                    paragraph.Inlines.Add(first);
                    paragraph.Inlines.Add(smrtLink);
                    paragraph.Inlines.Add(third);
                }
                else
                {
                    // With ">SV" present, this keeps text through the last '>'. Otherwise any
                    // leading and trailing '>' characters are stripped.
                    var noHeadText = adDmoText.Contains(HeadLineAdTabText) ? adDmoText.Substring(0, adDmoText.LastIndexOf('>') + 1) : adDmoText.Trim(new[] { '>' });
                    if (new[] { BackToAirAvailability, BackToCarAvailability, BackToHotelAvailability }.Any(backLink => backLink == adDmoText.Trim()))
                    {
                        noHeadText = adDmoText.Substring(0, adDmoText.IndexOf('>') + 1);
                        paragraph.Inlines.Add(noHeadText);
                        var headLink = new SmartRunBackLink
                        {
                            Style = (Style)Application.Current.FindResource("ActionRunLink"),
                            Text = adDmoText.Substring(adDmoText.IndexOf('>') + 1).Trim().TrimEnd('·')
                        };
                        headLink.PreviewMouseLeftButtonDownCommand = new RelayCommand(x => HeadCommandExecute(headLink));
                        paragraph.Inlines.Add(headLink);
                        paragraph.Inlines.Add(adDmoText.Substring(adDmoText.IndexOf('·')));
                    }
                    else
                    {
                        paragraph.Inlines.Add(noHeadText);
                    }
                }

                // This block runs whether or not a URL matched.
                if (adDmoText.Contains(HeadLineAdTabText))
                {
                    // Text after the last '>' is the command link plus the rest of the line. For
                    // "...>SV1234 FLIGHTS" the link text is "SV1" and the editable run gets "234
                    // FLIGHTS". Fewer than 3 characters after '>' all become the link
                    // text and the editable run is empty.
                    var getHeadLine = adDmoText.Substring(adDmoText.LastIndexOf('>') + 1);
                    headlineLink.Text = string.IsNullOrEmpty(getHeadLine) ? string.Empty : new string(getHeadLine.Take(3).ToArray());
                    paragraph.Inlines.Add(headlineLink);
                    smartRunEditable.Text = getHeadLine.Length > 3 ? getHeadLine.Substring(3) : string.Empty;
                    paragraph.Inlines.Add(smartRunEditable);
                }
                // Each entry ends its own line, even when it added no other inline.
                paragraph.Inlines.Add(Environment.NewLine);
            }

            return paragraph;
        }

        private void DmoUrlCommandExecute(SmartRunHyperlink smartLink)
        {
            UIHelper.Instance.LaunchWebBrowser(new UriBuilder(smartLink.Text).Uri, true);
        }

        private void HeadCommandExecute(SmartRunBackLink headlineLink)
        {
                // The link's current text is the command sent to the current terminal control.
                CoreHelper.Instance.SendHostCommand(headlineLink.Text, UIHelper.Instance.CurrentTEControl, true);
        }
    }
}
