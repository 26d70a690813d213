// Stand-in for WPF's button base (System.Windows.Controls.Primitives.ButtonBase): it holds Click handlers;
// nothing clicks here.
namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
    }
}
