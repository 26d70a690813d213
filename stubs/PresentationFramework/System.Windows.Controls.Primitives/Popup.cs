// Stand-in for WPF's popup (System.Windows.Controls.Primitives.Popup), the type of a field of part 015's view; nothing shows.
namespace System.Windows.Controls.Primitives
{
    public class Popup : System.Windows.FrameworkElement
    {
    }
}
