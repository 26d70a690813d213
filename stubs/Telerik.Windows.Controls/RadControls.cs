// Stand-in for the Telerik UI for WPF input controls that the plug-ins use: plain WPF controls with the members called.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>A text box that shows a hint while it is empty.</summary>
    public class RadWatermarkTextBox : TextBox
    {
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

    public class RadAutoCompleteBox : Control
    {
        public event SelectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource { get; set; }

        public object SelectedItem { get; set; }

        public AutoCompleteSelectionMode SelectionMode { get; set; }

        public string SearchText { get; set; }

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
        public event EventHandler<ParseDateTimeEventArgs> ParseDateTimeValue;

    }

}
