// Stand-in for WPF's canvas (System.Windows.Controls.Canvas); named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class Canvas : Panel
    {
    }
}
