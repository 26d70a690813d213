using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;
using System.Collections.Generic;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Allows producing foldings from a document based on braces.
    /// </summary>
    public class BraceFoldingStrategy : AbstractFoldingStrategy
    {
        /// <summary>
        /// Gets/Sets the opening brace. The default value is '{'.
        /// </summary>
        public char OpeningBrace { get; set; }

        /// <summary>
        /// Gets/Sets the closing brace. The default value is '}'.
        /// </summary>
        public char ClosingBrace { get; set; }

        #region Constructors
        /// <summary>
        /// Creates a new BraceFoldingStrategy.
        /// </summary>
        public BraceFoldingStrategy()
        {
            OpeningBrace = '{';

            ClosingBrace = '}';
        }
        #endregion

        public override IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
            firstErrorOffset = -1;

            // Brace matching never reports errors, so firstErrorOffset is always -1.
            return CreateNewFoldings((ITextSource)document);
        }
        /// <summary>
        /// Create <see cref="NewFolding"/>s for the specified document.
        /// </summary>
        public IEnumerable<NewFolding> CreateNewFoldings(ITextSource document)
        {
            var newFoldings = new List<NewFolding>();

            var startOffsets = new Stack<int>();

            var lastNewLineOffset = 0;

            var openingBrace = OpeningBrace;
    
            var closingBrace = ClosingBrace;

            for (var i = 0; i < document.TextLength; i++)
            {
                var c = document.GetCharAt(i);

                if (c == openingBrace)
                {
                    // Unmatched closing braces are ignored, and unclosed opening braces remain on
                    // the stack without creating a folding.
                    startOffsets.Push(i);

                    continue;
                }

                if (c == closingBrace && startOffsets.Count > 0)
                {
                    var startOffset = startOffsets.Pop();

                    // don't fold if opening and closing brace are on the same line
                    if (startOffset >= lastNewLineOffset)
                    {
                        continue;
                    }
    
                    // The folding runs from the opening brace up to and including the closing
                    // brace.
                    newFoldings.Add(new NewFolding(startOffset, i + 1));

                    continue;
                }

                if (c == '\n' || c == '\r')
                {
                    // "\r\n" sets this twice, ending on the same offset.
                    lastNewLineOffset = i + 1;
                }
            }

            // Not strictly required but post the foldings sorted by
            // on ascending order
            newFoldings.Sort(
                (newFolding, newFolding1) => newFolding.StartOffset.CompareTo(newFolding1.StartOffset));
            
            return newFoldings;
        }
    }
}
