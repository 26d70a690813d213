// Stand-in for WPF's date picker (System.Windows.Controls.DatePicker): it holds its date; named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class DatePicker : Control
    {
        public System.DateTime? SelectedDate { get; set; }
    }
}
