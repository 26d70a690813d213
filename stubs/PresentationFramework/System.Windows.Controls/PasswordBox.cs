// Stand-in for WPF's password box (System.Windows.Controls.PasswordBox); named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class PasswordBox : Control
    {
    }
}
