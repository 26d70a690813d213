/*
 * A WPF user control that stands for one XML block inside the text of a SpeedListEditor's
 * textEditor, located by a start index and length in that text. The constructor parses the block
 * to read its root tag name and a few attributes, and sets FoundErrors when parsing throws
 * XmlException. The remove and move commands rewrite the whole editor text by cutting the block's
 * span, reinserting its original string elsewhere, and reformatting through Helper.MakeXmlPretty.
 * The stored index and length are readonly, so they must still match the editor text when a
 * command runs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using SmartButtons.Classes;
using SmartButtons.Controls;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.View
{
    /// <summary>
    /// Interaction logic for XmlUiBlock.xaml
    /// </summary>
    public partial class XmlUiBlock : UserControl, INotifyPropertyChanged
    {
        private readonly SpeedListEditor _speedListEditor;
        /// <summary>
        /// The block's original text (_value) and its span (_startingIndex, _length) in the editor
        /// text; every edit below removes exactly that span.
        /// </summary>
        private readonly string _value;
        public readonly XElement QuestionsBlockElement;
        private readonly int _length;
        private readonly int _startingIndex;
        private string _tooltip;

        public bool FoundErrors { get; }
        public Visibility CustomViewPanelVisibility { get; set; }
        public string SubmitButtonName { get; set; }
        public string WindowTitle { get; set; }

        public string Tooltip
        {
            get
            {
                // A blank or whitespace tooltip falls back to generated text, e.g. "Edit
                // <QuestionsBlock> XML in editor" for a QuestionsBlock root.
                if (!string.IsNullOrWhiteSpace(_tooltip))
                {
                    return _tooltip;
                }
                return $"Edit <{XmlTagName}> XML in editor";
            }
            set
            {
                _tooltip = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The name of the root XML element
        /// </summary>
        public string XmlTagName { get; set; }

        public ICommand MoveUpDownCommand { get; set; }
        public ICommand RemoveCommand { get; set; }

        public XmlUiBlock(SpeedListEditor speedListEditor, string value, int length, int index, string tooltip = null)
        {
            try
            {
                _tooltip = tooltip;
                // With a null XmlResolver, LoadXml does not fetch external DTDs or entities.
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(value);
                QuestionsBlockElement = Helper.ConvertToXElement(doc);
                XmlTagName = QuestionsBlockElement.Name.LocalName;
                CustomViewPanelVisibility = Helper.IsQuestionsBlockDesigner(QuestionsBlockElement)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                // Absent attributes fall back to "SUBMIT" and "Get data window".
                SubmitButtonName = QuestionsBlockElement.Attribute("SubmitButtonName")?.Value ?? "SUBMIT";
                WindowTitle = QuestionsBlockElement.Attribute("WindowFormTitle")?.Value ?? "Get data window";
            }
            catch (XmlException)
            {
                // On a parse failure XmlTagName and the other parsed properties stay null, but the
                // rest of the constructor still runs, so the control is still built.
                FoundErrors = true;
            }

            _length = length;
            _startingIndex = index;
            _speedListEditor = speedListEditor;
            _value = value;
            MoveUpDownCommand = new RelayCommand(MoveUpDownCommandExecuted);
            RemoveCommand = new RelayCommand(RemoveCommandExecuted);
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this control's own properties.
            DataContext = this;
            InitializeComponent();
        }

        private void RemoveCommandExecuted(object obj)
        {
            var messageBoxResult = UIHelper.Instance.ShowMessageBox(
                $"Do you really want to delete this {XmlTagName} XML?{Environment.NewLine}Click 'Yes' to confirm, 'No' to cancel.",
                MessageBoxButton.YesNo);
            // Any answer other than Yes leaves the text unchanged.
            if (messageBoxResult != MessageBoxResult.Yes) return;
            var newText = _speedListEditor.textEditor.Text.Remove(_startingIndex, _length);
            _speedListEditor.textEditor.Text = Helper.MakeXmlPretty(newText, false);
        }

        private void MoveUpDownCommandExecuted(object obj)
        {
            if (_speedListEditor?.textEditor == null || _speedListEditor.textEditor.Text == null) return;
            // The command parameter "up" moves the block before its previous sibling; any other
            // value moves it after the next one.
            if (obj.Equals("up"))
            {
                var elementBeforeText = _speedListEditor.textEditor.Text.Substring(0, _startingIndex);
                // Comments are stripped so that a trailing comment does not hide a closing
                // QuestionsBlock tag just before this block.
                var elementBefore = Regex.Replace(elementBeforeText, "<!--.*?-->", string.Empty, RegexOptions.Singleline).Trim();
                if (elementBefore.EndsWith("</QuestionsBlock>", StringComparison.OrdinalIgnoreCase))
                {
                    var index = Helper.GetStartIndexOfLastQuestionBlock(elementBeforeText);
                    if (index <= 0) return;
                    // The insert index lies before _startingIndex, so removing the block's span
                    // first does not shift it.
                    var tmp = _speedListEditor.textEditor.Text.Remove(_startingIndex, _length).Insert(index, _value);
                    _speedListEditor.textEditor.Text = Helper.MakeXmlPretty(tmp, false);
                    return;
                }

                // Matches either an element closed by its own end tag (the \2 backreference) or a
                // self-closing element; the last match is taken as the previous sibling.
                var tags = Regex.Matches(elementBeforeText, "(<(\\w+)[^>]*>.*?<\\/\\2>|<(\\w+)[^>]*\\/>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (tags.Count == 0) return;
                var lastTag = tags[tags.Count - 1];
                var afterLastTag = lastTag.Index + lastTag.Length;
                // Aborts when the text after that last complete element ends in a '<name' that has
                // no '>' after it.
                if (Regex.IsMatch(elementBeforeText.Substring(afterLastTag).TrimEnd(), "<(\\w+)([^>]*)[^>]$",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    return;
                }

                // lastTag.Index lies before the removed span, so it stays valid after Remove.
                var newText = _speedListEditor.textEditor.Text.Remove(_startingIndex, _length).Insert(lastTag.Index, _value);
                _speedListEditor.textEditor.Text = Helper.MakeXmlPretty(newText, false);
            }
            else
            {
                // The text after the block; rebuilding from it plus the text before the block
                // drops the block's old span.
                var tmpElementAfterText = _speedListEditor.textEditor.Text.Substring(_startingIndex + _length);
                var elementAfter = Regex.Replace(tmpElementAfterText, "<!--.*?-->", string.Empty, RegexOptions.Singleline).Trim();
                if (elementAfter.StartsWith("<QuestionsBlock", StringComparison.OrdinalIgnoreCase))
                {
                    // The returned index is relative to the after-text, so the block lands just
                    // past the following QuestionsBlock.
                    var index = Helper.GetEndIndexOfNextQuestionBlock(tmpElementAfterText);
                    if (index <= 0) return;
                    var tmp = tmpElementAfterText.Insert(index, _value);
                    var tmpBeforeElement = _speedListEditor.textEditor.Text.Substring(0, _startingIndex);
                    _speedListEditor.textEditor.Text = Helper.MakeXmlPretty(tmpBeforeElement + tmp, false);
                    return;
                }

                var match = Regex.Match(tmpElementAfterText, "(<(\\w+)[^>]*>.*?<\\/\\2>|<(\\w+)[^>]*\\/>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // if match is next element, and after <
                if (!tmpElementAfterText.TrimStart().StartsWith("</") && match.Success)
                {
                    // Inserting at the end of the first complete element moves the block past its
                    // next sibling. If neither branch applies, the text is left as it is.
                    var tmp = tmpElementAfterText.Insert(match.Index + match.Length, _value);
                    var tmpBeforeElement = _speedListEditor.textEditor.Text.Substring(0, _startingIndex);
                    _speedListEditor.textEditor.Text = Helper.MakeXmlPretty(tmpBeforeElement + tmp, false);
                }
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name, so the Tooltip setter raises "Tooltip".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
