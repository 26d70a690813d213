// Stand-in for WPF's headered items control (System.Windows.Controls.HeaderedItemsControl): it holds its header; the base of part 017's menu items.
namespace System.Windows.Controls
{
    public class HeaderedItemsControl : ItemsControl
    {
        public object Header { get; set; }
    }
}
