// Stand-in for WPF's grid's columns (System.Windows.Controls.ColumnDefinitionCollection): they are only held; named by part 015, nothing draws or lays out.
namespace System.Windows.Controls
{
    public class ColumnDefinitionCollection : System.Collections.ObjectModel.Collection<ColumnDefinition>
    {
    }
}
