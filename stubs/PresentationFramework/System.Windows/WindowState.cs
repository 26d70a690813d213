// Stand-in for WPF's window states (System.Windows.WindowState).
namespace System.Windows
{
    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }
}
