// Stand-in for WPF's combo box (System.Windows.Controls.ComboBox); named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class ComboBox : ItemsControl
    {
    }
}
