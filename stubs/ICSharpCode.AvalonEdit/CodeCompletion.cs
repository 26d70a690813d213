// Stand-in for AvalonEdit's code completion: a small window listing the completion data; choosing one inserts it at the caret.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        double Priority { get; }
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionList : ListBox
    {
        public CompletionList()
        {
            DisplayMemberPath = nameof(ICompletionData.Text);
            // Only a double click inserts. The library's list also inserts on Enter or Tab and
            // filters the entries as the user types.
            MouseDoubleClick += (s, e) => RequestInsertion(e);
        }

        public IList<ICompletionData> CompletionData { get; } = new System.Collections.ObjectModel.ObservableCollection<ICompletionData>();

        /// <summary>
        /// Falls back to the first entry when none is selected, where the library's list gives
        /// null.
        /// </summary>
        public new ICompletionData SelectedItem => base.SelectedItem as ICompletionData ?? CompletionData.FirstOrDefault();

        public event EventHandler InsertionRequested;

        public void RequestInsertion(EventArgs e) => InsertionRequested?.Invoke(this, e);
    }

    public class CompletionWindow : Window
    {
        private readonly TextArea textArea;
        private readonly int startOffset;

        public CompletionWindow(TextArea textArea)
        {
            this.textArea = textArea;
            startOffset = textArea.Caret.Offset;
            WindowStyle = WindowStyle.None;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowActivated = false;
            CompletionList.ItemsSource = CompletionList.CompletionData;
            CompletionList.InsertionRequested += (s, e) =>
            {
                var item = CompletionList.SelectedItem;
                int end = textArea.Caret.Offset;
                item?.Complete(textArea, new Segment(startOffset, Math.Max(0, end - startOffset)), e);
                Close();
            };
            Content = CompletionList;
        }

        public CompletionList CompletionList { get; } = new CompletionList();

        private class Segment : ISegment
        {
            public Segment(int offset, int length)
            {
                Offset = offset;
                Length = length;
            }

            public int Offset { get; }
            public int Length { get; }
            public int EndOffset => Offset + Length;
        }
    }
}
