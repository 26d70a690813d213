// Stand-in for AvalonEdit's text editor: a plain text box with the editor's document, text area, caret and highlighting name.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public struct TextViewPosition
    {
        public TextViewPosition(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; set; }

        public int Column { get; set; }
    }

    public class TextEditor : TextBox
    {
        public static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register(nameof(SyntaxHighlighting), typeof(IHighlightingDefinition), typeof(TextEditor));

        private bool syncing;

        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            Document = new TextDocument();
            TextArea = new TextArea(this);
            TextChanged += (s, e) => Sync(() => Document.Text = Text);
            Document.Changed += (s, e) => Sync(() => Text = Document.Text);
        }

        /// <summary>
        /// Fixed when the editor is built. The library's editor lets a new document be set.
        /// </summary>
        public TextDocument Document { get; }

        public TextArea TextArea { get; }

        /// <summary>
        /// Only stored. No line-number margin appears, unlike in the library's editor.
        /// </summary>
        public bool ShowLineNumbers { get; set; }

        /// <summary>
        /// Kept as a value only. The text is not coloured by it, as it would be in the library.
        /// </summary>
        public IHighlightingDefinition SyntaxHighlighting
        {
            get => (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty);
            set => SetValue(SyntaxHighlightingProperty, value);
        }

        public int CaretOffset
        {
            get => CaretIndex;
            set => CaretIndex = value;
        }

        /// <summary>The line and column (1-based) under the point of the editor, if there is text there.</summary>
        public TextViewPosition? GetPositionFromPoint(Point point)
        {
            int index = GetCharacterIndexFromPoint(point, true);
            if (index < 0) return null;
            int line = GetLineIndexFromCharacterIndex(index);
            return new TextViewPosition(line + 1, index - GetCharacterIndexFromLineIndex(line) + 1);
        }

        private void Sync(System.Action action)
        {
            if (syncing) return;
            syncing = true;
            try { action(); } finally { syncing = false; }
        }
    }
}
