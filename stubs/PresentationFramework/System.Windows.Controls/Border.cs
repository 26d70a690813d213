// Stand-in for WPF's border (System.Windows.Controls.Border); named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class Border : System.Windows.FrameworkElement
    {
    }
}
