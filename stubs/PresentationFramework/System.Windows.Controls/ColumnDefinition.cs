// Stand-in for WPF's grid column (System.Windows.Controls.ColumnDefinition): it holds its width; named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class ColumnDefinition
    {
        public System.Windows.GridLength Width { get; set; }
    }
}
