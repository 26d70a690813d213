// Stand-in for AvalonEdit's text area and caret: typed-text events, the caret offset, the indentation strategy and the text view.
using System;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class Caret
    {
        private readonly TextEditor editor;

        internal Caret(TextEditor editor) => this.editor = editor;

        public int Offset
        {
            get => editor.CaretIndex;
            set => editor.CaretIndex = value;
        }

        public TextViewPosition Position
        {
            get
            {
                int line = editor.GetLineIndexFromCharacterIndex(editor.CaretIndex);
                return new TextViewPosition(line + 1, editor.CaretIndex - editor.GetCharacterIndexFromLineIndex(line) + 1);
            }
            set => editor.CaretIndex = editor.GetCharacterIndexFromLineIndex(Math.Max(0, value.Line - 1)) + Math.Max(0, value.Column - 1);
        }
    }
}

namespace ICSharpCode.AvalonEdit
{
    using ICSharpCode.AvalonEdit.Editing;

    public class TextArea
    {
        internal TextArea(TextEditor editor)
        {
            Editor = editor;
            Caret = new Caret(editor);
            editor.PreviewTextInput += (s, e) => TextEntering?.Invoke(this, e);
            editor.TextInput += (s, e) => TextEntered?.Invoke(this, e);
        }

        internal TextEditor Editor { get; }

        public Caret Caret { get; }

        public Document.TextDocument Document => Editor.Document;

        /// <summary>
        /// Only stored. The library's text area uses it to indent a new line on Enter, which
        /// nothing here does.
        /// </summary>
        public IIndentationStrategy IndentationStrategy { get; set; }

        public TextView TextView { get; } = new TextView();

        public event TextCompositionEventHandler TextEntering;

        public event TextCompositionEventHandler TextEntered;

        public bool Focus() => Editor.Focus();
    }
}
