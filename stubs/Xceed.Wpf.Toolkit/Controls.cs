// Stand-in for the Xceed WPF Toolkit controls the editor's XAML uses (ColorPicker, IntegerUpDown, DropDownButton).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>A colour chooser: the chosen colour and its "#AARRGGBB" text.</summary>
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(Color?), typeof(ColorPicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Color? SelectedColor
        {
            get => (Color?)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public string SelectedColorText => SelectedColor?.ToString() ?? string.Empty;
    }

    /// <summary>A whole-number box with bounds.</summary>
    public class IntegerUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(int?), typeof(IntegerUpDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int? Value
        {
            get => (int?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int? Minimum { get; set; }

        public int? Maximum { get; set; }
    }

    /// <summary>A button that opens its drop-down content.</summary>
    public class DropDownButton : ContentControl
    {
        public object DropDownContent { get; set; }

        public bool IsOpen { get; set; }
    }
}
