// Stand-in for AvalonEdit's search panel: the text box's own find is used; installing it attaches nothing.
namespace ICSharpCode.AvalonEdit.Search
{
    public class SearchPanel
    {
        public static SearchPanel Install(TextEditor editor) => new SearchPanel();
    }
}
