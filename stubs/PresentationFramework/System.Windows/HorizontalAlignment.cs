// Stand-in for WPF's horizontal alignments (System.Windows.HorizontalAlignment).
namespace System.Windows
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }
}
