// Stand-in for WPF's span (System.Windows.Documents.Span): an inline that only holds its inlines.
namespace System.Windows.Documents
{
    public class Span : Inline
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
    }
}
