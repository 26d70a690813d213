// Stand-in for WPF core types that non-visual code names without drawing: the visibility values that view models
// hold and compare, the image type of their logo fields (always null here), and the key event handler that part
// 014 hooks to terminal windows (the plain host has none). Nothing draws, lays out or raises key events.
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class KeyEventArgs : EventArgs
    {
    }
}
