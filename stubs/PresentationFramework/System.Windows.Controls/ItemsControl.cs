// Stand-in for WPF's items control (System.Windows.Controls.ItemsControl): it holds its items source; named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class ItemsControl : Control
    {
        public System.Collections.IEnumerable ItemsSource { get; set; }
    }
}
