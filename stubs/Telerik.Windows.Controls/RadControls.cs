// Stand-in for the Telerik UI for WPF input controls that the plug-ins use: plain WPF controls with the members called.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>A text box that shows a hint while it is empty.</summary>
    public class RadWatermarkTextBox : TextBox
    {
        /// <summary>
        /// In this stub the watermark is only stored and nothing displays it, unlike Telerik's
        /// RadWatermarkTextBox, which shows it while the text is empty.
        /// </summary>
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register(nameof(WatermarkContent), typeof(object), typeof(RadWatermarkTextBox));

        public object WatermarkContent
        {
            get => GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }
    }

    public class RadMaskedTextInput : TextBox
    {
    }

    public class RadComboBox : ComboBox
    {
    }

    /// <summary>An auto-complete box: a change of its selected item raises SelectionChanged.</summary>
    public class RadAutoCompleteBox : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteBox));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(RadAutoCompleteBox), new PropertyMetadata(null, OnSelectedItemChanged));

        public event SelectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public AutoCompleteSelectionMode SelectionMode { get; set; }

        /// <summary>
        /// SearchText is a plain property in this stub, so setting it filters nothing, unlike
        /// Telerik's box, which filters ItemsSource through FilteringBehavior as the text changes.
        /// </summary>
        public string SearchText { get; set; }

        public string DisplayMemberPath { get; set; }

        public string TextSearchPath { get; set; }

        public FilteringBehavior FilteringBehavior { get; set; }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((RadAutoCompleteBox)d).SelectionChanged?.Invoke(d, new SelectionChangedEventArgs(Selector.SelectionChangedEvent,
                e.OldValue == null ? new object[0] : new[] { e.OldValue }, e.NewValue == null ? new object[0] : new[] { e.NewValue }));
    }

    public enum AutoCompleteSelectionMode { Single, Multiple }

    public class ParseDateTimeEventArgs : EventArgs
    {
        public string TextToParse { get; set; }

        public bool IsParsingSuccessful { get; set; }

        public DateTime? Result { get; set; }
    }

    public class RadDateTimePicker : Control
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public event EventHandler<ParseDateTimeEventArgs> ParseDateTimeValue;

        public DateTime? SelectedValue
        {
            get => (DateTime?)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }
    }

    public class RadDatePicker : RadDateTimePicker
    {
    }

}
