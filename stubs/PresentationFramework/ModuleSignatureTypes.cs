// Stand-in for the WPF types in the signatures of the shopping module methods that a module overrides (its
// header, footer and style), so that a module class loads; they hold no members (a resource dictionary only its
// source and merged dictionaries, which part 015 sets), so those methods still fail.
namespace System.Windows
{
    public class ResourceDictionary
    {
        public Uri Source { get; set; }

        public Collections.ObjectModel.Collection<ResourceDictionary> MergedDictionaries { get; } = new Collections.ObjectModel.Collection<ResourceDictionary>();
    }
}

namespace System.Windows.Documents
{
    public class Span
    {
    }
}
