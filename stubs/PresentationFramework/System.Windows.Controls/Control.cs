// Stand-in for WPF's control base (System.Windows.Controls.Control).
namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }
}
