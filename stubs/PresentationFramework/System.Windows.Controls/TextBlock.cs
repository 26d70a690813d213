// Stand-in for WPF's text block (System.Windows.Controls.TextBlock): it holds its text; named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class TextBlock : System.Windows.FrameworkElement
    {
        public string Text { get; set; }
    }
}
