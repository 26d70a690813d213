// Stand-in for WPF's line break inline (System.Windows.Documents.LineBreak): an empty marker.
namespace System.Windows.Documents
{
    public class LineBreak : Inline
    {
    }
}
