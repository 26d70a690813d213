// Stand-in for AvalonEdit's folding: the foldings of a text area and the XML folding strategy that finds them.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Folding
{
    public class NewFolding
    {
        public NewFolding()
        {
        }

        public NewFolding(int start, int end)
        {
            StartOffset = start;
            EndOffset = end;
        }

        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public string Name { get; set; }
    }

    public class FoldingManager
    {
        public List<NewFolding> Foldings { get; } = new List<NewFolding>();

        /// <summary>
        /// Returns a manager that is not hooked into the text area, so nothing folds on screen,
        /// unlike with the library's Install.
        /// </summary>
        public static FoldingManager Install(TextArea textArea) => new FoldingManager();

        /// <summary>
        /// Replaces all foldings and ignores firstErrorOffset. The library keeps matching foldings
        /// with their folded state, and those after the error offset.
        /// </summary>
        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset)
        {
            Foldings.Clear();
            Foldings.AddRange(newFoldings);
        }
    }

    /// <summary>One folding per XML element that spans more than one line.</summary>
    public class XmlFoldingStrategy
    {
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            var foldings = new List<NewFolding>();
            int firstErrorOffset = -1;
            var starts = new Stack<(int offset, int line, string name)>();
            var lineStarts = new List<int> { 0 };
            for (int i = 0; i < document.TextLength; i++) if (document.GetCharAt(i) == '\n') lineStarts.Add(i + 1);
            int OffsetOf(IXmlLineInfo info) => lineStarts[info.LineNumber - 1] + info.LinePosition - 1;
            try
            {
                using (var reader = XmlReader.Create(new System.IO.StringReader(document.Text), new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Ignore }))
                {
                    var info = (IXmlLineInfo)reader;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                        {
                            starts.Push((OffsetOf(info) - 1, info.LineNumber, reader.Name));
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement && starts.Count > 0)
                        {
                            var start = starts.Pop();
                            if (info.LineNumber > start.line)
                            {
                                foldings.Add(new NewFolding(start.offset, OffsetOf(info) + reader.Name.Length + 1) { Name = "<" + start.name + ">" });
                            }
                        }
                    }
                }
            }
            catch (XmlException error)
            {
                firstErrorOffset = error.LineNumber > 0 && error.LineNumber <= lineStarts.Count ? lineStarts[error.LineNumber - 1] : 0;
            }
            manager.UpdateFoldings(foldings.OrderBy(f => f.StartOffset), firstErrorOffset);
        }
    }
}
