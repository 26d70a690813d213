// Stand-in for WPF's button base (System.Windows.Controls.Primitives.ButtonBase): it holds Click handlers;
// nothing clicks here.
namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : FrameworkElement
    {
        public event RoutedEventHandler Click;
    }
}
