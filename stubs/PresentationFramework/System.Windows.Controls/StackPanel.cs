// Stand-in for WPF's stack panel (System.Windows.Controls.StackPanel); named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class StackPanel : Panel
    {
    }
}
