// Stand-in for WPF's inline text element (System.Windows.Documents.Inline): the base of runs, spans and line breaks.
namespace System.Windows.Documents
{
    public abstract class Inline : FrameworkContentElement
    {
    }
}
