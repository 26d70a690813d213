// Stand-in for WPF's text box (System.Windows.Controls.TextBox): it holds its text; named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class TextBox : Control
    {
        public string Text { get; set; }
    }
}
