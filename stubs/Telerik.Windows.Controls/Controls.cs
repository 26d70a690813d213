// Stand-in for the Telerik UI for WPF controls that the SmartButtons views use: a group box, a numeric box and a
// colour picker, each a plain WPF control.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class GroupBox : System.Windows.Controls.GroupBox
    {
    }

    public class RadRangeBaseValueChangedEventArgs : RoutedEventArgs
    {
        public RadRangeBaseValueChangedEventArgs(RoutedEvent routedEvent, double? oldValue, double? newValue) : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double? OldValue { get; }

        public double? NewValue { get; }
    }

    /// <summary>A number box kept between its bounds.</summary>
    public class RadNumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble,
            typeof(EventHandler<RadRangeBaseValueChangedEventArgs>), typeof(RadNumericUpDown));

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Minimum and Maximum are plain properties here, not dependency properties as in Telerik's
        /// control, so they cannot be bound, and changing them does not clamp a Value already set.
        /// </summary>
        public double Minimum { get; set; } = double.MinValue;

        public double Maximum { get; set; } = double.MaxValue;

        /// <summary>
        /// IsInteger and NumberDecimalDigits are only held; nothing here formats or rounds by them.
        /// </summary>
        public bool IsInteger { get; set; }

        public int NumberDecimalDigits { get; set; }

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var box = (RadNumericUpDown)d;
            return value is double number ? Math.Min(Math.Max(number, box.Minimum), box.Maximum) : value;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((RadNumericUpDown)d).RaiseEvent(new RadRangeBaseValueChangedEventArgs(ValueChangedEvent, (double?)e.OldValue, (double?)e.NewValue));
    }

    /// <summary>A colour chooser with a drop-down.</summary>
    public class RadColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(nameof(SelectedColor), typeof(Color), typeof(RadColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public object AdditionalContent { get; set; }

        /// <summary>
        /// Setting IsDropDownOpen opens nothing, and no code here raises Click.
        /// </summary>
        public bool IsDropDownOpen { get; set; }

        public event RoutedEventHandler Click;
    }
}
