// Stand-in for WPF types that non-visual code names without using them: the message box options in the
// signature of a helper that a search calls only on error, and the text run in the cached delegates of
// lambdas that share a class with non-visual ones. They hold no members: code that uses them still fails.
namespace System.Windows
{
    public enum MessageBoxButton
    {
    }

    public enum MessageBoxImage
    {
    }

    public enum MessageBoxResult
    {
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
    }
}
