// Stand-in for WPF's element base (System.Windows.UIElement): a dependency object; nothing draws or lays out.
namespace System.Windows
{
    public class UIElement : DependencyObject
    {
    }
}
