// Stand-in for WPF's window start positions (System.Windows.WindowStartupLocation).
namespace System.Windows
{
    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner
    }
}
