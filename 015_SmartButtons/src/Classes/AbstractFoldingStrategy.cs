using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Base for folding strategies used with an AvalonEdit FoldingManager.
    /// </summary>
    public abstract class AbstractFoldingStrategy
    {
        public abstract System.Collections.Generic.IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset);

        /// <summary>
        /// Updates the code folding structure in the specified text editor component.
        /// </summary>
        /// <param name="manager">The folding manager responsible for managing code folding in the text editor. Cannot be null.</param>
        /// <param name="document">The text document whose code folding structure is to be updated. Cannot be null.</param>
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            // firstErrorOffset is -1 when there is no error; FoldingManager keeps existing
            // foldings after that offset.
            int firstErrorOffset;

            var newFoldings = CreateNewFoldings(document, out firstErrorOffset);

            manager.UpdateFoldings(newFoldings, firstErrorOffset);
        }
    }
}
