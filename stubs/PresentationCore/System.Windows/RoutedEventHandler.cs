// Stand-in for WPF's routed event handler (System.Windows.RoutedEventHandler).
namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
