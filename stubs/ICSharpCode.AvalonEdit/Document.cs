// Stand-in for AvalonEdit's document model: the text, its lines and segments.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    public interface ITextSource
    {
        string Text { get; }
        int TextLength { get; }
        char GetCharAt(int offset);
        string GetText(int offset, int length);
    }

    public class DocumentLine : ISegment
    {
        private readonly TextDocument document;

        internal DocumentLine(TextDocument document, int lineNumber, int offset, int length)
        {
            this.document = document;
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
        }

        public int LineNumber { get; }
        public int Offset { get; }
        public int Length { get; }
        public int EndOffset => Offset + Length;
        public DocumentLine NextLine => LineNumber < document.LineCount ? document.GetLineByNumber(LineNumber + 1) : null;
        public DocumentLine PreviousLine => LineNumber > 1 ? document.GetLineByNumber(LineNumber - 1) : null;
    }

    public class TextDocument : ITextSource
    {
        private string text = string.Empty;

        public TextDocument()
        {
        }

        public TextDocument(string text)
        {
            this.text = text ?? string.Empty;
        }

        public event EventHandler Changed;

        public string Text
        {
            get => text;
            // Null becomes empty here, where the library throws. Every edit swaps the whole text
            // and raises Changed with empty arguments, not the library's change details.
            set
            {
                text = value ?? string.Empty;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength => text.Length;

        public int LineCount => Lines().Count;

        public char GetCharAt(int offset) => text[offset];

        public string GetText(int offset, int length) => text.Substring(offset, length);

        public string GetText(ISegment segment) => GetText(segment.Offset, segment.Length);

        public void Insert(int offset, string newText) => Text = text.Insert(offset, newText ?? string.Empty);

        public void Remove(int offset, int length) => Text = text.Remove(offset, length);

        public void Replace(int offset, int length, string newText) => Text = text.Remove(offset, length).Insert(offset, newText ?? string.Empty);

        /// <summary>
        /// Each call builds new lines with offsets fixed at that moment, so, unlike the library's,
        /// a line kept from before an edit is not updated by it.
        /// </summary>
        public DocumentLine GetLineByNumber(int number) => Lines()[number - 1];

        /// <summary>The lines without their line breaks ("\r\n", "\n" or "\r").</summary>
        private List<DocumentLine> Lines()
        {
            var lines = new List<DocumentLine>();
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || text[i] == '\n' || text[i] == '\r')
                {
                    lines.Add(new DocumentLine(this, lines.Count + 1, start, i - start));
                    if (i < text.Length && text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    start = i + 1;
                }
            }
            return lines;
        }
    }
}
