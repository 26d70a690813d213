// Stand-in for WPF's bitmap (System.Windows.Media.Imaging.BitmapImage): it holds the image's URI; nothing is
// decoded or drawn here.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}
