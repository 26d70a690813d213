// Stand-in for WPF's routed event data (System.Windows.RoutedEventArgs).
namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }
}
