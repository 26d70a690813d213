// Stand-in for the WPF types in the signatures of the shopping module methods that a module overrides (its
// header, footer and style; the span is in its own file), so that a module class loads; those methods still fail.
// A resource dictionary holds only its source and merged dictionaries, which part 015 sets.
namespace System.Windows
{
    public class ResourceDictionary
    {
        public Uri Source { get; set; }

        public Collections.ObjectModel.Collection<ResourceDictionary> MergedDictionaries { get; } = new Collections.ObjectModel.Collection<ResourceDictionary>();
    }
}
