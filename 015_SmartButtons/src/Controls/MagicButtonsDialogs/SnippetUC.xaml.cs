/*
 * Edits a code snippet in an AvalonEdit editor and writes it back as XML. When created with
 * designer XML, a leading `<JsSnippet` marks a JavaScript snippet: uc_Loaded loads its Code,
 * VarName and ScriptsUrls, and insertion rebuilds them before replacing the original text span.
 * Any other element's text is edited as C#. With no XML, a new JsSnippet element is built and
 * passed to UpdateTextAction. The control is its own DataContext for the URL list, variable name
 * and font sizes, and the test command runs the code through JsSnippet or RunSnippet and shows the
 * output in a modal window.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Folding;
using SmartButtons.Classes;
using SmartButtons.JsRuntime;
using SmartButtons.Models;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for SnippetUC.xaml
    /// </summary>
    public partial class SnippetUC : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backs FontSizeList, the entries offered by the font-size combo box; it is filled once
        /// from SpeedListEditor in the constructor.
        /// </summary>
        public static readonly DependencyProperty FontSizeListProperty =
            DependencyProperty.Register("FontSizeList", typeof(List<string>), typeof(SnippetUC), new UIPropertyMetadata(null));

        /// <summary>
        /// The source XML together with _start and _length marks the span this snippet came from; a
        /// _length above 1 selects the replace path on insert.
        /// </summary>
        private readonly string _designerXml;
        private readonly int _start;
        private readonly int _length;
        private Window w;
        /// <summary>
        /// Set only by the parameterized constructor; false when no XML was given, so new snippets
        /// are treated as JavaScript elsewhere.
        /// </summary>
        private readonly bool _isJsSnippet;
        private string _urlText;
        private Visibility _jsUrlsPanelVisibility;
        private string _variableName;
        public List<string> FontSizeList
        {
            get => (List<string>)GetValue(FontSizeListProperty);
            set => SetValue(FontSizeListProperty, value);
        }

        public ICommand AddUrlCommand { get; set; }
        public ICommand TestSnippetCommand { get; set; }
        public ObservableCollection<JsUrlScript> JsUrls { get; } = new ObservableCollection<JsUrlScript>();

        public string UrlText
        {
            get => _urlText;
            set
            {
                _urlText = value;
                OnPropertyChanged();
            }
        }

        public Visibility JsUrlsPanelVisibility
        {
            get => _jsUrlsPanelVisibility;
            set
            {
                _jsUrlsPanelVisibility = value;
                OnPropertyChanged();
            }
        }

        public string VariableName
        {
            get => _variableName;
            set
            {
                _variableName = value;
                OnPropertyChanged();
            }
        }

        public SnippetUC()
        {
            InitializeComponent();
            // Self-binding lets the XAML resolve UrlText, JsUrls, VariableName and the commands
            // directly on this control.
            DataContext = this;

            var foldingStrategy = new BraceFoldingStrategy();
            var foldingManager = FoldingManager.Install(textEditor.TextArea);

            foldingStrategy.UpdateFoldings(foldingManager, textEditor.Document);
            // Foldings are recomputed every second on the UI thread, so brace blocks typed after
            // load get fold markers.
            DispatcherTimer foldingUpdateTimer = new DispatcherTimer();
            foldingUpdateTimer.Interval = TimeSpan.FromSeconds(1);
            foldingUpdateTimer.Tick += delegate 
            {
                // Force update of folding markers
                if (textEditor.Document != null)
                {
                    foldingStrategy.UpdateFoldings(foldingManager, textEditor.Document);
                }
            };
            
            foldingUpdateTimer.Start();
            FontSizeList = SpeedListEditor.GetFontSize();
            AddUrlCommand = new RelayCommand(AddUrlCommandExecuted);
            // The asynchronous command wraps the Task-returning test method so its awaited work
            // runs from the button.
            TestSnippetCommand = new AsyncRelayCommand(TestSnippetCommandExecuted);
        }

        /// <summary>
        /// Chaining to the parameterless constructor runs the editor setup first; the readonly
        /// fields can still be assigned here. Detection ignores case, so `&lt;jssnippet ...&gt;`
        /// also counts as JavaScript.
        /// </summary>
        public SnippetUC(string designerXml = null, int start = 0, int length = 0) : this()
        {
            _designerXml = designerXml;
            _start = start;
            _length = length;
            if (string.IsNullOrEmpty(designerXml))
            {
                return;
            }

            _isJsSnippet = designerXml.StartsWith("<JsSnippet", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Blank input is ignored. An entry already in the list, compared after trimming with
        /// case-sensitive equality, only clears the box: with "a.js" listed, typing " a.js " adds
        /// nothing. The stored Url keeps the untrimmed text.
        /// </summary>
        private void AddUrlCommandExecuted(object obj)
        {
            if (string.IsNullOrWhiteSpace(_urlText))
            {
                return;
            }

            if (JsUrls.Any(a => a.Url.Trim().Equals(_urlText.Trim())))
            {
                UrlText = string.Empty;
                return;
            }

            var newUrlScript = new JsUrlScript
            {
                Url = _urlText,
                UrlFileName = Path.GetFileName(_urlText),
                RemoveUrlCommand = new RelayCommand(RemoveUrlCommandExecuted)
            };

            JsUrls.Add(newUrlScript);
            UrlText = string.Empty;
        }

        private void RemoveUrlCommandExecuted(object obj)
        {
            // Only a JsUrlScript parameter removes anything; any other value is ignored.
            if (obj is JsUrlScript urlScriptToRemove)
            {
                JsUrls.Remove(urlScriptToRemove);
            }
        }

        private void fontSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedFont = (sender as ComboBox)?.SelectedItem;
            if (selectedFont != null)
            {
                var converter = new FontSizeConverter();
                // The converter reads unit strings, so "12pt" becomes 16 device-independent pixels
                // (12 × 96 / 72).
                textEditor.FontSize = (double)converter.ConvertFrom(selectedFont.ToString());
            }
        }

        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            if (_length > 1)
            {
                // Editing existing markup: the original element is parsed again, updated and
                // written back over the same span.
                XElement xml = XElement.Parse(_designerXml);
                if (_isJsSnippet)
                {
                    var xmlCode = xml.Element("Code");
                    if (xmlCode != null)
                    {
                        // Clearing Value drops the old children, including the previous CDATA, so
                        // only the new code remains inside Code.
                        xmlCode.Value = string.Empty;
                    }
                    else
                    {
                        xmlCode = new XElement("Code");
                        xml.Add(xmlCode);
                    }
                    xmlCode.Add(new XCData(textEditor.Text));
                    // The old URL list and VarName are removed before AddJsMetadata adds them
                    // again. Adding a second VarName attribute to the same element would throw.
                    xml.ElementIC("ScriptsUrls")?.Remove();
                    xml.Attribute("VarName")?.Remove();
                    AddJsMetadata(xml);
                }
                else
                {
                    // all original nodes child nodes clearing
                    xml.Value = string.Empty;
                    xml.Add(new XCData(textEditor.Text));
                }

                // Replaces the characters from _start for _length with the rebuilt XML; nothing
                // happens if no ReplaceText handler is set.
                SpeedListEditor.ReplaceText?.Invoke(xml.ToString(), _start, _length);
            }
            else
            {
                var currentJavascriptCode = textEditor.Text;
                var javascriptMatch = Regex.Match(currentJavascriptCode, "\\/\\*All variables (.*?) value\\)\\*\\/", RegexOptions.Singleline);
                if (javascriptMatch.Success)
                {
                    currentJavascriptCode = javascriptMatch.Replace(currentJavascriptCode, string.Empty);
                }
                
                // A new snippet is always a JsSnippet whose trimmed code goes into a CDATA section
                // under Code.
                var newXml = new XElement("JsSnippet", new XElement("Code", new XCData(currentJavascriptCode.Trim())));
                AddJsMetadata(newXml);
                SpeedListEditor.UpdateTextAction(newXml.ToString());
            }

            CloseButton_Click(null, null);
        }

        /// <summary>
        /// Always writes VarName, using an empty string when no name was entered, and adds
        /// ScriptsUrls only when at least one URL is listed, with one CDATA Url element per entry
        /// in list order.
        /// </summary>
        private void AddJsMetadata(XContainer xElement)
        {
            xElement.Add(new XAttribute("VarName", _variableName ?? string.Empty));
            if (!JsUrls.Any())
            {
                return;
            }

            var scriptsList = new XElement("ScriptsUrls");
            foreach (var jsUrlScript in JsUrls)
            {
                scriptsList.Add(new XElement("Url", new XCData(jsUrlScript.Url)));
            }

            xElement.Add(scriptsList);
        }

        /// <summary>
        /// Same result as the copy in ShowMessageUC: ` name="value"` for non-blank input, otherwise
        /// an empty string.
        /// </summary>
        private string AddAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            string newTxt = txt.Trim();

            if (!string.IsNullOrEmpty(newTxt))
            {
                return " " + attribute + "=\"" + newTxt + "\"";
            }

            return "";
        }

        private string AddTrueFalseAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            string newTxt = txt.Trim();

            if (!string.IsNullOrEmpty(newTxt) && newTxt.ToLower() != "false")
            {
                return " " + attribute + "=\"" + newTxt + "\"";
            }

            return "";
        }
        
        #region Title Bar manipulations

        private void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            w.DragMove();
        }

        private void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (w.WindowState == WindowState.Maximized)
                {
                    w.WindowState = WindowState.Normal;
                }
                else
                {
                    w.WindowState = WindowState.Maximized;
                }
            }
        }

        /// <summary>
        /// Relies on w having been set in uc_Loaded.
        /// </summary>
        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            w.Close();
        }

        private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (w.WindowState == WindowState.Maximized)
            {
                w.WindowState = WindowState.Normal;
            }
            else
            {
                w.WindowState = WindowState.Maximized;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButton_Click(null, null);
        }

        #endregion

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            w = Window.GetWindow(this);

            // Sets a value such as "12pt" from the stored settings; when it matches a list entry,
            // the resulting selection change applies that size through
            // fontSizeComboBox_SelectionChanged.
            fontSizeComboBox.SelectedValue = SettingsStaticStorage.AllButtonsConfig.EditorFontSize + "pt";
            w.KeyDown += new KeyEventHandler(ComboBoxUC_KeyDown);

            try
            {
                string codeType = "JavaScript";
                if (!string.IsNullOrEmpty(_designerXml))
                {
                    var xElement = XElement.Parse(_designerXml);

                    if (_isJsSnippet)
                    {
                        textEditor.Text = xElement.ElementIC("Code")?.Value;
                        VariableName = xElement.AttributeIC("VarName")?.Value;
                        // A missing ScriptsUrls element leaves scriptsUrls null, so no URLs are
                        // loaded.
                        var scriptsUrls = xElement.ElementIC("ScriptsUrls")?.ElementsIc("Url").Select(a => a.Value).ToArray();
                        if (scriptsUrls != null)
                        {
                            // Blank entries are skipped, the rest trimmed and de-duplicated, so
                            // ["a.js", " a.js ", ""] loads one entry.
                            foreach (var scriptUrl in scriptsUrls.Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim()).Distinct())
                            {
                                JsUrls.Add(new JsUrlScript
                                {
                                    Url = scriptUrl,
                                    UrlFileName = Path.GetFileName(scriptUrl),
                                    RemoveUrlCommand = new RelayCommand(RemoveUrlCommandExecuted)
                                });
                            }
                        }
                    }
                    else
                    {
                        // Non-JS snippets hide the URL panel, and the element's whole text content
                        // becomes the C# code.
                        JsUrlsPanelVisibility = Visibility.Collapsed;
                        codeType = "C#";
                        textEditor.Text = xElement.Value.Trim();
                    }
                }
                else
                {
                    // Starter text for a new snippet; InsertCode_ButtonClisk strips it again with
                    // its regex.
                    textEditor.Text =
                        "/*All variables from button XML are available in JS execution context\r\nJS snippet is able to return text/string value back to SB (into provided 'VarName')\r\nIt is also possible to return multiple variables back into XML executable context in a form of JSON object (JSON property -> 'VarName', JSON property value -> 'VarName' value)*/\r\n";
                }

                if (textEditor.Text != null)
                {
                    // Places the caret after the loaded text so typing continues at the end.
                    textEditor.CaretOffset = textEditor.Text.Length;
                }

                DevLangLabel.Text = "Enter " + codeType + " code below: ";

                Keyboard.Focus(textEditor);
            }
            catch (Exception ex)
            {
                // Parse or load errors are shown in a dialog; anything set before the failure
                // stays in place.
                UIHelper.Instance.ShowExceptionDialog(ex);
            }
        }

        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
            }

            if (e.Key == Key.Return)
            {
                InsertCode_ButtonClisk(null, null);
            }
        }

        /// <summary>
        /// The JavaScript runner is used for JS snippets and for new snippets. Its results window
        /// always opens, while C# results appear only when showResultsChBox is checked.
        /// </summary>
        private async Task TestSnippetCommandExecuted(object obj)
        {
            try
            {
                var responseContent = new ContentControl();
                if (_isJsSnippet || string.IsNullOrEmpty(_designerXml))
                {
                    await JsSnippet.RunJsSnippetTest(responseContent, textEditor.Text, JsUrls.Select(a => a.Url).ToArray());
                }
                else
                {
                    var result = RunSnippet.RunCode(textEditor.Text);
                    // RunSnippet supplies its own content control, replacing the empty one made
                    // above.
                    responseContent = RunSnippet.ShowResults(result);
                }
                
                if (showResultsChBox.IsChecked == true || _isJsSnippet || string.IsNullOrEmpty(_designerXml))
                {
                    var testResultsWindow = new Window
                    {
                        Name = "TestResultsWindow",
                        Title = "Test results window",
                        MinHeight = 100,
                        MinWidth = 200,
                        Height = 650,
                        Width = 1050,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };

                    var rootContent = new Grid { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(10) };
                    rootContent.Children.Add(responseContent);
                    testResultsWindow.Content = rootContent;
                    // Opens modally, so the command does not complete until the results window is
                    // closed.
                    testResultsWindow.ShowDialog();
                }
            }
            catch (Exception e)
            {
                UIHelper.Instance.ShowExceptionDialog(e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises a change
        /// for itself.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
