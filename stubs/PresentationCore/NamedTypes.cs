// Stand-in for WPF types that non-visual code names without drawing: the visibility values that view models
// hold and compare, and the image type of their logo fields (always null here). Nothing draws or lays out.
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}
