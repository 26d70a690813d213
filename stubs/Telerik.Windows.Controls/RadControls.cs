// Stand-in for the Telerik UI for WPF input controls that the plug-ins use: plain WPF controls with the members called.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadWatermarkTextBox : TextBox
    {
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

        protected void OnSelectionChanged(SelectionChangedEventArgs args) => SelectionChanged?.Invoke(this, args);
    }

    public class ParseDateTimeEventArgs : EventArgs
    {
        public string TextToParse { get; set; }

        public bool IsParsingSuccessful { get; set; }

        public DateTime? Result { get; set; }
    }

    public class RadDateTimePicker : Control
    {
        public event EventHandler<ParseDateTimeEventArgs> ParseDateTimeValue;

        protected void OnParseDateTimeValue(ParseDateTimeEventArgs args) => ParseDateTimeValue?.Invoke(this, args);
    }

    public class RadDatePicker : RadDateTimePicker
    {
    }
}
