// Stand-in for WPF's XAML style connector (System.Windows.Markup.IStyleConnector), which part 015's editor view implements; no XAML loads here.
namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
