// Stand-in for WPF's vertical alignments (System.Windows.VerticalAlignment).
namespace System.Windows
{
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }
}
