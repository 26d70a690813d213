// Stand-in for the WPF types in the signatures of the shopping module methods that a module overrides (its
// header, footer and style; the span is in its own file), so that a module class loads; those methods still fail.
namespace System.Windows
{
    public class ResourceDictionary
    {
    }
}
