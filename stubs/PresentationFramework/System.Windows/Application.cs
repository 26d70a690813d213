// Stand-in for WPF's application object (System.Windows.Application): the running host's application, with no
// main window here, and its resource dictionaries (held). Like WPF's, loading it registers the pack URI scheme; LoadComponent loads no XAML, so a
// component keeps no content or template (nothing is drawn here).
using System.Windows.Threading;

namespace System.Windows
{
    public class Application : DispatcherObject
    {
        private static Application current;

        static Application()
        {
            _ = IO.Packaging.PackUriHelper.UriSchemePack;
        }

        public Application()
        {
            current = this;
        }

        public static Application Current => current;

        public Window MainWindow { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }
    }
}
