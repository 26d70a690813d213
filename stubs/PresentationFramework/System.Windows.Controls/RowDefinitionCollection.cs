// Stand-in for WPF's grid's rows (System.Windows.Controls.RowDefinitionCollection): they are only held; named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class RowDefinitionCollection : System.Collections.ObjectModel.Collection<RowDefinition>
    {
    }
}
