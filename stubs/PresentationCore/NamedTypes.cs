// Stand-in for the WPF visibility that non-visual code sets on a view model (part 017's search control options).
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
