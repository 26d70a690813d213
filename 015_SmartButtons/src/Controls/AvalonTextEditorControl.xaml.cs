/*
 * Turns an AvalonEdit editor into an XML editor whose completion comes from a catalog of known
 * elements and their attributes, loaded when the control is built. Every typed text goes through
 * TextArea_TextEntered. It reads the text before the caret and the last two typed entries to
 * decide whether to offer attribute names, auto-close a tag, list opened elements after "</", or
 * list elements after "<". A chosen item comes back through InsertionRequested, which adds the
 * surrounding markup and moves the caret. Each window that is shown clears the shared
 * _completionWindow field when it closes, and TextArea_TextEntering forwards keys only while that
 * field is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Indentation;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for AvalonTextEditorControl.xaml
    /// </summary>
    public partial class AvalonTextEditorControl
    {
        /// <summary>
        /// The completion window in use, or null once a shown window's Closed handler has run.
        /// </summary>
        private CompletionWindow _completionWindow;
        /// <summary>
        /// Built with a capacity of 2. It is read back as a string to detect "&lt;/" and two spaces
        /// in a row, and it is cleared after an attribute is inserted.
        /// </summary>
        private readonly CStack _last2Characters = new CStack(2);
        /// <summary>
        /// Text of the item last chosen in a completion list; reset to empty each time a list is
        /// prepared.
        /// </summary>
        private string _lastInsertionString = string.Empty;
        /// <summary>
        /// Element name found before the caret when attribute completion last ran.
        /// InsertionRequested uses it to tell whether a chosen item is an attribute of that
        /// element.
        /// </summary>
        private string _lastElement;

        public AvalonTextEditorControl()
        {
            InitializeComponent();
            var highlightingConverter = new HighlightingDefinitionTypeConverter();
            // Uses AvalonEdit's built-in XML highlighting, looked up by name through the type
            // converter.
            var customDef = (IHighlightingDefinition) highlightingConverter.ConvertFrom(@"XML");
            SyntaxHighlighting = customDef;
            TextArea.IndentationStrategy=new DefaultIndentationStrategy();

            // Every completion list and the auto-close step act only on element names found in
            // this catalog.
            AllPossibleXmlElements = Helper.GetPossibleXmlElements();

            // TextEntering fires before the typed text is inserted and TextEntered fires after, so
            // the TextEntered handler sees the new character in Text and just before the caret.
            TextArea.TextEntering += TextArea_TextEntering;
            TextArea.TextEntered += TextArea_TextEntered;

        }

        private List<PossibleXmlElements> AllPossibleXmlElements { get; }

        private void TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
            _last2Characters.push(e.Text);

            var completeText = Text;
            // Only text before the caret is searched for brackets, so a last '<' with no later '>'
            // means the caret is inside an unfinished tag.
            var incompleteText = completeText.Substring(0, TextArea.Caret.Offset);
            var lastIndexOfOpenBracket = incompleteText.LastIndexOf("<", StringComparison.Ordinal);
            var lastIndexOfCloseBracket = incompleteText.LastIndexOf(">", StringComparison.Ordinal);

            // Attribute completion runs when one space was just typed inside an open tag. A second
            // space in a row does not reopen the list.
            if (_last2Characters.listToString() != "  " && _last2Characters.Last() == " " && lastIndexOfOpenBracket > -1 && lastIndexOfOpenBracket > lastIndexOfCloseBracket)
            {
                _lastElement = string.Empty;
                var isOutsideQuotes = false;
                var xmlElementText = string.Empty;

                try
                {
                    // desiredText is everything from after the '<' up to the caret, e.g. "Button
                    // Name=\"x\" ". Its first space-separated word becomes _lastElement.
                    var desiredText = incompleteText.Substring(lastIndexOfOpenBracket + 1);
                    // xmlElementText runs from the '<' through the next '>' anywhere in the
                    // document, or to the end of the text when no '>' follows.
                    var indexOfClosingElement = completeText.IndexOf(">", lastIndexOfOpenBracket, StringComparison.Ordinal);
                    xmlElementText = indexOfClosingElement > -1
                        ? completeText.Substring(lastIndexOfOpenBracket, indexOfClosingElement - lastIndexOfOpenBracket + 1)
                        : completeText.Substring(lastIndexOfOpenBracket);

                    // The loop below keeps the highest-numbered group that matched, which is the
                    // inner (.*) of the winning alternative. For "<Button Name=\"x\">" the first
                    // alternative fails because there is no second '<', and the second one
                    // matches. Groups 5 and 6 fail, so group 4 is kept and xmlElementText becomes
                    // " Name=\"x\"", the attribute part only.
                    var tagMatch = System.Text.RegularExpressions.Regex.Match(xmlElementText, @"(<\w+(.*)<)|(<\w+(.*)>)|(<\w+(.*))", System.Text.RegularExpressions.RegexOptions.Singleline);
                    if (tagMatch.Success)
                    {
                        var lastSuccessfulIndex = 0;
                        for (var i = tagMatch.Groups.Count - 1; i >= 0; i--)
                        {
                            if (tagMatch.Groups[i].Success == false)
                                continue;

                            lastSuccessfulIndex = i;
                            break;
                        }

                        xmlElementText = tagMatch.Groups[lastSuccessfulIndex].Value;
                    }


                    // True when the count of quotes is even, zero included, so the caret is not
                    // inside an attribute value.
                    isOutsideQuotes = desiredText.Count(x => x == '"') % 2 != 1 || desiredText.Count(x => x == '"') == 0;
                    _lastElement = desiredText.Split(' ')[0];
                }
                catch (Exception ex) 
                {
                    // After an error, isOutsideQuotes keeps its false default, so no list opens.
                    MessageBox.Show(ex.ToString());
                }

                // A list opens only for known elements, and only while the caret is outside an
                // attribute value.
                if (isOutsideQuotes && AllPossibleXmlElements.Any(a => a.ElementName == _lastElement))
                {
                    _completionWindow = new CompletionWindow(TextArea);
                    _completionWindow.CompletionList.InsertionRequested += InsertionRequested;
                    var data = _completionWindow.CompletionList.CompletionData;

                    var attributes = AllPossibleXmlElements.First(a => a.ElementName == _lastElement).PossibleAttributes;
                    if (attributes != null)
                    {
                        // An attribute is left out when its name appears anywhere in the tag's
                        // attribute text. This is a substring test.
                        foreach (var attribute in attributes.Where(a => !xmlElementText.Contains(a.Atribute)))
                        {
                            data.Add(new MyCompletionData(attribute.Atribute, null));
                        }
                    }

                    _lastInsertionString = string.Empty;
                    // The window is shown only when at least one attribute remains.
                    if (data.Any())
                    {
                        _completionWindow.Show();
                        _completionWindow.Closed += (a, b) => { _completionWindow = null; };
                    }
                }

            }

            // Auto-close: typing '>' at the end of an opening tag inserts the matching closing tag
            // after the caret.
            if (e.Text == ">")
            {
                // A tag ending in "/>" closes itself, so nothing is added.
                if (string.IsNullOrWhiteSpace(incompleteText) || incompleteText.EndsWith("/>"))
                    return;

                var indexOfOpeningBracket = incompleteText.LastIndexOf('<');
                if (indexOfOpeningBracket < 0)
                    return;

                // The regex needs a word character right after '<', so a closing tag such as
                // "</Button>" does not match and is left alone.
                var match = System.Text.RegularExpressions.Regex.Match(incompleteText.Substring(indexOfOpeningBracket),
                    @"<(\w+)[\S+ ]{0,}>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                if (!match.Success || match.Groups.Count < 2)
                    return;

                var xmlEle = match.Groups[1].Value;

                // The name must match a catalog entry exactly, with case, even though the regex
                // ignores case.
                var objEle = AllPossibleXmlElements.FirstOrDefault(a => a.ElementName.Equals(xmlEle));
                if (objEle == null)
                    return;

                var index = CaretOffset;
                var text = Text;
                // A RegEx element, in any letter case, gets an empty CDATA section before its
                // closing tag.
                if (xmlEle.Equals("RegEx", StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Insert(index, "<![CDATA[]]></" + xmlEle + ">");
                }
                else
                {
                    text = text.Insert(index, "</" + xmlEle + ">");
                }

                // Setting Text replaces the whole document. The caret is then put back at the
                // saved offset, so it sits between the tags, e.g. "<Button>|</Button>".
                Text = text;
                CaretOffset = index;
                // Returning here skips the "</" and "<" branches for this keystroke.
                return;
            }



            // Closing-tag completion after "</" offers each distinct known element that has an
            // opening tag before the caret.
            if (_last2Characters.count == 2 && _last2Characters.listToString() == "</")
            {
                // Self-closing tags are matched separately so that identical entries can be
                // dropped from the general tag list below.
                var spaceClosingRegMatch = System.Text.RegularExpressions.Regex.Matches(incompleteText, @"<([^>]*/>)");
                var normalRegMatch = System.Text.RegularExpressions.Regex.Matches(incompleteText, @"<([^>]*>)");
                var unwrittenTags = new List<string>();

                for (var i = 0; i < normalRegMatch.Count; i++)
                {
                    var isNormalTag = true;
                    for (var j = 0; j < spaceClosingRegMatch.Count; j++)
                    {
                        if (normalRegMatch[i].Value == spaceClosingRegMatch[j].Value)
                            isNormalTag = false;
                        if (!isNormalTag) break;
                    }

                    // Comments and closing tags are skipped. The element name is the text up to
                    // the first space, with the angle brackets removed.
                    if (isNormalTag && !normalRegMatch[i].Value.Contains("<!--") && !normalRegMatch[i].Value.Contains("</"))
                    {
                        var element = normalRegMatch[i].Value.Split(' ')[0].Replace("<", "").Replace(">", "");
                        if (!unwrittenTags.Contains(element) && AllPossibleXmlElements.Any(a => a.ElementName == element))
                            unwrittenTags.Add(element);
                    }
                }

                _completionWindow = new CompletionWindow(TextArea);
                _completionWindow.CompletionList.InsertionRequested += InsertionRequested;
                var data = _completionWindow.CompletionList.CompletionData;
                // Names are collected in document order and then reversed, so the element opened
                // most recently comes first.
                unwrittenTags.Reverse();
                unwrittenTags.ForEach(ele => { data.Add(new MyCompletionData(ele, null)); });
                if (unwrittenTags.Count > 0)
                {
                    _lastInsertionString = string.Empty;
                    _completionWindow.Show();
                    _completionWindow.Closed += (a, b) => { _completionWindow = null; };
                }
            }

            if (e.Text == "<")
            {
                _completionWindow = new CompletionWindow(TextArea);
                _completionWindow.CompletionList.InsertionRequested += InsertionRequested;
                var data = _completionWindow.CompletionList.CompletionData;

                // After '<', the list holds every catalog element not marked as a section element,
                // each with its description.
                AllPossibleXmlElements.Where(ele => !ele.IsSectionElement).ToList().ForEach(ele =>
                {
                    data.Add(new MyCompletionData(ele.ElementName, ele.Description));
                });

                _lastInsertionString = string.Empty;
                if (data.Any())
                {
                    _completionWindow.Show();
                    _completionWindow.Closed += (a, b) => { _completionWindow = null; };
                }
            }

        }

        //Move Caret 
        private void InsertionRequested(object s, EventArgs e)
        {
            // Runs when the user commits an item. The branch taken depends on the chosen text and
            // on the entries typed before the list opened.
            if (((CompletionList)s).SelectedItem == null)
                return;

            try
            {
                _lastInsertionString = ((CompletionList)s).SelectedItem.Text;

                if (string.IsNullOrEmpty(_lastInsertionString))
                    return;

                var textStr = Text;
                var index = CaretOffset;

                var ele = AllPossibleXmlElements.FirstOrDefault(a => a.ElementName == _lastElement);

                // Attribute case, when the chosen text is an attribute of _lastElement. Inserting
                // =\"\" at the caret and moving two places puts the caret between the quotes.
                if (ele != null && ele.PossibleAttributes.Any(p => p.Atribute == _lastInsertionString))
                {
                    textStr = textStr.Insert(index, "=\"\"");
                    Text = textStr;
                    CaretOffset = index + 2;
                    // Cleared so that entries typed before the attribute cannot trigger the "</"
                    // or '<' branches later.
                    _last2Characters.clear();

                    // When the attribute lists values, split on ';' or ',' with empty parts
                    // dropped, a second list offers them. Committing one moves the caret one more
                    // place, past the closing quote.
                    var last = ele.PossibleAttributes.FirstOrDefault(a => a.Atribute == _lastInsertionString);
                    if (last != null && !string.IsNullOrEmpty(last.Value))
                    {
                        _completionWindow = new CompletionWindow(TextArea);
                        var data = _completionWindow.CompletionList.CompletionData;
                        _completionWindow.CompletionList.InsertionRequested += (o, ee) => { CaretOffset += 1; };
                        foreach (var str in last.Value.Split(';', ',').Where(p => !String.IsNullOrEmpty(p)))
                            data.Add(new MyCompletionData(str, string.Empty));

                        if (data.Any())
                        {
                            _completionWindow.Show();
                            _completionWindow.Closed += (a, b) => { _completionWindow = null; };
                        }
                    }
                }
                else if (_last2Characters.count >= 1 && _last2Characters.Last() == "<" && AllPossibleXmlElements.Any(p => p.ElementName == _lastInsertionString))
                {
                    // An element chosen after '<' gets "></Name>" added, and the caret moves one
                    // place so it sits between the new tags.
                    textStr = textStr.Insert(index, "></" + _lastInsertionString + ">");
                    Text = textStr;
                    CaretOffset = index + 1;
                }
                else if (_last2Characters.count == 2 && _last2Characters.listToString() == "</" && AllPossibleXmlElements.Any(a => a.ElementName == _lastInsertionString))
                {
                    // For an element chosen after "</", only '>' is added and the caret moves past
                    // it.
                    string textStr2 = Text;
                    var index2 = CaretOffset;
                    textStr2 = textStr2.Insert(index2,">");
                    Text = textStr2;
                    CaretOffset = index2 + 1;
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void TextArea_TextEntering(object sender, TextCompositionEventArgs e)
        {
            // Typing a character that is not a letter or digit, such as a space, '>' or '=',
            // commits the selected item while a window is set, which leads to InsertionRequested.
            if (e.Text.Length > 0 && _completionWindow != null && !char.IsLetterOrDigit(e.Text[0]))
                _completionWindow.CompletionList.RequestInsertion(e);
        }
    }
}
