using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;

namespace SmartButtons.Controls
{
    /// <summary>
    /// One suggestion of the editor's completion list (an element or attribute name, or a value): choosing it
    /// writes its text in place of what was typed.
    /// </summary>
    public class MyCompletionData : ICompletionData
    {
        public MyCompletionData(string text, string description = null)
        {
            Text = text;
            Description = description;
        }

        public ImageSource Image => null;

        public string Text { get; }

        public object Content => Text;

        public object Description { get; }

        public double Priority => 0;

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment.Offset, completionSegment.Length, Text);
            textArea.Caret.Offset = completionSegment.Offset + Text.Length;
        }
    }
}
