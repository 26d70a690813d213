// Stand-in for WPF's panel children (System.Windows.Controls.UIElementCollection): they are only held; nothing lays out.
namespace System.Windows.Controls
{
    public class UIElementCollection : System.Collections.ObjectModel.Collection<System.Windows.UIElement>
    {
        public new int Add(System.Windows.UIElement element)
        {
            base.Add(element);
            return Count - 1;
        }
    }
}
