/*
 * Draws the content of QuestionsBlock elements whose start tag carries Designer="True" in italic
 * steel blue within an AvalonEdit view. ColorizeLine handles one line at a time and sorts it by
 * which of the two tags it contains. For a line that lacks one or both tags, it calls
 * CheckIfHasStartTag to scan upward and CheckIfHasEndTag to scan downward to decide whether the
 * line lies inside such a block. Tag and attribute searches ignore case. The attribute counts only
 * when it is on the same line as the start tag.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SmartButtons.Controls
{
    public class ColorizeQuestionsBlock : DocumentColorizingTransformer
    {
        internal const string QuestionBlockStartTag = "<QuestionsBlock";
        internal const string QuestionBlockEndTag = "</QuestionsBlock>";

        protected override void ColorizeLine(DocumentLine line)
        {
            var lineStart = line.Offset;
            var text = CurrentContext.Document.GetText(line);
            var isDesignerTrue = text.IndexOf("Designer=\"True\"", System.StringComparison.OrdinalIgnoreCase) > -1;
            var startIndex = text.IndexOf(QuestionBlockStartTag, System.StringComparison.OrdinalIgnoreCase);
            var endIndex = text.IndexOf(QuestionBlockEndTag, System.StringComparison.OrdinalIgnoreCase);
            // When both tags are on one line, the line is colored from just after
            // "<QuestionsBlock" to the end of "</QuestionsBlock>", provided it has the attribute.
            if (startIndex >= 0 && endIndex >= 0)
            {
                var tagIndex = lineStart + startIndex + QuestionBlockStartTag.Length;
                if (isDesignerTrue)
                {
                    ChangePositions(tagIndex, line.Offset + endIndex + QuestionBlockEndTag.Length);
                }
            }
            else
            {
                // A line with neither tag is colored in full only when a Designer start tag lies
                // above with no end tag between, and an end tag lies below before any other start
                // tag.
                if (startIndex == -1 && endIndex == -1)
                {
                    if (!CheckIfHasStartTag(line))
                    {
                        return;
                    }

                    if (CheckIfHasEndTag(line))
                    {
                        ChangePositions(line.Offset, line.EndOffset);
                    }
                }
                else
                {
                    // A line with only the start tag is colored from after the tag name to the
                    // line end. For the lines "<QuestionsBlock Designer=\"True\">", "<Q/>",
                    // "</QuestionsBlock>", the first is colored from the attribute on, the second
                    // in full, and the third up to the end of its end tag.
                    if (startIndex >= 0 && CheckIfHasEndTag(line.NextLine))
                    {
                        var tagIndex = lineStart + startIndex + QuestionBlockStartTag.Length;
                        if (isDesignerTrue)
                        {
                            ChangePositions(tagIndex, line.EndOffset);
                        }
                    }
                    if (endIndex >= 0 && CheckIfHasStartTag(line.PreviousLine))
                    {
                        ChangePositions(line.Offset, line.Offset + endIndex + QuestionBlockEndTag.Length);
                    }
                }
            }

        }
        /// <summary>
        /// Scans down from the given line, that line included. A start tag seen first, even on the
        /// same line as the end tag, blocks any later match.
        /// </summary>
        private bool CheckIfHasEndTag(DocumentLine line)
        {
            if (line == null)
                return false;
            var startTag = false;
            do
            {
                var lineText = CurrentContext.Document.GetText(line);
                var tsIndex = lineText.IndexOf(QuestionBlockStartTag, System.StringComparison.OrdinalIgnoreCase);
                var teIndex = lineText.IndexOf(QuestionBlockEndTag, System.StringComparison.OrdinalIgnoreCase);
                if (tsIndex > -1)
                {
                    startTag = true;
                }
                if (teIndex > -1 && !startTag)
                {
                    return true;
                }
                line = line.NextLine;
            } while (line != null);

            return false;
        }
        /// <summary>
        /// Scans up from the given line. An end tag on any line scanned before the start tag,
        /// including the start tag's own line, blocks the match.
        /// </summary>
        private bool CheckIfHasStartTag(DocumentLine line)
        {
            if (line == null)
                return false;
            var endTag = false;
            do
            {
                var lineText = CurrentContext.Document.GetText(line);
                var isDesignerTrue = lineText.IndexOf("Designer=\"True\"", System.StringComparison.OrdinalIgnoreCase) > -1;
                var tsIndex = lineText.IndexOf(QuestionBlockStartTag, System.StringComparison.OrdinalIgnoreCase);
                var teIndex = lineText.IndexOf(QuestionBlockEndTag, System.StringComparison.OrdinalIgnoreCase);
                if (teIndex > -1)
                {
                    endTag = true;
                }
                if (isDesignerTrue && tsIndex > -1 && !endTag)
                {
                    return true;
                }
                line = line.PreviousLine;
            } while (line != null);

            return false;
        }
        /// <summary>
        /// Keeps the current font family, weight and stretch, and changes only the style and color.
        /// The offsets are document offsets within the line being drawn.
        /// </summary>
        private void ChangePositions(int start, int end)
        {
            ChangeLinePart(start, end, element =>
            {
                var tf = element.TextRunProperties.Typeface;
                element.TextRunProperties.SetTypeface(new Typeface(tf.FontFamily, FontStyles.Italic, tf.Weight, tf.Stretch));
                element.TextRunProperties.SetForegroundBrush(Brushes.SteelBlue);
            });
        }
    }
}
