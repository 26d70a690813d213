// Stand-in for WPF's panel (System.Windows.Controls.Panel): it holds its children; named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class Panel : System.Windows.FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();
    }
}
