#region using

using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using ICSharpCode.AvalonEdit.Rendering;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.Controls.MagicButtonsDialogs;
using SmartButtons.View;
using Helper = SmartButtons.Classes.Helper;

#endregion

namespace SmartButtons.AvalonEditor;

/// <summary>
/// Turns every occurrence of one XML element name in the script text into a clickable inline
/// widget; one generator instance handles one element name.
/// </summary>
public class EditorUiBlockGenerator : VisualLineElementGenerator
{
    readonly SpeedListEditor _speedListEditor;
    readonly string _xmlElementName;

    /// <summary>
    /// Only the opening tag is searched for, so a match can start on this visual line even when the
    /// closing tag lies further down the document.
    /// </summary>
    private Regex XmlElementRegex =>
        new Regex(
            "<" + _xmlElementName, //regex checks if there is the element's opening tag
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

    /// <summary>
    /// control that is going to render control that will be shown.
    /// </summary>
    /// <param name="speedListEditor"> The control that is going to render control from XML.</param>
    public EditorUiBlockGenerator(SpeedListEditor speedListEditor, string xmlElementName)
    {
        _speedListEditor = speedListEditor;
        _xmlElementName = xmlElementName;
    }

    /// <summary>
    /// Matches a whole element, either self-closing or with a closing tag; the lazy groups stop at
    /// the first closing tag with the same name, so nested elements of that name are not paired
    /// correctly.
    /// </summary>
    internal static Regex GetXmlTotalRegex(string xmlName)
    {
        return new Regex(
            "(<" + xmlName + ")" + //regex group 1
            "(.*?)" + //regex group 2 - everything between <BookingFileEvaluateXML...> and </BookingFileEvaluateXML...> or <BookingFileEvaluateXML.../> 
            "(?:" +
            ">.*?" +
            "<\\/" + xmlName + ">" + //check if there is closing tag
            "|" +
            "\\/>" + //check if self-closing tag
            ")",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    /// <summary>
    /// From offset start, try to find first match of the element
    /// </summary>
    /// <param name="startOffset">Offset to start searching from.</param>
    /// <returns>A Match object for the first opening tag of the element.</returns>
    private Match FindMatch(int startOffset)
    {
        // The search is limited to the end of the current visual line, because AvalonEdit asks for
        // offsets one visual line at a time.
        var endOffset = CurrentContext.VisualLine.LastDocumentLine.EndOffset;
        var text = CurrentContext.Document.GetText(startOffset, endOffset - startOffset);
        return XmlElementRegex.Match(text);
    }

    /// <summary>
    /// Gets the first offset >= startOffset where the generator wants to construct
    /// an element.
    /// Return -1 for to signal no interest.
    /// </summary>
    public override int GetFirstInterestedOffset(int startOffset)
    {
        var m = FindMatch(startOffset);
        if (!m.Success)
            return -1;

        // The match index is relative to the extracted substring, so startOffset is added back to
        // turn it into a document offset.
        return startOffset + m.Index;
    }

    /// <summary>
    /// Constructs an element at the specified offset.
    /// May return null if no element should be constructed.
    /// </summary>
    public override VisualLineElement ConstructElement(int offset)
    {
        // ConstructElement reads the whole editor text, not just the visual line, because a block
        // can span many lines.
        var documentText = _speedListEditor.textEditor.Text;
        XmlUiBlock inlineObjectUiElement;

        if (string.Equals(_xmlElementName, "QuestionsBlock"))
        {
            try
            {
                // A null or empty result means no complete QuestionsBlock begins at this offset,
                // so no widget is built.
                var questionsBlock = Helper.GetQuestionsBlockString(documentText, offset, out var extractedOffset);

                if (string.IsNullOrEmpty(questionsBlock))
                {
                    return null;
                }

                inlineObjectUiElement =
                    new XmlUiBlock(_speedListEditor, questionsBlock, questionsBlock.Length,
                        offset,
                        "Edit <QuestionsBlock> XML in the Designer");

                inlineObjectUiElement.MouseLeftButtonDown += (sender, args) =>
                {
                    Helper.RunGuiDesigner(
                        Window.GetWindow(_speedListEditor), questionsBlock,
                        offset, questionsBlock.Length);
                    args.Handled = true;
                };
                // Setting XmlResolver to null stops external entities and DTDs from being resolved
                // while the block is parsed.
                var xmlDoc = new XmlDocument() { XmlResolver = null };
                xmlDoc.LoadXml(questionsBlock);
                var xmlElement = Helper.ConvertToXElement(xmlDoc);

                //set to true only if design node attribute is True and question block is in single-line (controls are not visible)
                var isSingleLine = xmlElement.Attribute("Designer")?.Value == "True" ||
                                   xmlElement.Attribute("CustomView")?.Value == "True"
                    ? !questionsBlock.Trim().Contains("\n")
                    : false;

                //if custom control technology is single - Inline element otherwise multi - Block element with line break
                return new InlineObjectElement(isSingleLine ? questionsBlock.Length : "<QuestionsBlock".Length,
                    inlineObjectUiElement);
            }
            catch
            {
                // Malformed XML or a failed lookup must not break editor rendering, so any
                // exception just leaves the text as plain text.
                return null;
            }
        }
        else
        {
            // The regex is anchored at the offset given by GetFirstInterestedOffset, so m.Index
            // normally equals offset.
            var m = GetXmlTotalRegex(_xmlElementName).Match(documentText, offset);
            if (!m.Success || m.Groups.Count <= 1)
                return null;

            inlineObjectUiElement = new XmlUiBlock(_speedListEditor, m.Value, m.Length, m.Index);
            if (inlineObjectUiElement.FoundErrors)
            {
                return null; //return if any controls are missing
            }

            // Only the "<Name" prefix is replaced by the widget, so the element body stays visible
            // in the text; the prefix length is the same for every match of this name.
            var prefixLength = m.Groups[1].Length; //group 1 is group with xml name -<QuestionsBlock/> - has always the same length

            if (_xmlElementName.Equals("JsSnippet", StringComparison.OrdinalIgnoreCase))
            {
                // The handler captures m, so the dialog gets the block's position from when this
                // element was built; later edits above the block change nothing until the line is
                // rebuilt.
                inlineObjectUiElement.MouseLeftButtonDown += (sender, args) =>
                {
                    var snippetBlockUc = new SnippetUC(m.Value, m.Index, m.Length);
                    var sizeSnippetDialog =
                        Helper.GetCurrentScreenSizeWithCurrentDpiScale(0.75);
                    Helper.ShowSmartPointWindow(snippetBlockUc, "XML generator - JavaScript snippet", true,
                        sizeSnippetDialog, true);
                    args.Handled = true;
                };
            }
            else if (_xmlElementName.Equals("Snippet", StringComparison.OrdinalIgnoreCase))
            {
                inlineObjectUiElement.MouseLeftButtonDown += (sender, args) =>
                {
                    var snippetBlockUc = new SnippetUC(m.Value, m.Index, m.Length);
                    var sizeSnippetDialog =
                        Helper.GetCurrentScreenSizeWithCurrentDpiScale(0.75);
                    Helper.ShowSmartPointWindow(snippetBlockUc, "XML generator - C# snippet", true,
                        sizeSnippetDialog, true);
                    args.Handled = true;
                };
            }

            return new InlineObjectElement(prefixLength, inlineObjectUiElement);
        }
    }
}
