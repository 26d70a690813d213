// Stand-in for the WPF types in the signatures of the shopping module methods that a module overrides (its
// header, footer and style), so that a module class loads; they hold no members, so those methods still fail.
namespace System.Windows
{
    public class ResourceDictionary
    {
    }
}

namespace System.Windows.Documents
{
    public class Span
    {
    }
}
