// Stand-in for WPF core types that non-visual code names without using them: the key event handler that part
// 014 hooks to terminal windows (the plain host has none). They hold no members: code that uses them still fails.
namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class KeyEventArgs : EventArgs
    {
    }
}
