// Stand-in for WPF's content control (System.Windows.Controls.ContentControl).
namespace System.Windows.Controls
{
    public class ContentControl : Control
    {
    }
}
