// Stand-in for the WPF core types that part 015's buttons and script steps name: the element base of WPF's
// controls and the brush type of a button's colour fields. Nothing draws or lays out.
namespace System.Windows
{
    public class UIElement : DependencyObject
    {
    }
}

namespace System.Windows.Media
{
    public abstract class Brush
    {
    }
}
