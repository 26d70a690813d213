// Stand-in for WPF types that non-visual code names without using them: the message box options in the
// signature of a helper that a search calls only on error (and of part 014's restart prompt, with its answer), and (part 008) the element types of locals, signatures,
// cached delegates and window options of its form dispatcher and view models, and the menu items of part 017's
// field lists. They hold no members (a paragraph only its data context and inlines, an element its data context; an
// element is a UI element, as the host's toolbar buttons derive from it; for part 015 an element also its size,
// margin and alignment, a grid its column and row definitions and column): code that uses them as WPF still fails.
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

    public enum ResizeMode
    {
        NoResize,
        CanMinimize,
        CanResize,
        CanResizeWithGrip
    }

    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
        public double Width { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }

    public class FrameworkContentElement
    {
        public object DataContext { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class UserControl : ContentControl
    {
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));

        public static void SetColumn(UIElement element, int value) => element.SetValue(ColumnProperty, value);

        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();
        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
    }

    // The menu items (header and command held) of the lists that part 017's plug-in keeps in fields.
    public class MenuItem : HeaderedItemsControl
    {
        public System.Windows.Input.ICommand Command { get; set; }
    }
}

namespace System.Windows.Documents
{
    public class Paragraph : FrameworkContentElement
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
    }
}
