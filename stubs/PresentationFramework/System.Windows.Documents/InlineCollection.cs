// Stand-in for WPF's inline collection (System.Windows.Documents.InlineCollection): it only holds the inlines; a text
// is held as a run of it.
namespace System.Windows.Documents
{
    public class InlineCollection : TextElementCollection<Inline>
    {
        public void Add(string text) => Add(new Run(text));
    }
}
