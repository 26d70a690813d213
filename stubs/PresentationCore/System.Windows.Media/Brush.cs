// Stand-in for WPF's brush (System.Windows.Media.Brush): the type of part 015's button colour fields; nothing paints.
namespace System.Windows.Media
{
    public abstract class Brush
    {
    }
}
