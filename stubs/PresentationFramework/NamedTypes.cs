// Stand-in for WPF types that non-visual code names without using them: the message box options in the
// signature of a helper that a search calls only on error, the menu item of a plug-in's field lists, and the text
// run in the cached delegates of lambdas that share a class with non-visual ones. They hold no members: code that uses them still fails.
namespace System.Windows
{
    public enum MessageBoxButton
    {
    }

    public enum MessageBoxImage
    {
    }
}

namespace System.Windows.Controls
{
    // The type of the menu item lists that part 017's plug-in keeps in fields.
    public class MenuItem
    {
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
    }
}
