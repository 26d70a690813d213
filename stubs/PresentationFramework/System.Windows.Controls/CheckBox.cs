// Stand-in for WPF's check box (System.Windows.Controls.CheckBox); named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class CheckBox : ContentControl
    {
    }
}
