/*
 * Edits one button's XML configuration as raw text in an AvalonEdit editor hosted in a WPF window,
 * and keeps the root tag's attributes in step with the checkbox and text boxes around it. Typed
 * characters drive completion windows for elements, attributes and closing tags. Two
 * DispatcherTimers refresh foldings and copy EasyMode, Description, ButtonName, QuickCommand and
 * TerminalInteraction from the first tag into the UI, while the UI handlers write edits back into
 * that tag; both directions use regex and string replacement on the text, not a parsed tree.
 * EditorLoaded must run before other controls call the static delegates it assigns, since they
 * stay null until then. Saving parses the text, checks the button name and QuestionsBlock rules,
 * then writes into XDocConfig and saves that to the personal buttons file. The template GUIs build
 * sample booking objects so that the template dialogs can preview their output.
 */
using Microsoft.Win32;
using SmartButtons.Classes;
using SmartButtons.Controls.MagicButtonsDialogs;
using SmartButtons.Models;
using SmartButtons.View;
using SmartButtons.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Technewlogic.WpfDialogManagement;
using Technewlogic.WpfDialogManagement.Contracts;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Path = System.IO.Path;
using System.Windows.Controls.Primitives;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using Fenvato.Smartpoint.Controls;
using static System.Linq.Enumerable;
using static Telerik.Windows.Controls.ParentOfTypeExtensions;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for SpeedListEditor.xaml
    /// </summary>
    public partial class SpeedListEditor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Placeholder text for sample segment fields that the template previews have no sample
        /// value for; RunCarSegmentTemplateGui and RunHotelSegmentTemplateGui assign it to many
        /// string fields and keyword descriptions.
        /// </summary>
        private const string PREVIEW_NA = "PREVIEW NOT AVAIL";

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Raises PropertyChanged for the named property; bindings in the XAML see these changes
        /// because the constructor sets DataContext to this control.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Element catalog loaded once in the constructor; every completion list, auto-closing tag
        /// and magic button is filtered by ElementName against it, so an element missing here gets
        /// no completion, no closing tag and no button.
        /// </summary>
        private List<PossibleXmlElements> AllPossibleXmlElements { get; }

        /// <summary>
        /// Holds the first non-null value ever given to ButtonXElement, because the ??= in its
        /// setter ignores later values; CloseButton_Click compares the current text against it to
        /// decide whether to ask about saving.
        /// </summary>
        private XElement OriginalTextContent { get; set; }

        /// <summary>
        /// Inserts text at the caret and pretty-prints the whole document; assigned in EditorLoaded
        /// and static, so other controls reach the most recently loaded editor through it and get
        /// null before any editor has loaded.
        /// </summary>
        public static Action<string> UpdateTextAction;
        /// <summary>
        /// Removes a run of characters at a start index and inserts replacement text there;
        /// assigned in EditorLoaded, null before that.
        /// </summary>
        public static Action<string, int, int> ReplaceText { get; set; }

        /// <summary>
        /// With a null or empty argument returns the current selection; otherwise replaces the
        /// selection and returns null. Assigned in EditorLoaded.
        /// </summary>
        public static Func<string, string> GetSetSelectedText;
        public static Func<string> GetAllText;
        /// <summary>
        /// Editor text seen on the last sync tick; UpdateTextAreaTimerTick rescans the first tag
        /// only when the text differs from it. Being static, it is shared by every instance of this
        /// control.
        /// </summary>
        public static string LastEditorText;

        private bool _isTerminalInteractionChecked;
        /// <summary>
        /// The setter returns early when the value is unchanged, which stops a loop with
        /// UpdateTextAreaTimerTick: that tick sets this property from the text, the setter rewrites
        /// the text, and the next tick reads the same value back. The text is rewritten before the
        /// field changes.
        /// </summary>
        public bool IsTerminalInteractionChecked
        {
            get => _isTerminalInteractionChecked;
            set
            {
                if (_isTerminalInteractionChecked == value) return;
                UpdateTerminalInteractionAttribute(value);
                _isTerminalInteractionChecked = value;
                OnPropertyChanged(nameof(IsTerminalInteractionChecked));
            }
        }

        /// <summary>
        /// Writes TerminalInteraction into the first tag, which must contain ButtonConf; otherwise
        /// nothing changes. For example, with true, `&lt;ButtonConf ButtonName="A"&gt;` becomes
        /// `&lt;ButtonConf TerminalInteraction="True" ButtonName="A"&gt;`. Any exception is
        /// swallowed, so a failed rewrite leaves the text as it was.
        /// </summary>
        private void UpdateTerminalInteractionAttribute(bool isTerminalInteraction)
        {
            try
            {
                var editorText = textEditor.Text;
                // Takes the first `<...>` in the text, which can also be a comment or a
                // declaration; only a tag containing ButtonConf is treated as the root.
                var firstTagMatch = Regex.Match(editorText, "<[^>]*>");
                if (!firstTagMatch.Success || !firstTagMatch.Value.Contains("ButtonConf"))
                {
                    return;
                }

                var firstTag = firstTagMatch.Value;
                if (!firstTag.Contains("TerminalInteraction"))
                {
                    // Inserts the attribute right after "<ButtonConf", so it becomes the first
                    // attribute of the root tag.
                    var newFirstTag = firstTag.Insert(firstTag.IndexOf("<ButtonConf", StringComparison.Ordinal) + "<ButtonConf".Length, " TerminalInteraction=\"" + (isTerminalInteraction ? "True\"" : "False\""));
                    // string.Replace swaps every identical copy of the first tag's text, and the
                    // whole document is then pretty-printed.
                    editorText = editorText.Replace(firstTag, newFirstTag);
                    textEditor.Text = Helper.MakeXmlPretty(editorText);
                }
                else
                {
                    // Looks for the attribute in the `name="value"` form, ignoring case; if the
                    // name appears only in some other form, the method returns without changing
                    // anything.
                    var matches = Regex.Match(firstTag, "TerminalInteraction=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                    if (!matches.Success)
                        return;
                    var newFirstTag = Helper.MakeXmlPretty(firstTag.Replace(matches.Value, "TerminalInteraction=\"" + (isTerminalInteraction ? "True\"" : "False\"")));
                    editorText = editorText.Replace(firstTag, newFirstTag);
                    textEditor.Text = Helper.MakeXmlPretty(editorText);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private string _syntaxHighlighting;
        public string SyntaxHighlighting
        {
            get => _syntaxHighlighting;
            set
            {
                _syntaxHighlighting = value;
                OnPropertyChanged(nameof(SyntaxHighlighting));
            }
        }
        /// <summary>
        /// Enumerable.Range(8, 23) yields 8 through 30 inclusive. Each key is the point size used
        /// as SelectedValue in EditorLoaded, and each value is its label, for example (12, "12pt").
        /// </summary>
        public IEnumerable<KeyValuePair<double, string>> FontSizeList => Enumerable.Range(8, 23).Select(a => new KeyValuePair<double, string>(a, $"{a}pt"));


        public List<string> VariablesList
        {
            get => (List<string>)GetValue(VariablesListProperty);
            set => SetValue(VariablesListProperty, value);
        }
        /// <summary>
        /// Registered with a null default; the constructor replaces it with an empty list.
        /// </summary>
        public static readonly DependencyProperty VariablesListProperty = DependencyProperty.Register("VariablesList", typeof(List<string>), typeof(SpeedListEditor), new UIPropertyMetadata(null));


        public static string CurrentButtonName { get; set; }
        public XDocument XDocConfig { get; set; }
        public bool IfSaved { get; set; }
        public bool IfCanceled { get; set; }
        public bool IfCreateNew { get; set; }

        public XElement NewButtonConfig { get; set; }
        public ButtonConfig ButtConfig { get; set; }

        /// <summary>
        /// The getter parses the editor text with XmlResolver null, so no external entities are
        /// loaded, and throws when the text is not well-formed XML. The setter records the first
        /// value in OriginalTextContent and pretty-prints any non-null value into the editor.
        /// </summary>
        public XElement ButtonXElement { get
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(textEditor.Text);
                return Helper.ConvertToXElement(doc);
            }
            set
            {
                OriginalTextContent ??= value;

                if (value != null) textEditor.Text = Helper.MakeXmlPretty(value.ToString());
            }
        }

        /// <summary>
        /// Holds the most recently typed text entries; it is built with 2, filled in TextEntered,
        /// popped on Backspace and cleared after an attribute insertion. Its concatenation is
        /// compared with "&lt;/" and "  " to decide which completion applies.
        /// </summary>
        readonly CStack _last2Characters = new(2);
        /// <summary>
        /// Text of the last accepted completion item; reset to empty whenever a new completion
        /// window opens.
        /// </summary>
        string _lastInsertionString = string.Empty;
        /// <summary>
        /// Element name found before the caret when attribute completion opens; InsertionRequested
        /// uses it to tell an attribute choice from an element choice.
        /// </summary>
        string _lastElement;

        /// <summary>
        /// These three hold the attribute values last copied into the text boxes, so the sync timer
        /// touches a box only when the value in the text has changed.
        /// </summary>
        private string _currentDescription;
        private string _currentButtonName;
        private string _currentQuickCommand;

        /// <summary>
        /// Read by the Yes handler in CloseButton_Click right after it calls
        /// SaveChangesButtonClick, to decide whether to close the window.
        /// </summary>
        private bool _saveSuccessful = false;

        CompletionWindow _completionWindow;
        FoldingManager _foldingManager;
        XmlFoldingStrategy _foldingStrategy;
        /// <summary>
        /// Forces the first sync tick to scan the root tag even when the text equals
        /// LastEditorText; cleared after every tick.
        /// </summary>
        private bool _isStart;
        private IDialogManager _dialogManager;
        /// <summary>
        /// Host window captured in EditorLoaded; the close, drag and maximize handlers use it, so
        /// they need the control to have been loaded into a window.
        /// </summary>
        private Window _w;
        public SpeedListEditor()
        {
            InitializeComponent();
            // Installs AvalonEdit's search panel so the editor gets its built-in find UI.
            ICSharpCode.AvalonEdit.Search.SearchPanel.Install(textEditor);
            DataContext = this;
            var converter = new HighlightingDefinitionTypeConverter();
            // Resolves the built-in "XML" highlighting definition by name through the type
            // converter.
            var customHighlighting = (IHighlightingDefinition)converter.ConvertFrom("XML");
            textEditor.SyntaxHighlighting = customHighlighting;

            _foldingManager = ICSharpCode.AvalonEdit.Folding.FoldingManager.Install(textEditor.TextArea);
            _foldingStrategy = new ICSharpCode.AvalonEdit.Folding.XmlFoldingStrategy();
            // Creates the initial foldings; FoldingUpdateTimerTick keeps them up to date
            // afterwards.
            _foldingStrategy.UpdateFoldings(_foldingManager, textEditor.Document);
            _isStart = true;

            VariablesList = new List<string>();
            PopulateVariableAndFontSizeComboBox();
            AllPossibleXmlElements = Helper.GetPossibleXmlElements();
            textEditor.TextArea.TextEntering += textEditor_TextArea_TextEntering;
            textEditor.TextArea.TextEntered += textEditor_TextArea_TextEntered;
            textEditor.TextArea.IndentationStrategy = new ICSharpCode.AvalonEdit.Indentation.DefaultIndentationStrategy();

            // Foldings are rebuilt every 2 seconds rather than on each keystroke.
            var foldingUpdateTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            foldingUpdateTimer.Tick += FoldingUpdateTimerTick;
            foldingUpdateTimer.Start();

            // The root-tag sync runs every 800 ms.
            var updateTextAreaUpdateTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 800) };
            updateTextAreaUpdateTimer.Tick += UpdateTextAreaTimerTick;
            updateTextAreaUpdateTimer.Start();

            // Timers start in the constructor, stop on Unloaded and start again on Loaded, so a
            // control taken out of the visual tree stops polling.
            Unloaded += (s, e) => { foldingUpdateTimer.Stop(); updateTextAreaUpdateTimer.Stop(); };
            Loaded += (s, e) => { foldingUpdateTimer.Start(); updateTextAreaUpdateTimer.Start(); };

            // Lets OnPaste intercept pasted QuestionsBlock XML before the default paste runs.
            DataObject.AddPastingHandler(textEditor, OnPaste);
        }

        /// <summary>
        /// Generating list of all fond sized for combobox
        /// </summary>
        /// <returns></returns>
        public static List<string> GetFontSize()
        {
            var sizeList = new List<string>();
            for (var i = 8; i <= 30; i++)
            {
                sizeList.Add(i + "pt");
            }
            return sizeList;
        }

        /// <summary>
        /// UI populate 
        /// </summary>
        public void PopulateVariableAndFontSizeComboBox()
        {
            var variables = new List<GdsVariableData> {
                new GdsVariableData { HasAdvancedFormat = false, Name = "%RecordLocator%", Description = "Record locator" },
                new GdsVariableData { HasAdvancedFormat = false, Name = "%OriginPcc%", Description = "PCC where PNR was originally created" },
                new GdsVariableData { HasAdvancedFormat = false, Name = "%CurrentPcc%", Description = "Current PCC" },
                new GdsVariableData { HasAdvancedFormat = false, Name = "%PnrOwner%", Description = "Creator signon last two chars" },


                new GdsVariableData { HasAdvancedFormat = false, Name = "%EmailsList%", Description = null },
                new GdsVariableData { HasAdvancedFormat = true, Name = "%PassengersList%", Description = null },
                new GdsVariableData { HasAdvancedFormat = false, Name = "%PassengersCount%", Description = "Total passenger number" },
                new GdsVariableData { HasAdvancedFormat = false, Name = "%PhoneNumbersList%", Description = null },
                new GdsVariableData { HasAdvancedFormat = false, Name = "%RemarksList%", Description = null },
                new GdsVariableData { HasAdvancedFormat = false, Name = "%ItineraryRemarksList%", Description = null },


                new GdsVariableData { HasAdvancedFormat = true, Name = "%ListOfAirSegments%", Description = null },
                new GdsVariableData { HasAdvancedFormat = true, Name = "%ListOfCarSegments%", Description = null },
                new GdsVariableData { HasAdvancedFormat = true, Name = "%ListOfHotelSegments%", Description = null },
                new GdsVariableData { HasAdvancedFormat = true, Name = "%ListOfInvoiceRemarks%", Description = null },

                new GdsVariableData { HasAdvancedFormat = true, Name = "%ListOfFiledFares%", Description = null},

                new GdsVariableData { HasAdvancedFormat = true, Name = "BookingFile browser", Description = "Search for data in Fenvato BookingFile object by 'xPath'" }

            };

            // Only the variable list is filled here; the font sizes come from the FontSizeList
            // binding.
            VariableListBox.ItemsSource = variables;
        }

        /// <summary>
        /// Copies root-tag attributes into the checkbox and text boxes. Setting a box or the
        /// checkbox fires its own handler, which can rewrite the editor text, so each update saves
        /// the caret offset first and restores it afterwards. A tag whose attribute has no exact
        /// single match leaves its box unchanged.
        /// </summary>
        private void UpdateTextAreaTimerTick(object sender, EventArgs e)
        {
            if (LastEditorText != textEditor.Text || _isStart)
            {
                // Only the first `<...>` in the text is inspected, and only when it contains
                // ButtonConf.
                var matchesList = Regex.Matches(textEditor.Text, "<([^>]*>)");
                if (matchesList.Count > 0 && matchesList[0].Value.Contains("ButtonConf"))
                {
                    var buttonConfXml = matchesList[0].Value;
                    if (matchesList[0].Value.Contains("EasyMode"))
                    {
                        // EasyMode counts as true when its quoted value contains "True" ignoring
                        // case: EasyMode="true" gives true, EasyMode="" gives false.
                        var matches = Regex.Matches(buttonConfXml, @"(EasyMode=)""([^""]*"")");
                        var isEasyMode = matches.Count > 0 && Helper.ContainsIgnoreCase(matches[0].Value, "True");
                        // A null IsChecked (indeterminate) is left alone. Setting IsChecked runs
                        // the check or uncheck handler, which rewrites the tag with the same
                        // value.
                        if (EasyModeCheckBox.IsChecked != null && EasyModeCheckBox.IsChecked != isEasyMode)
                        {
                            var pos = textEditor.CaretOffset;
                            EasyModeCheckBox.IsChecked = isEasyMode;
                            textEditor.TextArea.Caret.Offset = pos;
                        }
                    }
                    else
                    {
                        // With no EasyMode attribute at all, a checked box is cleared.
                        if (EasyModeCheckBox.IsChecked != null && EasyModeCheckBox.IsChecked == true)
                            EasyModeCheckBox.IsChecked = false;
                    }

                    if (matchesList[0].Value.Contains(" Description=\""))
                    {
                        var matches = Regex.Matches(buttonConfXml, @"(Description=)""([^""]*"")");
                        // Only a single match is used; zero or several Description matches leave
                        // the box unchanged.
                        if (matches.Count == 1)
                        {
                            var desText = matches[0].Value;
                            // Cuts after the "=" and drops all quotes: for `Description="Hi"` the
                            // "=" is at index 11, Substring(12) gives `"Hi"`, and removing the
                            // quotes leaves `Hi`.
                            var tbText = desText.Substring((desText.IndexOf("=\"", StringComparison.OrdinalIgnoreCase) + 1)).Replace("\"", "");
                            if (_currentDescription != tbText)
                            {
                                var pos = textEditor.CaretOffset;
                                buttonDescriptionTBox.Text = tbText;
                                _currentDescription = tbText;
                                textEditor.TextArea.Caret.Offset = pos;
                            }
                            else
                                Console.WriteLine("");
                        }
                    }
                    if (matchesList[0].Value.Contains(" ButtonName=\""))
                    {
                        // The leading space keeps the pattern to a standalone ButtonName attribute
                        // rather than any attribute name that merely ends with it.
                        var matches = Regex.Matches(buttonConfXml, @"( ButtonName=)""([^""]*"")");

                        if (matches.Count == 1)
                        {
                            var desText = matches[0].Value;
                            var tbText =
                                desText.Substring(desText.IndexOf("=\"", StringComparison.OrdinalIgnoreCase) + 1)
                                    .Replace("\"", "");
                            if (_currentButtonName != tbText)
                            {
                                var pos = textEditor.CaretOffset;
                                buttonNameTBox.Text = tbText;
                                // The static CurrentButtonName is updated too, so code outside
                                // this instance sees the name being edited.
                                CurrentButtonName = tbText;
                                _currentButtonName = tbText;
                                textEditor.TextArea.Caret.Offset = pos;
                            }
                        }
                    }
                    if (matchesList[0].Value.Contains(" QuickCommand=\""))
                    {
                        var matches = Regex.Matches(buttonConfXml, @"(QuickCommand=)""([^""]*"")");
                        if (matches.Count == 1)
                        {
                            // Same extraction as for Description: the text after the "=" with
                            // every quote removed.
                            var quickCommandText = matches[0].Value.Substring((matches[0].Value.IndexOf("=\"", StringComparison.OrdinalIgnoreCase) + 1)).Replace("\"", "");
                            if (_currentQuickCommand != quickCommandText)
                            {
                                var pos = textEditor.CaretOffset;
                                ButtonCommandTBox.Text = quickCommandText;
                                _currentQuickCommand = quickCommandText;
                                textEditor.TextArea.Caret.Offset = pos;
                            }
                        }
                    }
                    if (matchesList[0].Value.Contains(" TerminalInteraction=\""))
                    {
                        var matches = Regex.Match(buttonConfXml, "TerminalInteraction=\"([^\"]*)\"");
                        var terminalInteractionValue = false;
                        if (matches.Success && matches.Groups.Count > 1)
                        {
                            // bool.TryParse accepts "True" or "false" in any case; any other value
                            // leaves the result false.
                            bool.TryParse(matches.Groups[1].Value, out terminalInteractionValue);
                        }

                        if (IsTerminalInteractionChecked != terminalInteractionValue)
                        {
                            var pos = textEditor.CaretOffset;
                            // The setter writes the value back into the text and pretty-prints it,
                            // which can move text under the caret; an exception from restoring the
                            // caret is swallowed.
                            IsTerminalInteractionChecked = terminalInteractionValue;
                            try
                            {
                                textEditor.TextArea.Caret.Offset = pos;
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                    }
                }

                // Storing the text means the next tick skips the scan unless the text changes.
                LastEditorText = textEditor.Text;
            }

            _isStart = false;
        }

        /// <summary>
        /// Runs after each typed entry and has four independent parts: attribute completion after a
        /// single space inside an open tag, an automatic closing tag after "&gt;", closing-element
        /// completion after "&lt;/", and element completion after "&lt;". More than one part can
        /// fire for the same keystroke.
        /// </summary>
        void textEditor_TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
            _last2Characters.push(e.Text);
            var currentConfig = textEditor?.Text ?? string.Empty;
            // Text from the document start to the caret; every bracket search below looks only at
            // this prefix.
            var uToCaret = currentConfig.Substring(0, textEditor.TextArea.Caret.Offset);

            var lastOpenBracketIndex = uToCaret.LastIndexOf("<", StringComparison.Ordinal);
            var lastCloseBracketIndex = uToCaret.LastIndexOf(">", StringComparison.Ordinal);

            // Fires when the last entry is a space, the last two are not two spaces, and the caret
            // is inside an unclosed tag because the last "<" comes after the last ">". For
            // `<Snippet |` the "<" is at 0 and no ">" exists (-1), so it fires.
            if (_last2Characters.listToString() != "  " && _last2Characters.Last() == " " && lastOpenBracketIndex > -1 && lastOpenBracketIndex > lastCloseBracketIndex)
            {
                _lastElement = string.Empty;
                var ableToGenerate = false;
                string line = string.Empty;

                try
                {
                    // Text between the "<" and the caret, for example `Snippet Name="x" `.
                    var txt = uToCaret.Substring(lastOpenBracketIndex + 1);
                    var tagEndIndex = currentConfig.IndexOf(">", lastOpenBracketIndex, StringComparison.Ordinal);
                    // The whole tag from that "<" through the next ">" anywhere in the document,
                    // or the rest of the document if there is none.
                    line = tagEndIndex > -1 ? currentConfig.Substring(lastOpenBracketIndex, tagEndIndex - lastOpenBracketIndex + 1) : currentConfig.Substring(lastOpenBracketIndex);
                    // The loop keeps the highest-numbered group that matched, which is the inner
                    // `(.*)` of the winning branch. For `<Snippet Name="x">` branch three matches
                    // and group 4 is ` Name="x"`, so the line becomes the attribute text after the
                    // element name.
                    var PossibleElementsMatch = Regex.Match(line, @"(<\w+(.*)<)|(<\w+(.*)>)|(<\w+(.*))", RegexOptions.Singleline);
                    if (PossibleElementsMatch.Success)
                    {
                        var index = 0;
                        for (var i = PossibleElementsMatch.Groups.Count - 1; i >= 0; i--)
                        {
                            if (PossibleElementsMatch.Groups[i].Success)
                            {
                                index = i;
                                break;
                            }
                        }

                        line = PossibleElementsMatch.Groups[index].Value;
                    }
                    // An even number of quotes means the caret is not inside an attribute value;
                    // `Snippet Name="x ` has one quote, so no completion opens.
                    ableToGenerate = txt.Count(x => x == '"') % 2 != 1 || txt.Count(x => x == '"') == 0;
                    // The element name is the first space-separated word, `Snippet` in the example
                    // above.
                    _lastElement = txt.Split(' ')[0];
                }
                catch (Exception ex)
                {
                    // Any failure while reading the tag is shown to the user in a message box, and
                    // completion is then skipped because ableToGenerate stays false.
                    MessageBox.Show(ex.ToString());
                }

                // Attribute completion is offered only for elements in the catalog.
                if (ableToGenerate && AllPossibleXmlElements.Any(a => a.ElementName == _lastElement))
                {
                    _completionWindow = new CompletionWindow(textEditor.TextArea);
                    _completionWindow.CompletionList.InsertionRequested += InsertionRequested;

                    var data = _completionWindow.CompletionList.CompletionData;
                    var attributes = AllPossibleXmlElements.First(a => a.ElementName == _lastElement).PossibleAttributes;
                    if (attributes != null)
                        foreach (var attribute in attributes.Where(a => !@line.Contains(a.Atribute)))
                        {
                            data.Add(new MyCompletionData(attribute.Atribute));
                        }
                    // The window is shown only when it has items; its Closed handler clears
                    // _completionWindow so TextEntering stops routing keys to it.
                    _lastInsertionString = String.Empty;
                    if (data.Any())
                    {
                        _completionWindow.Show();
                        _completionWindow.Closed += (a, b) => { _completionWindow = null; };
                    }
                }
            }

            // Auto-closing happens after ">" unless the prefix is blank or ends in "/>", which is
            // a self-closing tag.
            if (e.Text == ">")
            {
                if (string.IsNullOrWhiteSpace(uToCaret) || uToCaret.EndsWith("/>")) { return; }

                var lessThenIndex = uToCaret.LastIndexOf('<');
                // Requires a word character right after the last "<", so closing tags like
                // `</Snippet>` and comments do not match and return early.
                var elementMatch = Regex.Match(uToCaret.Substring(lessThenIndex), @"<(\w+)[\S+ ]{0,}>", RegexOptions.IgnoreCase);
                if (!elementMatch.Success || elementMatch.Groups.Count < 2) { return; }

                var xmlEle = elementMatch.Groups[1].Value;
                // Element lookup is case-sensitive, so only exact catalog names get a closing tag.
                if (AllPossibleXmlElements.FirstOrDefault(a => a.ElementName.Equals(xmlEle)) == null)
                { return; }

                var offset = textEditor.CaretOffset;
                var toinsert = textEditor.Text;

                // Typing ">" after `<Snippet` inserts `</Snippet>` at the caret; a RegEx element
                // also gets an empty CDATA section, so `<RegEx>` becomes
                // `<RegEx><![CDATA[]]></RegEx>`.
                if (xmlEle.Equals("RegEx", StringComparison.OrdinalIgnoreCase))
                    toinsert = toinsert.Insert(offset, "<![CDATA[]]></" + xmlEle + ">");
                else
                    toinsert = toinsert.Insert(offset, "</" + xmlEle + ">");

                // The whole text is replaced, and the caret is put back at its old offset, between
                // the new opening and closing tags.
                textEditor.Text = toinsert;
                textEditor.CaretOffset = offset;

            }

            // After "</" every known element with an opening tag before the caret is offered,
            // whether or not it is already closed; self-closing tags, comments and closing tags
            // are skipped.
            if (_last2Characters.count == 2 && _last2Characters.listToString() == "</")
            {
                var singleElements = Regex.Matches(uToCaret, @"<([^>]*/>)");
                var tagMatches = Regex.Matches(uToCaret, @"<([^>]*>)");
                var xmlEle = new List<string>();

                for (var i = 0; i < tagMatches.Count; i++)
                {
                    var flag = true;
                    for (var j = 0; j < singleElements.Count; j++)
                    {
                        if (tagMatches[i].Value == singleElements[j].Value)
                            flag = false;
                        if (!flag)
                            break;
                    }

                    if (flag && !tagMatches[i].Value.Contains("<!--") && !tagMatches[i].Value.Contains("</"))
                    {
                        // Takes the name from the tag text: `<Snippet Name="x">` gives `Snippet`,
                        // and `<Br>` gives `Br`.
                        var element = tagMatches[i].Value.Split(' ')[0].Replace("<", "").Replace(">", "");
                        if (!xmlEle.Contains(element) && AllPossibleXmlElements.Any(a => a.ElementName == element))
                            xmlEle.Add(element);
                    }
                }

                _completionWindow = new CompletionWindow(textEditor.TextArea);
                _completionWindow.CompletionList.InsertionRequested += InsertionRequested;
                var data = _completionWindow.CompletionList.CompletionData;
                // Reversed so that the most recently opened element comes first in the list.
                xmlEle.Reverse();
                xmlEle.ForEach(ele => { data.Add(new MyCompletionData(ele)); });
                if (xmlEle.Count > 0)
                {
                    _lastInsertionString = String.Empty;
                    _completionWindow.Show();
                    _completionWindow.Closed += (a, b) => { _completionWindow = null; };
                }
            }

            // "<" offers every catalog element that is not a section element, with its
            // description.
            if (e.Text == "<")
            {
                _completionWindow = new CompletionWindow(textEditor.TextArea);
                _completionWindow.CompletionList.InsertionRequested += InsertionRequested;
                var data = _completionWindow.CompletionList.CompletionData;
                AllPossibleXmlElements.Where(ele => !ele.IsSectionElement).ToList().ForEach(ele =>
                {
                    data.Add(new MyCompletionData(ele.ElementName, ele.Description));
                });
                _lastInsertionString = String.Empty;
                if (data.Any())
                {
                    _completionWindow.Show();
                    _completionWindow.Closed += (a, b) => { _completionWindow = null; };
                }
            }
        }

        /// <summary>
        /// Refreshes the editor foldings on every timer tick
        /// </summary>
        private void FoldingUpdateTimerTick(object sender, EventArgs e)
        {
            if (_foldingStrategy != null)
            {
                _foldingStrategy.UpdateFoldings(_foldingManager, textEditor.Document);
            }
        }

        /// <summary>
        /// While a completion window is open, letters and digits keep filtering the list, and any
        /// other typed character commits the selected item first.
        /// </summary>
        void textEditor_TextArea_TextEntering(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0 && _completionWindow != null)
            {
                if (!char.IsLetterOrDigit(e.Text[0]))
                {
                    // Whenever a non-letter is typed while the completion window is open,
                    // insert the currently selected element.
                    _completionWindow.CompletionList.RequestInsertion(e);
                }
            }
        }

        /// <summary>
        /// Initial loader
        /// </summary>
        private void EditorLoaded(object sender, RoutedEventArgs e)
        {
            // The stored editor font size is converted from points to pixels, and the combo box is
            // set to the same value.
            textEditor.FontSize = Helper.PointsToPixels(SettingsStaticStorage.AllButtonsConfig.EditorFontSize.ToString());
            textEditor.TextArea.Focus();
            fontSizeComboBox.SelectedValue = (double)SettingsStaticStorage.AllButtonsConfig.EditorFontSize;
            _w = Window.GetWindow(this);

            // setting current UI context for dialog manager
            _dialogManager = new DialogManager(_w, Dispatcher);
            // EasyMode is read case-insensitively from the first EasyMode="..." anywhere in the
            // text; only "true", after trimming, counts.
            var matches = Regex.Matches(textEditor.Text, @"(?<=EasyMode="")(.*?)(?="")", RegexOptions.IgnoreCase);

            LoadEditorMagicButtons();
            var isEasyMode = matches.Count > 0 && matches[0].Value.Trim().ToLower() == "true";
            HideOrShowEasyModeMagicButtons(isEasyMode);

            UpdateTextAction = s =>
            {
                var text = textEditor.Text;
                var caretPosition = textEditor.CaretOffset;

                textEditor.Text = Helper.MakeXmlPretty(text.Insert(textEditor.CaretOffset, s));
                var newCaretPos = caretPosition + s.Length;
                // The caret moves forward by the inserted length and is clamped to Length - 1.
                // With the caret at 10 and "abc" inserted, it lands at 13.
                textEditor.CaretOffset = textEditor.Text.Length > newCaretPos ? newCaretPos : textEditor.Text.Length - 1;
            };

            ReplaceText = (replaceText, startIndex, length) =>
            {
                // The caret goes to startIndex plus the removed length, not the replacement
                // length: replacing 5 characters at 20 with "xy" puts it at 25.
                var newText = textEditor.Text.Remove(startIndex, length);
                textEditor.Text = Helper.MakeXmlPretty(newText.Insert(startIndex, replaceText));
                var newIndex = startIndex + length;
                textEditor.CaretOffset = textEditor.Text.Length > newIndex ? newIndex : textEditor.Text.Length - 1;
            };

            GetAllText = () => textEditor.Text;

            GetSetSelectedText = newText =>
            {
                if (string.IsNullOrEmpty(newText))
                    return textEditor.SelectedText;

                var text = textEditor.Text;
                var selectionLength = textEditor.SelectionLength;
                if (selectionLength > 0 && text.Length > 0)
                {
                    var oldSelectedText = text.Substring(textEditor.SelectionStart, selectionLength);
                    // looking for CData - if selected text has CData we want to preserve it and replace just inner text
                    var matchIt = Helper.MatchFirstX_CData(oldSelectedText);
                    // If the helper finds a non-empty string in the selection, only that string is
                    // swapped for the new text and the rest of the selection stays; otherwise the
                    // whole selection is replaced. With no selection, nothing changes.
                    if (!string.IsNullOrEmpty(matchIt))
                    {
                        // we want to preserve CData wrapper
                        var updatedString = oldSelectedText.Replace(matchIt, newText);
                        text = text.Remove(textEditor.SelectionStart, selectionLength);
                        textEditor.Text = text.Insert(textEditor.SelectionStart, updatedString);
                    }
                    else
                    {
                        text = text.Remove(textEditor.SelectionStart, selectionLength);
                        textEditor.Text = text.Insert(textEditor.SelectionStart, newText);
                    }
                }
                // Null is returned after a replacement, and also when there is no selection to
                // replace.
                return null;
            };

            // Hooked on the window, so Backspace pressed in any element of the window pops
            // _last2Characters.
            _w.PreviewKeyDown += HandlePreviewKeyPress;

            if (IfCreateNew)
            {
                // A new button starts as a root with empty ButtonName, Description and
                // QuickCommand and a placeholder comment; XElement.ToString lays it out, and the
                // caret is put at the start of the comment.
                var xContent = "<!-- Content goes here... -->";
                var template = XElement.Parse("<ButtonConf ButtonName=\"\" Description=\"\" QuickCommand=\"\">" + xContent + "</ButtonConf>")
                    .ToString();
                textEditor.Text = template;
                textEditor.CaretOffset = textEditor.Text.LastIndexOf(xContent, StringComparison.OrdinalIgnoreCase);
                textEditor.TextArea.Focus();
            }
            // Recorded so the sync timer compares against the loaded text; _isStart still forces
            // the first scan.
            LastEditorText = textEditor.Text;

            // One EditorUiBlockGenerator is registered for each of the three element names
            // QuestionsBlock, JsSnippet and Snippet.
            textEditor.TextArea.TextView.ElementGenerators.Add(new AvalonEditor.EditorUiBlockGenerator(this, "QuestionsBlock"));
            textEditor.TextArea.TextView.ElementGenerators.Add(new AvalonEditor.EditorUiBlockGenerator(this, "JsSnippet"));
            textEditor.TextArea.TextView.ElementGenerators.Add(new AvalonEditor.EditorUiBlockGenerator(this, "Snippet"));
        }

        /// <summary>
        /// Do save changes
        /// </summary>
        private void SaveChangesButtonClick(object sender, RoutedEventArgs e)
        {
            IfSaved = false;
            var isGoodXml = false;
            var exceptionMessage = string.Empty;
            var newConfigText = textEditor.Text;
            NewButtonConfig = null;
            try
            {
                NewButtonConfig = XElement.Parse(newConfigText.Trim());
                isGoodXml = true;
            }
            catch (XmlException ex)
            {
                exceptionMessage = ex.Message;
            }

            // A parse error shows a warning; no save follows because isGoodXml stays false.
            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                UIHelper.Instance.ShowMessageBox("XML syntax error",
                    new List<string> { "Button XML configuration is bad formatted or has no element:\r\n\r\n" + exceptionMessage },
                        MessageBoxImage.Warning);
            }

            // A root with no child elements or no ButtonName attribute returns without any
            // message.
            if (isGoodXml && NewButtonConfig != null && NewButtonConfig.Elements().Any() && NewButtonConfig.AttributeIC(XName.Get("ButtonName")) != null)
            {
                var newButtonName = NewButtonConfig.AttributeValueIc(XName.Get("ButtonName"));
                if (!IfCreateNew && NewButtonConfig.AttributeIC(XName.Get("ButtonName")) != null)
                {
                    // search for other button with the same name
                    if (XDocConfig.Root.Elements("ButtonConf").Where(r => r.AttributeIC(XName.Get("ButtonName"))?.Value != ButtConfig.ButtonName).ToList().Any(a => a.AttributeIC(XName.Get("ButtonName"))?.Value == newButtonName))
                    {
                        UIHelper.Instance.ShowMessageBox("Wrong button name",
                            new List<string> { "Another button already has same name. Change name and try to save the changes again" },
                                MessageBoxImage.Warning);
                        return;
                    }
                }
                if (string.IsNullOrWhiteSpace(newButtonName))
                {
                    UIHelper.Instance.ShowMessageBox("Wrong button name",
                            new List<string> { "Button name connot be empty." },
                                MessageBoxImage.Warning);
                    return;
                }
                // In create mode any existing button with the same name, ignoring case, blocks the
                // save.
                if (IfCreateNew && XDocConfig.Root.Elements("ButtonConf").ToList().Any(a => a.AttributeValueIc(XName.Get("ButtonName")).Equals(newButtonName, StringComparison.OrdinalIgnoreCase)))
                {
                    UIHelper.Instance.ShowMessageBox("Wrong button name",
                        new List<string> { "The specified button name already exists. Change name and try to save the changes again" },
                            MessageBoxImage.Warning);
                    return;

                }

                var questionBlocks = NewButtonConfig.Descendants("QuestionsBlock");
                foreach (var blockElement in questionBlocks)
                {
                    // A QuestionsBlock for which the helper returns true stops the whole save.
                    if (Helper.CheckQuestionsBlockElements(blockElement)) { return; }
                }
                // Each QuestionsBlock without a WindowId gets a new GUID, while existing ids are
                // kept; this changes the XML that is saved.
                foreach (var blockElement in questionBlocks.Where(q => q.Attribute("WindowId") == null))
                {
                    var windownGuidAttribute = new XAttribute("WindowId", Guid.NewGuid().ToString());
                    blockElement.Add(windownGuidAttribute);
                }

                try
                {
                    // Create mode appends the new root and saves the file. Edit mode replaces the
                    // element whose ButtonName matches the original name ignoring case, saves,
                    // then copies the parsed values into the existing ButtConfig object, so code
                    // holding that reference sees the new values.
                    if (IfCreateNew)
                    {
                        XDocConfig.Root.Add(NewButtonConfig);
                        XDocConfig.Save(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath);
                    }
                    else
                    {
                        XDocConfig.Root.Elements("ButtonConf").FirstOrDefault(a => a.AttributeValueIc(XName.Get("ButtonName")).Equals(ButtConfig.ButtonName, StringComparison.OrdinalIgnoreCase)).ReplaceWith(NewButtonConfig);
                        XDocConfig.Save(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath);
                        var newButtConf = Helper.GenerateButtonsConfig(NewButtonConfig);
                        ButtConfig.TerminalInteraction = newButtConf.TerminalInteraction;
                        ButtConfig.EasyMode = newButtConf.EasyMode;
                        ButtConfig.ConfigElements = newButtConf.ConfigElements;
                        ButtConfig.ButtonName = newButtConf.ButtonName;
                        ButtConfig.Description = newButtConf.Description;
                        ButtConfig.QuickCommand = newButtConf.QuickCommand;
                    }

                    IfSaved = true;
                    _saveSuccessful = true;
                    // A null sender means CloseButton_Click called this directly; that caller
                    // closes the window itself after checking _saveSuccessful.
                    if (sender != null)
                    {
                        _w.Close();
                    }
                }
                catch (Exception ex)
                {
                    _saveSuccessful = false;
                    _dialogManager.CreateMessageDialog("There is problem with save configuration file into: [" + SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath + "]\r\n" + ex, DialogMode.Error).Show();

                }
            }
        }
        /// <summary>
        /// Closes the host window with IfCanceled set and no save prompt.
        /// </summary>
        private void Cancel_ButtonClisk(object sender, RoutedEventArgs e)
        {
            IfCanceled = true;

            Window.GetWindow(this)?.Close();
        }

        /// <summary>
        /// Do the trick with appropriate text insertion after choosing from possible XML elements/attributes dropdown
        /// </summary>
        private void InsertionRequested(object s, EventArgs e)
        {
            if (s is CompletionList { SelectedItem: not null })
            {
                try
                {
                    _lastInsertionString = ((CompletionList)s).SelectedItem.Text;
                    if (!string.IsNullOrEmpty(_lastInsertionString))
                    {
                        var editorText = textEditor.Text;
                        var pos = textEditor.CaretOffset;
                        if (AllPossibleXmlElements.Any(a => a.ElementName == _lastElement) && AllPossibleXmlElements
                                .FirstOrDefault(a => a.ElementName == _lastElement)
                                .PossibleAttributes.Any(p => p.Atribute == _lastInsertionString))
                        {
                            editorText = editorText.Insert(pos, "=\"\"");
                            textEditor.Text = editorText;
                            textEditor.CaretOffset = pos + 2;
                            // Clearing the history stops the "</" and "<" branches from matching
                            // on later insertions.
                            _last2Characters.clear();
                            var pickedAttribute = AllPossibleXmlElements.FirstOrDefault(a => a.ElementName == _lastElement).PossibleAttributes.FirstOrDefault(a => a.Atribute == _lastInsertionString);

                            if (pickedAttribute != null && !string.IsNullOrEmpty(pickedAttribute.Value))
                            {
                                _completionWindow = new CompletionWindow(textEditor.TextArea);
                                var data = _completionWindow.CompletionList.CompletionData;
                                // Accepting a value moves the caret one further, past the closing
                                // quote.
                                _completionWindow.CompletionList.InsertionRequested += (o, ee) => { textEditor.CaretOffset = textEditor.CaretOffset + 1; };
                                // Values are split on ";" and ",", with empty entries dropped;
                                // "A;B,C" gives A, B and C.
                                var multipleValues = pickedAttribute.Value.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);

                                foreach (var value in multipleValues)
                                {
                                    data.Add(new MyCompletionData(value, string.Empty));
                                }
                                if (data.Any())
                                {
                                    _completionWindow.Show();
                                    _completionWindow.Closed += (a, b) => { _completionWindow = null; };
                                }
                            }
                        }
                        else if (_last2Characters.count >= 1 && _last2Characters.Last() == "<" && AllPossibleXmlElements.Any(p => p.ElementName == _lastInsertionString))
                        {
                            // For `<Snippet` the text becomes `<Snippet></Snippet>`, and the caret
                            // lands just after the first ">".
                            editorText = editorText.Insert(pos, "></" + _lastInsertionString + ">");
                            textEditor.Text = editorText;
                            textEditor.CaretOffset = pos + 1;
                        }
                        else if (_last2Characters.count == 2 && _last2Characters.listToString() == "</" && AllPossibleXmlElements.Any(a => a.ElementName == _lastInsertionString))
                        {
                            var newConfig = textEditor.Text;
                            var caretPos = textEditor.CaretOffset;
                            newConfig = newConfig.Insert(caretPos, ">");
                            textEditor.Text = newConfig;
                            textEditor.CaretOffset = caretPos + 1;
                        }
                    }
                }
                catch (Exception exc)
                {
                    _dialogManager.CreateMessageDialog(exc.ToString(), DialogMode.Error);

                }
            }
        }

        /// <summary>
        /// Keeps _last2Characters in step with deletions, so deleting a "/" after "&lt;" is not
        /// taken as "&lt;/".
        /// </summary>
        private void HandlePreviewKeyPress(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Back: // pop last character if there is one
                    _last2Characters.pop();
                    break;
            }
        }

        /// <summary>
        /// Ensures the root tag has a QuickCommand attribute, then writes the box text into it. For
        /// a box holding "ABC", `QuickCommand=""` becomes `QuickCommand="ABC"`. The write happens
        /// only when exactly one QuickCommand attribute exists in the whole text and its value
        /// differs from the box.
        /// </summary>
        private void ButtonCommandTextUpdated(object sender, TextChangedEventArgs e)
        {
            var editorText = textEditor.Text;
            var firstTag = Regex.Match(editorText, "<([^>]*>)");
            if (firstTag.Success && !string.IsNullOrEmpty(firstTag.Value) && firstTag.Value.Contains("ButtonConf"))
            {
                var firstTagValue = firstTag.Value;
                if (!firstTagValue.Contains("QuickCommand"))
                {
                    // Every ">" in the first tag gets the new attribute in front of it; a typical
                    // root tag has one, at its end.
                    var editedFirstTag = firstTagValue.Replace(">", " QuickCommand=\"\">");
                    textEditor.Text = editorText.Replace(firstTagValue, editedFirstTag);
                }
            }

            var matches = Regex.Matches(textEditor.Text, @"(QuickCommand=)""([^""]*"")");
            if (matches.Count == 1 && sender is TextBox tb && matches[0].Value.Replace("QuickCommand=", "").Replace("\"", "") != tb.Text)
            {
                textEditor.Text = Helper.MakeXmlPretty(textEditor.Text.Replace(matches[0].Value.Trim(), "QuickCommand=\"" + tb.Text + "\""));
            }
        }
        /// <summary>
        /// Writes the box text into Description when exactly one Description attribute exists in
        /// the whole text and its value differs; the comparison stops the sync timer and this
        /// handler from rewriting each other.
        /// </summary>
        private void ButtonDescriptionTextUpdated(object sender, TextChangedEventArgs e)
        {
            var matches = Regex.Matches(textEditor.Text, @"(Description=)""([^""]*"")");
            if (matches.Count == 1 && sender is TextBox tb && matches[0].Value.Replace("Description=", "").Replace("\"", "") != tb.Text)
            {
                textEditor.Text = Helper.MakeXmlPretty(textEditor.Text.Replace(matches[0].Value.Trim(), "Description=\"" + tb.Text + "\""));
            }
        }
        /// <summary>
        /// Same write-back for ButtonName; the leading space in the pattern keeps it to a
        /// standalone attribute.
        /// </summary>
        private void ButtonNameTextUpdated(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                var matches = Regex.Matches(textEditor.Text, @"( ButtonName=)""([^""]*"")");
                if (matches.Count == 1 && matches[0].Value.Replace(" ButtonName=", "").Replace("\"", "") != tb.Text)
                {
                    textEditor.Text = Helper.MakeXmlPretty(textEditor.Text.Replace(matches[0].Value.Trim(), "ButtonName=\"" + tb.Text + "\""));
                }
            }
        }

        /// <summary>
        /// Shows the easy-mode buttons, then sets EasyMode="True" on the root: it is inserted right
        /// after "&lt;ButtonConf" when missing, or replaces the existing value. Exceptions are
        /// swallowed and leave the text unchanged.
        /// </summary>
        private void easyModeCheckBox_check(object sender, RoutedEventArgs e)
        {
            HideOrShowEasyModeMagicButtons(true);
            try
            {
                var editorText = textEditor.Text;
                var matchesList = Regex.Matches(editorText, "<([^>]*>)");
                if (matchesList.Count > 0 && matchesList[0].Value.Contains("ButtonConf"))
                {
                    var buttonConfXml = matchesList[0].Value;
                    if (!buttonConfXml.Contains("EasyMode"))
                    {
                        var newButtonConfig = buttonConfXml.Insert(buttonConfXml.IndexOf("<ButtonConf") + "<ButtonConf".Length, " EasyMode=\"True\"");
                        editorText = editorText.Replace(buttonConfXml, newButtonConfig);
                        textEditor.Text = Helper.MakeXmlPretty(editorText);
                    }
                    else
                    {
                        var matches = Regex.Matches(buttonConfXml, @"(EasyMode=)""([^""]*"")");
                        var newButtonConfig = Helper.MakeXmlPretty(buttonConfXml.Replace(matches.Count == 1 ? matches[0].Value : "EasyMode=\"\"", "EasyMode=\"True\""));
                        editorText = editorText.Replace(buttonConfXml, newButtonConfig);
                        textEditor.Text = Helper.MakeXmlPretty(editorText);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
        /// <summary>
        /// Shows the advanced buttons and sets an existing EasyMode to "False"; when the root has
        /// no EasyMode attribute, the text is not changed.
        /// </summary>
        private void easyModeCheckBox_uncheck(object sender, RoutedEventArgs e)
        {
            HideOrShowEasyModeMagicButtons(false);
            var matchesList = Regex.Matches(textEditor.Text, "<([^>]*>)");
            if (matchesList.Count > 0 && matchesList[0].Value.Contains("ButtonConf"))
            {
                var editorText = textEditor.Text;
                var buttonConfXml = matchesList[0].Value;
                if (matchesList[0].Value.Contains(" EasyMode"))
                {
                    var matches = Regex.Matches(buttonConfXml, @"( EasyMode=)""([^""]*"")");
                    var newButtonConfig = Helper.MakeXmlPretty(buttonConfXml.Replace(matches.Count == 1 ? matches[0].Value : " EasyMode=\"\"", " EasyMode=\"False\""));
                    editorText = editorText.Replace(buttonConfXml, newButtonConfig);
                    textEditor.Text = Helper.MakeXmlPretty(editorText);
                }
            }
        }

        /// <summary>
        /// In easy mode only buttons flagged IsButtonEnabled, which comes from IsForEasyMode, are
        /// shown. Otherwise every button is shown except one whose element is "&lt;br&gt;",
        /// ignoring case, so a "Br" element, with controlXmlElement "&lt;Br&gt;", is hidden in
        /// advanced mode.
        /// </summary>
        private void HideOrShowEasyModeMagicButtons(bool isEasyMode)
        {
            var advancedElements = new[] { "<br>" };

            foreach (var magicButton in MagicButtonsVM.MagicButtonsCollection)
                magicButton.IsButtonVisible = (isEasyMode && magicButton.IsButtonEnabled) || (!isEasyMode && (advancedElements.All(a => !magicButton.controlXmlElement.Equals(a, StringComparison.OrdinalIgnoreCase))));
        }

        /// <summary>
        /// The magic-button collection on MagicButtonsVM is static and filled only once; later
        /// loads return at once and reuse it.
        /// </summary>
        private void LoadEditorMagicButtons()
        {
            if (MagicButtonsVM.MagicButtonsCollection.Any()) return;

            var elementsWithButton = AllPossibleXmlElements.Where(a => a.ShowButton);
            foreach (var xmlEle in elementsWithButton)
            {
                var button = new MagicButton
                {
                    IsButtonEnabled = xmlEle.IsForEasyMode,
                    controlName = xmlEle.ControlName,
                    IsButtonVisible = xmlEle.ShowButton,
                    toolTip = xmlEle.Description,
                    labelText = string.IsNullOrEmpty(xmlEle.DisplayName) ? xmlEle.ElementName : xmlEle.DisplayName,
                    dataC = string.IsNullOrEmpty(xmlEle.Template) ? GetXmlElementWithBreakLine(xmlEle) : xmlEle.Template,
                    controlXmlElement = "<" + xmlEle.ElementName + ">",
                    IsSectionElement = xmlEle.IsSectionElement
                };
                MagicButtonsVM.MagicButtonsCollection.Add(button);
            }
        }

        /// <summary>
        /// Elements with attributes get an open and close pair around a tabbed blank line, for
        /// example "&lt;Snippet&gt;\r\n\t\r\n&lt;/Snippet&gt;"; elements without attributes get a
        /// self-closing tag such as "&lt;Br/&gt;".
        /// </summary>
        private static string GetXmlElementWithBreakLine(PossibleXmlElements xmlEle)
        {
            return xmlEle.PossibleAttributes != null && xmlEle.PossibleAttributes.Any()
                ? "<" + xmlEle.ElementName + ">\r\n\t\r\n</" + xmlEle.ElementName + ">"
                : "<" + xmlEle.ElementName + "/>";
        }

        /// <summary>
        /// Create mode always asks about saving. Edit mode asks when the original content's string
        /// differs from the current text re-serialized through XmlDocument; text that fails to
        /// parse gives an empty string, which differs from any original. With no original recorded,
        /// the window closes without asking.
        /// </summary>
        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            var newActualContentXml = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(textEditor?.Text))
                {
                    var doc = new XmlDocument { XmlResolver = null };
                    doc.LoadXml(textEditor.Text);
                    newActualContentXml = doc.OuterXml;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            if (IfCreateNew || (OriginalTextContent != null && OriginalTextContent.ToString() != newActualContentXml))
            {
                var dialog = _dialogManager.CreateMessageDialog(
                    "Do you want to save actual button configuration?", DialogMode.YesNoCancel);

                dialog.CloseBehavior = DialogCloseBehavior.CloseWithCancel;
                dialog.Caption = "Save or not";
                dialog.Cancel += () =>
                {
                    dialog = null;
                };

                // No closes without saving and leaves both IfSaved and IfCanceled false.
                dialog.No += () =>
                {
                    IfSaved = false; IfCanceled = false;
                    _w.Close();
                };

                // Yes saves with a null sender, so the save itself does not close the window, and
                // closes only if the save succeeded; a failed save leaves the window open with its
                // error shown.
                dialog.Yes += () =>
                {
                    SaveChangesButtonClick(null, null);
                    if (_saveSuccessful)
                    {
                        try
                        {
                            _w.Close();
                        }
                        catch (Exception ex)
                        {
                            _dialogManager.CreateMessageDialog(ex.ToString(), DialogMode.Error).Show();
                        }
                    }
                };

                dialog.Show();
            }
            else
            {
                _w.Close();
            }
        }

        /// <summary>
        /// Toggles the host window between maximized and normal.
        /// </summary>
        private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (_w.WindowState == WindowState.Maximized)
            {
                _w.WindowState = WindowState.Normal;
            }
            else
            {
                _w.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// standard drag event
        /// </summary>
        private void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            _w.DragMove();
        }

        /// <summary>
        /// Double click for fullscreen and back 
        /// </summary>
        private void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (_w.WindowState == WindowState.Maximized)
                {
                    _w.WindowState = WindowState.Normal;
                }
                else
                {
                    _w.WindowState = WindowState.Maximized;
                }
            }
        }
        /// <summary>
        /// Changing editor font size related General Options
        /// </summary>
        private void fontSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected pair's Value is its label, such as "12pt", and that label is converted
            // to pixels.
            var fontSizeSelect = (KeyValuePair<double, string>)(sender as ComboBox)?.SelectedItem;
            if (textEditor != null) textEditor.FontSize = Helper.PointsToPixels(fontSizeSelect.Value);
        }

        /// <summary>
        /// Incert buton click event
        /// </summary>
        private void IncertButton_Click(object sender, RoutedEventArgs e)
        {
            var incertedText = (string)((Button)sender).Tag;

            switch (incertedText)
            {
                case "BookingFile browser":
                    {
                        var browser = new BookingFileBrowserUC();
                        var smartWindow = UIHelper.Instance.CreateNewSmartDialogWindow(
                            nameof(BookingFileBrowserUC) + "SbWinId");
                        smartWindow.Title = "XML generator - " + incertedText;
                        smartWindow.SizeToContent = SizeToContent.WidthAndHeight;
                        smartWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        smartWindow.ResizeMode = ResizeMode.NoResize;
                        smartWindow.Owner = this.ParentOfType<Window>();

                        // The browser's controls are adjusted for easy mode before the window
                        // shows it.
                        MagicButtons.HideControlsForEasyMode(browser);

                        smartWindow.Content = browser;
                        smartWindow.ShowDialog();
                        break;
                    }
                case "%ListOfAirSegments%":
                    var airSegString = RunSegmentTemplateGui();
                    UpdateTextAction(airSegString);
                    break;
                case "%PassengersList%":
                    var passString = RunPassengerTemplateGui();
                    UpdateTextAction(passString);
                    break;
                case "%ListOfInvoiceRemarks%":
                    var InvRemarkstring = RunInvoiceRemarksTemplateGui();
                    UpdateTextAction(InvRemarkstring);
                    break;
                case "%ListOfFiledFares%":
                    var filedFareString = RunFiledFaresTemplateGui();
                    UpdateTextAction(filedFareString);
                    break;

                case "%ListOfCarSegments%":

                    var carString = RunCarSegmentTemplateGui();
                    UpdateTextAction(carString);
                    break;

                case "%ListOfHotelSegments%":
                    var hotelString = RunHotelSegmentTemplateGui();
                    UpdateTextAction(hotelString);
                    break;

                default:
                    UpdateTextAction(incertedText);
                    break;
            }

            if (DropDownButtonName.IsOpen)
            {
                DropDownButtonName.IsOpen = false;
            }
        }

        /// <summary>
        /// Builds one sample air segment, departing now in UTC and arriving 1 day, 4 hours and 33
        /// minutes later, so the template dialog can preview what a template produces. Status and
        /// segment number are set through reflection, and the null-conditional skips a property
        /// that cannot be found. Output is read after ShowSmartPointWindow returns.
        /// </summary>
        private string RunSegmentTemplateGui()
        {
            var sampleAirSegment = new AirSegment(
                 new AirVendor("LH"),
                 908,
                 new IataLocation("FRA", LocationType.City),
                 new IataLocation("LHR", LocationType.City),
                 "Y",
                 DateTime.UtcNow,
                 DateTime.UtcNow.AddDays(1).AddHours(4).AddMinutes(33),
                 AirSegmentRequestStatus.Confirmed,
                 null
             );

            typeof(AirSegment)
                .GetProperty(nameof(sampleAirSegment.SegmentStatusCode))
                ?.SetValue(sampleAirSegment, "HK");
            typeof(AirSegment)
                .GetProperty(nameof(sampleAirSegment.SegmentNumber))
                ?.SetValue(sampleAirSegment, 1);


            // The dialog calls this to render a template against the sample segment for its
            // preview.
            Func<string, string> func = (temp) => GdsVariables.GetElementWithDataBasedOnTemplate(temp, GdsVariables.AirSegmentVariables, sampleAirSegment);


            var tempDialogHandle = new CollectionItemTemplate();
            var ctx = new CollectionItemTemplateVm(GdsVariables.AirSegmentVariables,
                "Select which air segments you want to read:", func, "ListOfAirSegments")
            {
                VariablesHeaderName = "Elements of %ListOfAirSegments%",
                VariablesUsageInfo =
                    "Select which air segments elements you want to use by clicking on them or using drag&drop  method"
            };
            tempDialogHandle.DataContext = ctx;

            Helper.ShowSmartPointWindow(tempDialogHandle,
                "Air segment template editor", true, new Size(), false, null, WindowStartupLocation.CenterScreen);

            return string.IsNullOrEmpty(ctx.Output) ? string.Empty : ctx.Output;
        }

        /// <summary>
        /// Builds a sample car rental so the car template dialog can preview its output; fields
        /// without a meaningful sample get PREVIEW_NA. Properties set through reflection are
        /// skipped silently when GetProperty finds nothing.
        /// </summary>
        private string RunCarSegmentTemplateGui()
        {
            var sampleCar = new CarRentalSegment(null)
            {
                ActualPickUpLocation = new IataLocation("FCO", LocationType.City),
                RateTotal = new CarRentalRate
                {
                    RateType = CarRateType.Actual,
                    Currency = new Currency("EUR"),
                    IncludedMileagePerDay = 50,
                    UnitRateAmount = 150.0,
                    ExtraMileageRate = 5.0,
                    IncludedMileagePerDayUnit = DistanceUnit.Miles
                },
                BookingSource = "1G",
                CarType = new CarType("DDAR"),
                ConfirmationNumber = "15952653ES3",
                DropLocation = new IataLocation("NAP", LocationType.City),
                Location = new IataLocation("FCO", LocationType.City),
                StartDateTime = new DateTime(2022, 2, 15),
                EndDateTime = new DateTime(2022, 2, 18),
                PickUpTime = "1400",
                DropOffTime = "800",
                Vendor = new CarRentalVendor("ZI"),
                SegmentStatus = "HK",
                SegmentNumberOfCars = 1,
                RateCode = "GRI",
                AddressConfirmation = SpeedListEditor.PREVIEW_NA,
                ArrivalAirVendor = new AirVendor("AZ"),
                ArrivalFlightNumber = 207,
                DataSource = "1G",
                DriversLicenseNumber = SpeedListEditor.PREVIEW_NA,
                DropCharge = 0,
                Id = Guid.NewGuid(),
                LocationCategory = CarPickupLocation.Airport,
                LocationNumber = 1,
                OffLocation = SpeedListEditor.PREVIEW_NA,
                PrePaymentInformation = SpeedListEditor.PREVIEW_NA,
                PromotionalCode = SpeedListEditor.PREVIEW_NA,
                RateGuaranteed = new CarRentalRate
                {
                    RateType = CarRateType.Actual,
                    Currency = new Currency("EUR"),
                    IncludedMileagePerDay = 50,
                    UnitRateAmount = 150.0,
                    ExtraMileageRate = 5.0,
                    IncludedMileagePerDayUnit = DistanceUnit.Miles
                },
                ShuttleLocationCode = SpeedListEditor.PREVIEW_NA,
                TourNumber = SpeedListEditor.PREVIEW_NA,
            };

            var keywords = new List<KeyValuePair<string, string>>
            {
                new("RG", "EUR357.61WK-UNL FM 0F"),
                new("BS", "22222222"),
                new("NL", "LastName"),
                new("NF", "FirstName"),
                new("LS", "A"),
                new("AT", "EUR438.90-UNL FM 05DY 00HR 81.29MC"),
                new("FT", SpeedListEditor.PREVIEW_NA),
                new("SQ", SpeedListEditor.PREVIEW_NA),
                new("SI", SpeedListEditor.PREVIEW_NA),
                new("CD", SpeedListEditor.PREVIEW_NA),
                new("ID", SpeedListEditor.PREVIEW_NA),
                new("NM", SpeedListEditor.PREVIEW_NA),
                new("EVV", SpeedListEditor.PREVIEW_NA),
                new("BN", SpeedListEditor.PREVIEW_NA),
                new("BR", SpeedListEditor.PREVIEW_NA),
                new("DO", SpeedListEditor.PREVIEW_NA)
            }.Select(i =>
            {
                // Each keyword is created through its non-public parameterless constructor, and
                // its Code and Description are then set through reflection.
                var k = (Keyword)typeof(Keyword)
                .GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic,
                null,
                Type.EmptyTypes,
                null)
                ?.Invoke(null);

                typeof(Keyword)
                .GetProperty(nameof(k.Code))
                ?.SetValue(k, i.Key);

                typeof(Keyword)
                .GetProperty(nameof(k.Description))
                ?.SetValue(k, i.Value);

                return k;
            });
            // The same keyword collection is given to both Keywords and OptionalData.
            var keywordsCollection = new ReadOnlyCollection<Keyword>(keywords.ToList());
            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.Keywords))
                ?.SetValue(sampleCar, keywordsCollection);
            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.OptionalData))
                ?.SetValue(sampleCar, keywordsCollection);


            // Seven sample remarks in two categories, "cat" and "dat", so previews of grouped
            // remarks have data.
            Collection<BookingFileRemark> remarks = new Collection<BookingFileRemark>()
            {
                new BookingFileRemark("cat", "text remark 1"),
                new BookingFileRemark("cat", "text remark 2"),
                new BookingFileRemark("dat", "text remark 3"),
                new BookingFileRemark("cat", "text remark 4"),
                new BookingFileRemark("cat", "text remark 5"),
                new BookingFileRemark("dat", "text remark 6"),
                new BookingFileRemark("cat", "text remark 7")
            };
            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.AssociateRemarks))
                ?.SetValue(sampleCar, remarks);



            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.Address))
                ?.SetValue(sampleCar, "viale del Tintoretto 432, Fiumicino ITALY");

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.ApproximateTotalAmount))
                ?.SetValue(sampleCar, 150);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.AdditionalChargesApplies))
                ?.SetValue(sampleCar, true);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.AvailabilityStatus))
                ?.SetValue(sampleCar, CarAvailabilityStatus.Available);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.BaseRateAmount))
                ?.SetValue(sampleCar, 70);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.SegmentNumber))
                ?.SetValue(sampleCar, 1);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.AddressConfirmation))
                ?.SetValue(sampleCar, SpeedListEditor.PREVIEW_NA);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.CarTypeDescription))
                ?.SetValue(sampleCar, SpeedListEditor.PREVIEW_NA);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.RateCategoryDescription))
                ?.SetValue(sampleCar, SpeedListEditor.PREVIEW_NA);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.RateDescription))
                ?.SetValue(sampleCar, SpeedListEditor.PREVIEW_NA);

            typeof(CarRentalSegment)
                .GetProperty(nameof(sampleCar.VendorTypeIndicator))
                ?.SetValue(sampleCar, SpeedListEditor.PREVIEW_NA);


            Func<string, string> func =
                (temp) => GdsVariables.GetElementWithDataBasedOnTemplate(temp, GdsVariables.CarSegmentVariables,
                    sampleCar);

            var tempDialogHandle = new CollectionItemTemplate();
            var ctx = new CollectionItemTemplateVm(GdsVariables.CarSegmentVariables,
                    "Select which car segments you want to read:", func, "ListOfCarSegments")
            {
                VariablesHeaderName = "Elements of %ListOfCarSegments%",
                VariablesUsageInfo =
                    "Select which car segments elements you want to use by clicking on them or using drag&drop method"
            };
            tempDialogHandle.DataContext = ctx;

            Helper.ShowSmartPointWindow(tempDialogHandle, "Car segment template editor", true,
                new Size(), false, null, WindowStartupLocation.CenterScreen);
            // A null Output becomes an empty string, which UpdateTextAction then inserts.
            return ctx.Output ?? string.Empty;
        }

        /// <summary>
        /// Builds a sample hotel stay that starts 67 days and 8 hours after now and ends 72 days,
        /// 13 hours and 30 minutes after now, both in UTC, so the hotel template dialog can preview
        /// its output.
        /// </summary>
        private string RunHotelSegmentTemplateGui()
        {
            var sampleHotelSegment = new HotelSegment
            {
                DataSource = "1G",
                DropOffTime = "1400",
                EndDateTime = DateTime.UtcNow.Add(new TimeSpan(72, 13, 30, 00)),
                PickUpTime = "1000",
                NumberOfPersons = 2,
                StartDateTime = DateTime.UtcNow.Add(new TimeSpan(67, 08, 00, 00)),
                Id = Guid.NewGuid(),
                RateCode = "C2TPR3"
            };

            var keywords = new List<KeyValuePair<string, string>>
            {
                new("BS", "22222222"),
                new("GT", "AX3XXXXXXXXX0000EXP1224"),
                new("FG", SpeedListEditor.PREVIEW_NA),
                new("FN", SpeedListEditor.PREVIEW_NA),
                new("LN", SpeedListEditor.PREVIEW_NA),
                new("CD", SpeedListEditor.PREVIEW_NA),
                new("SI", SpeedListEditor.PREVIEW_NA),
                new("FT", SpeedListEditor.PREVIEW_NA),
                new("LS", "A"),
                new("PT", "AT"),
                new("TR", "EUR76000"),
                new("MI", "YNN"),
                new("MC", "03"),
                new("EF", "12MAY"),
                new("RN", "17000"),
                new("NT", "1"),
                new("EF", "13MAY"),
                new("BT", "C2T"),
                new("CM", "Y"),
                new("CP", "10"),
                new("NR", "N"),
                new("XA", "20220511T1800"),
                new("XN", "01"),
            }.Select(i =>
            {
                // Keywords are built the same way as in the car sample: non-public constructor,
                // then reflection for Code and Description.
                var k = (Keyword)typeof(Keyword)
                .GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic,
                    null,
                    Type.EmptyTypes,
                    null)
                ?.Invoke(null);

                typeof(Keyword)
                .GetProperty(nameof(k.Code))
                ?.SetValue(k, i.Key);

                typeof(Keyword)
                .GetProperty(nameof(k.Description))
                ?.SetValue(k, i.Value);

                return k;
            });
            var keywordsCollection = new ReadOnlyCollection<Keyword>(keywords.ToList());

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.Vendor))
                ?.SetValue(sampleHotelSegment, new HotelVendor("YX")
                {
                    Name = "SynXis",
                    ShortName = "SynXis"
                });

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.NumberOfNights))
                ?.SetValue(sampleHotelSegment, 5);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.ConfirmationNumber))
                ?.SetValue(sampleHotelSegment, "27541SC000324");

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.StatusCode))
                ?.SetValue(sampleHotelSegment, "HK");

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.SegmentNumber))
                ?.SetValue(sampleHotelSegment, 1);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.RateIsGuaranteed))
                ?.SetValue(sampleHotelSegment, true);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.RateAmountDecimalPlaces))
                ?.SetValue(sampleHotelSegment, 2);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.RateAmountCurrency))
                ?.SetValue(sampleHotelSegment, "EUR");

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.RateAmount))
                ?.SetValue(sampleHotelSegment, 170);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.PropertyNumber))
                ?.SetValue(sampleHotelSegment, "7198");

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.PropertyName))
                ?.SetValue(sampleHotelSegment, "ALL TIME HOTEL");

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.PropertyLocation))
                ?.SetValue(sampleHotelSegment, new IataLocation("ROM", LocationType.Airport));

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.OptionalData))
                ?.SetValue(sampleHotelSegment, keywordsCollection);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.NumberOfRooms))
                ?.SetValue(sampleHotelSegment, 1);

            // This assignment runs after the earlier one that set 5, so the sample ends with 2
            // nights.
            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.NumberOfNights))
                ?.SetValue(sampleHotelSegment, 2);

            
            Collection<BookingFileRemark> remarks = new Collection<BookingFileRemark>()
            {
                new BookingFileRemark("cat", "text remark 1"),
                new BookingFileRemark("cat", "text remark 2"),
                new BookingFileRemark("dat", "text remark 3"),
                new BookingFileRemark("cat", "text remark 4"),
                new BookingFileRemark("cat", "text remark 5"),
                new BookingFileRemark("dat", "text remark 6"),
                new BookingFileRemark("cat", "text remark 7")
            };
            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.AssociateRemarks))
                ?.SetValue(sampleHotelSegment, remarks);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.CancellationPolicy))
                ?.SetValue(sampleHotelSegment, SpeedListEditor.PREVIEW_NA);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.MultiLevelRateCode))
                ?.SetValue(sampleHotelSegment, SpeedListEditor.PREVIEW_NA);

            typeof(HotelSegment)
                .GetProperty(nameof(sampleHotelSegment.ServiceCode))
                ?.SetValue(sampleHotelSegment, SpeedListEditor.PREVIEW_NA);

            Func<string, string> func =
                (temp) => GdsVariables.GetElementWithDataBasedOnTemplate(temp, GdsVariables.HotelSegmentVariables,
                    sampleHotelSegment);

            var tempDialogHandle = new CollectionItemTemplate();
            var ctx = new CollectionItemTemplateVm(GdsVariables.HotelSegmentVariables,
                    "Select which hotel segments you want to read:", func, "ListOfHotelSegments")
            {
                VariablesHeaderName = "Elements of %ListOfHotelSegments%",
                VariablesUsageInfo =
                    "Select which hotel segments elements you want to use by clicking on them or using drag&drop  method"
            };
            tempDialogHandle.DataContext = ctx;

            Helper.ShowSmartPointWindow(tempDialogHandle,
                "Hotel segment template editor", true, new Size(), false, null, WindowStartupLocation.CenterScreen);

            return string.IsNullOrEmpty(ctx.Output) ? string.Empty : ctx.Output;
        }

        /// <summary>
        /// Builds one adult sample passenger, with 2 passengers in total set through reflection,
        /// for the passenger template preview.
        /// </summary>
        private string RunPassengerTemplateGui()
        {
            var samplePax = new Person(PassengerType.Adult)
            {
                FirstName = "Joe",
                LastName = "Taylor",
                PassengerNumber = 1
            };

            typeof(Person).GetProperty(nameof(samplePax.NumberOfPassengers))?.SetValue(samplePax, 2);

            Func<string, string> func = (temp) => GdsVariables.GetElementWithDataBasedOnTemplate(temp, GdsVariables.PassengerVariables, samplePax);

            var tempDialogHandle = new CollectionItemTemplate();
            var ctx = new CollectionItemTemplateVm(GdsVariables.PassengerVariables,
                "Select which passengers you want to read:", func, "PassengersList")
            {
                VariablesHeaderName = "Elements of %PassengersList%",
                VariablesUsageInfo =
                    "Select which passengers elements you want to use by clicking on them or using drag&drop  method"
            };
            tempDialogHandle.DataContext = ctx;

            Helper.ShowSmartPointWindow(tempDialogHandle,
                "Passenger template editor", true, new Size(), false, null, WindowStartupLocation.CenterScreen);

            return string.IsNullOrEmpty(ctx.Output) ? string.Empty : ctx.Output;
        }

        /// <summary>
        /// Builds a single sample invoice remark, number 1, for the invoice remark template
        /// preview.
        /// </summary>
        private string RunInvoiceRemarksTemplateGui()
        {
            var sampleInvRem = new BookingFileRemark("H", "INVOICE REMARK TEST")
            {
                Number = 1
            };

            Func<string, string> func = (temp) => GdsVariables.GetElementWithDataBasedOnTemplate(temp, GdsVariables.InvoiceRemarkVariables, sampleInvRem);

            var tempDialogHandle = new CollectionItemTemplate();
            var ctx = new CollectionItemTemplateVm(GdsVariables.InvoiceRemarkVariables,
                "Select which invoice remarks you want to read:", func, "ListOfInvoiceRemarks")
            {
                VariablesHeaderName = "Elements of %ListOfInvoiceRemarks%",
                VariablesUsageInfo =
                    "Select which invoice remarks elements you want to use by clicking on them or using drag&drop  method"
            };
            tempDialogHandle.DataContext = ctx;

            Helper.ShowSmartPointWindow(tempDialogHandle,
                "Invoice remark template editor", true, new Size(), false, null, WindowStartupLocation.CenterScreen);

            return string.IsNullOrEmpty(ctx.Output) ? string.Empty : ctx.Output;
        }

        private string RunFiledFaresTemplateGui()
        {
            // Passes null as the data object, so filed-fare previews have no sample data behind
            // them.
            Func<string, string> func = (template) => GdsVariables.GetElementWithDataBasedOnTemplate(template, GdsVariables.FiledFareVariables, null);

            var tempDialogHandle = new CollectionItemTemplate();
            var ctx = new CollectionItemTemplateVm(GdsVariables.FiledFareVariables,
                "Select which Filed Fare you want to read:", func, "ListOfFiledFares")
            {
                VariablesHeaderName = "Elements of %ListOfFiledFares%",
                VariablesUsageInfo =
                    "Select which Filed Fare's elements you want to use by clicking on them or using drag&drop  method"
            };
            tempDialogHandle.DataContext = ctx;

            Helper.ShowSmartPointWindow(tempDialogHandle,
                "Filed Fare template editor", true, new Size(), false, null, WindowStartupLocation.CenterScreen);

            return string.IsNullOrEmpty(ctx.Output) ? string.Empty : ctx.Output;
        }

        /// <summary>
        /// Inserts a middle dot character at the caret.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UpdateTextAction("·");
        }

        /// <summary>
        /// Runs the configuration in the editor without saving it. A parse error shows a warning,
        /// and a root with no child elements returns. Otherwise the config is wrapped in a
        /// MagicButton and executed through a new ButtonsVm with TriggerType.Select.
        /// </summary>
        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            var exceptionMessage = string.Empty;
            var newConfigText = textEditor.Text;
            XElement newButtonConfig = null;
            try
            {
                newButtonConfig = XElement.Parse(newConfigText.Trim());
            }
            catch (XmlException ex)
            {
                exceptionMessage = ex.Message;
            }

            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                UIHelper.Instance.ShowMessageBox("XML syntax error",
                    new List<string> { "Button XML configuration is bad formatted or has no element:\r\n\r\n" + exceptionMessage },
                        MessageBoxImage.Warning);
            }

            if (newButtonConfig == null || !newButtonConfig.Elements().Any()) return;

            var buttonsVm = new ButtonsVm(true) { SmartButtonContext = new SmartCommandToolbarButton() };
            var button = new MagicButton { ButtonConfig = Helper.GenerateButtonsConfig(newButtonConfig) };
            //need to set SmartButtonContext info
            buttonsVm.SmartButtonCommandExecute(button, TriggerType.Select);

        }

        #region Special for Avalon Edit

        /// <summary>
        /// Moves the caret to the clicked point and lists the distinct non-empty VarName values in
        /// the text, skipping those that start with "SBAuto_". For VarName="Pnr" and
        /// VarName="SBAuto_1" only "Pnr" is offered. The popup opens only when there is at least
        /// one name.
        /// </summary>
        private void textEditor_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Keyboard.Focus(allVariables);
            // This local, taken from the sender, hides the textEditor field for the rest of the
            // method.
            var textEditor = sender as TextEditor;
            var position = textEditor?.GetPositionFromPoint(e.GetPosition(textEditor));
            if (position != null)
                textEditor.TextArea.Caret.Position = position.Value;
            var variableStrings = new List<string>();
            foreach (Match match in Regex.Matches(textEditor.Text, @"(?<=VarName="")(.*?)(?="")", RegexOptions.IgnoreCase))
            {
                if (!string.IsNullOrEmpty(match.Value) && !match.Value.StartsWith("SBAuto_"))
                {
                    variableStrings.Add(match.Value);
                }
            }
            allVariables.ItemsSource = variableStrings.Distinct();
            if (variableStrings.Count > 0)
            {
                popup.IsOpen = true;
                allVariables.InvalidateVisual();
            }
        }

        /// <summary>
        /// Inserts the clicked variable name in square brackets, for example "[Pnr]", at the caret,
        /// then closes the popup.
        /// </summary>
        private void VariableItem_Clicked(object sender, MouseButtonEventArgs e)
        {
            var el = (TextBlock)sender;
            UpdateTextAction("[" + el.Text + "]");
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Wraps the selection in an XML comment; without a selection nothing happens.
        /// </summary>
        private void CommentButton_Click(object sender, RoutedEventArgs e)
        {
            var selectionLength = textEditor.SelectionLength;
            if (selectionLength > 0)
            {
                var text = textEditor.Text;
                var caretPosition = textEditor.SelectionStart;
                var oldSelectedText = text.Substring(caretPosition, selectionLength);
                text = text.Remove(caretPosition, selectionLength);
                textEditor.Text = text.Insert(caretPosition, "<!--" + oldSelectedText + "-->");
            }
        }
        /// <summary>
        /// Acts only when the selection's first "&lt;!--" comes before its first "--&gt;", and then
        /// removes every comment marker inside the selection.
        /// </summary>
        private void UnCommentButton_Click(object sender, RoutedEventArgs e)
        {
            var selectionLength = textEditor.SelectionLength;
            if (selectionLength > 0)
            {
                var text = textEditor.Text;
                var caretPosition = textEditor.SelectionStart;
                var oldSelectedText = text.Substring(caretPosition, selectionLength);
                if (oldSelectedText.Contains("<!--") && oldSelectedText.Contains("-->") && oldSelectedText.IndexOf("<!--") < oldSelectedText.IndexOf("-->"))
                {
                    var newSelectedText = oldSelectedText.Replace("<!--", "").Replace("-->", "");
                    text = text.Remove(textEditor.SelectionStart, selectionLength);
                    textEditor.Text = text.Insert(textEditor.SelectionStart, newSelectedText);
                }
            }
        }

        #region Editor double click handling
        /// <summary>
        /// Handle Editor double click to invoke popup editor for Snippet & JsSnippet
        /// </summary>
        private void TextEditor_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedText = textEditor.SelectedText;
            if (!selectedText.Equals("Snippet", StringComparison.OrdinalIgnoreCase) && !selectedText.Equals("JsSnippet", StringComparison.OrdinalIgnoreCase))
                return;

            var closingTag = $"</{selectedText}>";
            var closingIndex = textEditor.Text.IndexOf(closingTag,
                textEditor.SelectionStart + textEditor.SelectionLength, StringComparison.OrdinalIgnoreCase);
            if (closingIndex == -1)
                return;
            // The element runs from the character before the selection to the end of the closing
            // tag. In `<Snippet>x</Snippet>` the selection starts at 1 with length 7, the closing
            // tag is found at 10, and the length is 10 + 10 - 1 + 1 = 20, the whole element.
            var elementLength = closingIndex + closingTag.Length - textEditor.SelectionStart + 1;
            var elementText = textEditor.Text.Substring(textEditor.SelectionStart - 1, elementLength);

            var snippetStartTag = $"<{selectedText}";

            // A double click inside a closing tag has "/" before the word, so it fails this check
            // and the default handling runs.
            var tagIsSame = elementText.StartsWith(snippetStartTag);

            if (!tagIsSame) return;

            // Marking the event handled keeps the default double-click behaviour from running once
            // the snippet editor takes over.
            e.Handled = true;
            textEditor.SelectionLength = 0;
            // to avoid text selection

            var snippetEditor = new SnippetUC(elementText, textEditor.SelectionStart - 1, elementLength);
            // The snippet editor window is sized to 60 percent of the current screen's working
            // area, and its language label comes from the tag: "<Snippet" means C#, otherwise
            // JavaScript.
            var windowSize = UIHelper.CurrentScreen.WorkingArea;
            Size desiredWindowSize = new Size(windowSize.Width * 0.6, windowSize.Height * 0.6);

            var language = snippetStartTag.Equals("<Snippet", StringComparison.OrdinalIgnoreCase) ? "C#" : "JavaScript";
            Helper.ShowSmartPointWindow(snippetEditor,
                "XML generator - " + language + " snippet", true, desiredWindowSize, true, null, WindowStartupLocation.CenterScreen);
        }
        #endregion

        /// <summary>
        /// Intercepts a paste only when the text matches the QuestionsBlock pattern; any other
        /// paste runs normally. Well-formed XML is pretty-printed and either inserted at the caret
        /// or put in place of the selection, in which case the whole document is pretty-printed
        /// again.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            var dataobj = e.DataObject;
            var pastedText = dataobj.GetData(typeof(string)) as string;
            var questionsBlockRegex = AvalonEditor.EditorUiBlockGenerator.GetXmlTotalRegex("QuestionsBlock");

            if (!questionsBlockRegex.IsMatch(pastedText))
                return;

            e.CancelCommand();
            e.Handled = true;

            var isGoodXml = true;
            XElement newButtonConfig = null;
            try
            {
                newButtonConfig = XElement.Parse(pastedText);
            }
            catch (Exception)
            {
                isGoodXml = false;
            }

            if (isGoodXml)
            {
                var prettyXmlStr = Helper.MakeXmlPretty(newButtonConfig);
                if (string.IsNullOrEmpty(textEditor.SelectedText))
                {
                    textEditor.Document.Insert(textEditor.CaretOffset, prettyXmlStr);
                    return;
                }
                var selectionStart = textEditor.SelectionStart;
                string updatedText = textEditor.Text.Remove(selectionStart, textEditor.SelectionLength).Insert(selectionStart, prettyXmlStr);
                textEditor.Text = Helper.MakeXmlPretty(updatedText);
                var insIndex = selectionStart + prettyXmlStr.Length;
                // The caret goes after the inserted text, clamped to Length - 1.
                textEditor.CaretOffset = textEditor.Text.Length > insIndex ? insIndex : textEditor.Text.Length - 1;
                return;
            }
            //If we are trying to paste a JS Snippet wrapped in a QuestionsBlock element tags.
            //Then we need to trim all extra spaces and line breaks.
            var matches = questionsBlockRegex.Matches(pastedText).Cast<Match>().OrderByDescending(a => a.Index);
            foreach (var questionMatch in matches)
            {
                var matchedText = questionMatch.Value;
                var updatedMatchedText = matchedText.Replace("\r\n", string.Empty).Replace("\n", string.Empty);
                pastedText = questionMatch.Replace(pastedText, updatedMatchedText);
            }
            textEditor.Document.Insert(textEditor.CaretOffset, pastedText);
        }
        #endregion
    }
}
