// Stand-in for WPF's window (System.Windows.Window): the type of the fields that hold the host's main window;
// its events are never raised here.
namespace System.Windows
{
    public class Window : Controls.ContentControl
    {
        public event EventHandler Activated;

        public event EventHandler SourceInitialized;
    }
}
