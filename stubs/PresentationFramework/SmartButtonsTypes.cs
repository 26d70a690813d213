// Stand-in for the WPF types that part 015's non-visual classes name in fields and in the steps a script runs
// through (its view model, trigger factory and buttons; the host's toolbar button): interfaces, empty control
// classes in WPF's hierarchy, property metadata, layout values and collections that only hold items. Nothing
// draws, lays out or loads XAML.
namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}

namespace System.Windows
{
    // The host's application object and its resource dictionaries (Mono's WindowsBase gives it no dispatcher).
    public class Application : Threading.DispatcherObject
    {
        public static Application Current { get; } = new Application();

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }

    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct GridLength
    {
        public static GridLength Auto => default(GridLength);
    }

    public class Window : Controls.ContentControl
    {
    }

    [Flags]
    public enum FrameworkPropertyMetadataOptions
    {
        None = 0,
        AffectsMeasure = 1,
        AffectsArrange = 2,
        AffectsParentMeasure = 4,
        AffectsParentArrange = 8,
        AffectsRender = 16,
        Inherits = 32,
        OverridesInheritanceBehavior = 64,
        NotDataBindable = 128,
        BindsTwoWayByDefault = 256,
        Journal = 1024,
        SubPropertiesDoNotAffectRender = 2048
    }

    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags) : base(defaultValue)
        {
        }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
    }

    public class ItemsControl : Control
    {
        public Collections.IEnumerable ItemsSource { get; set; }
    }

    public class Button : ContentControl
    {
    }

    public class CheckBox : ContentControl
    {
    }

    public class ComboBox : ItemsControl
    {
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
    }

    public class DatePicker : Control
    {
        public DateTime? SelectedDate { get; set; }
    }

    public class PasswordBox : Control
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Border : FrameworkElement
    {
    }

    public class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
    }

    public class UIElementCollection : Collections.ObjectModel.Collection<UIElement>
    {
        public new int Add(UIElement element)
        {
            base.Add(element);
            return Count - 1;
        }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class RowDefinition
    {
    }

    public class ColumnDefinitionCollection : Collections.ObjectModel.Collection<ColumnDefinition>
    {
    }

    public class RowDefinitionCollection : Collections.ObjectModel.Collection<RowDefinition>
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
    }
}
