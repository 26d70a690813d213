// Stand-in for WPF's grid row (System.Windows.Controls.RowDefinition); named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class RowDefinition
    {
    }
}
