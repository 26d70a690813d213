// Stand-in for the host's cache of images from the web: no image is fetched here, so none is found.
using System;
using System.Windows.Media.Imaging;

namespace Fenvato.Smartpoint.CommonLibrary.Services
{
    public class ImageCacheService
    {
        public static ImageCacheService Instance { get; } = new ImageCacheService();

        public BitmapSource GetImageFrame(Uri uri) => null;
    }
}
